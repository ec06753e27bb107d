/*
 * Shows a customer's statements of work in a Telerik grid that can be filtered by search text,
 * client, an inactive flag and selected projects. On initialization it loads the project dropdown
 * items. Each grid read waits on the search debounce, then builds a request from the filter state
 * and the grid's paging and sorting request, and fills the grid from the service result. Setting a
 * filter property or clearing the filter resets the grid to page one and rebinds it, which runs
 * the read again.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.StatementsOfWork;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Extensions;
using System.Collections;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Client.Pages.Customer.Proposals;

public partial class ViewProposals : IDisposable
{
    [Inject] NavigationManager NavigationManager { get; set; }

    [Inject] CustomerSowService CustomerSowService { get; set; }

    [Inject] CustomerProjectService CustomerProjectService { get; set; }

    [Inject] IHxMessengerService MessengerService { get; set; }

    [Inject] StateContainer StateContainer { get; set; }

    [Inject] IAuthorizationService AuthService { get; set; }

    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    private string _searchText;
    private int _debounceDelay = 300;
    private int _minimumChars = 0;

    private bool _initialLoad = true;

    private TelerikGrid<SowGridViewModel> _grid;
    private SowGridFilterModel Filter { get; set; } = new SowGridFilterModel();

    private SowPdfOffcanvas _pdfOffcanvas;

    private IEnumerable<DropdownItem> _projects;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadProjects();
    }

    private async Task LoadProjects()
    {
        _projects = await CustomerProjectService.GetClientProjectsDropdowns();
    }

    public async Task ShowSowPdf(string sowId)
    {
        await _pdfOffcanvas.PreviewPdf(sowId);
    }

    private async Task AddEditSow(string sowId = null)
    {
        // A null id opens the edit route without an id, for a new statement of work; otherwise the
        // id is appended to the route.
        NavigationManager.NavigateTo(sowId == null ? $"/statementsofwork/edit" : $"/statementsofwork/edit/{sowId}", false, false);
    }

    private async Task SelectedProjectsChanged(List<string> args)
    {
        // Unlike OnFilter, this rebinds without resetting the grid to page one.
        Filter.ProjectIds = args;
        _grid.Rebind();
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // Only a false result lets the read go ahead; otherwise no data is fetched for this read.
        var isDebounced = await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);

        if (isDebounced == false)
        {
            // The SearchText and ClientId getters turn null into an empty string, so the request
            // never carries null for either.
            var request = new SowGridFilterModel()
            {
                SearchText = SearchText,
                DataSourceRequest = args.Request,
                ShowInactive = ShowInactive,
                ClientId = ClientId,
                ProjectIds = Filter.ProjectIds
            };

            var result = await CustomerSowService.GetClientSowGridModels(request);
            result.ToTelerikDataClientResult(args);
            _initialLoad = false;
        }
    }

    private async Task OnSowSigned()
    {
        // forceLoad makes the browser reload the current URI instead of navigating client-side, so
        // all page data is fetched again.
        NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
    }

    public void Dispose()
    {
        
    }

    /// <summary>
    /// Each set rebinds the grid through OnFilter, so rapid changes all reach ReadItems, where the
    /// debounce applies.
    /// </summary>
    string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    string ClientId
    {
        get => Filter.ClientId ?? string.Empty;
        set
        {
            Filter.ClientId = value;
            OnFilter();
        }
    }

    bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }

    void OnFilter()
    {
        // Going back to page one keeps the grid from asking for a page past the end of a smaller
        // filtered result.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public async Task ClearFilter()
    {
        // Replacing the model clears every filter value, including the project selection, without
        // going through the property setters, so OnFilter is called directly.
        Filter = new SowGridFilterModel();
        OnFilter();
    }
}
