/*
 * Shows the credentials of the client named by the route's ClientId in a Telerik grid. Each grid
 * read debounces the search text, then builds a filter from that text, the inactive toggle, the
 * grid's paging and sorting request and the client id, and loads the page from the credentials
 * service. Changing the search text or the inactive toggle through their properties sends the grid
 * back to page one and rebinds it, which runs the read again. Adding and editing go through an
 * offcanvas component, and requested text appears in a message box that can copy it to the
 * clipboard.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.ClientCredentials;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ClientCredentials;
using QuareVex.Shared.Models.Clients;
using Telerik.Blazor.Components;

#nullable enable

namespace QuareVex.Client.Pages.ClientCredentials;

[Layout(typeof(QuareVex.Client.Layouts.MainLayout))]
[Route("/clientcredentials/{ClientId}")]
public partial class Index : ComponentBase, IDisposable
{
    private DebounceHelper DebounceHelper { get; set; } = new();
    private readonly int _debounceDelay = 300;
    private string? _searchText;
    private int _minimumChars;
    private bool _initialLoad = true;

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private IHxMessageBoxService MessageBox { get; set; } = default!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = default!;

    [Inject]
    private ClientService ClientService { get; set; } = default!;

    [Inject]
    private ClientCredentialsService ClientCredentialService { get; set; } = default!;

    [Inject]
    private UtilitiesService UtilitiesService { get; set; } = default!;

    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;

    [Parameter]
    public string ClientId { get; set; } = default!;

    private TelerikGrid<ClientCredentialsGridViewModel> _grid = default!;

    private ClientCredentialEditOffcanvas _editOffcanvas = default!;

    private ClientCredentialsGridFilterModel Filter { get; set; } = new();

    private ClientEditViewModel _client = default!;

    protected override async Task OnParametersSetAsync()
    {
        // Runs on every parameter change, so a new ClientId on the same page instance reloads the
        // client.
        _client = await ClientService.GetClientById(ClientId);
    }

    private async Task AddEditAsync(string? id = null)
    {
        // The offcanvas reference is only assigned after rendering, so earlier calls do nothing.
        if (_editOffcanvas is null) return;
        await _editOffcanvas.AddEditAsync(id, ClientId);
    }

    private async Task RequestTextAsync(string id)
    {
        var text = await ClientCredentialService.RequestTextAsync(id);
        var result = await MessageBox.ShowAsync("Requested Text", text, MessageBoxButtons.Ok | MessageBoxButtons.Custom, null, "Copy");

        // Custom is the button labelled "Copy".
        if (result == MessageBoxButtons.Custom)
        {
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", text);
        }
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // When the debounce helper returns true, this read stops and leaves the grid data
        // unchanged.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay)) { return; }

        var filter = new ClientCredentialsGridFilterModel
        {
            SearchText = SearchText,
            ShowInactive = Filter.ShowInactive,
            DataSourceRequest = args.Request,
            ClientId = ClientId
        };

        var gridData = await ClientCredentialService.GetGridAsync(filter);

        // Copies the service result into the grid's read arguments.
        gridData.ToTelerikDataClientResult(args);

        _initialLoad = false;
    }

    public void Dispose()
    {
    }


    private string? SearchText
    {
        // A null search text reads as an empty string, so the filter never gets null from this
        // getter.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }

    private void OnFilter()
    {
        // Going back to page one keeps a narrower filter from leaving the grid on a page past the
        // end of the results.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        // Assigning a new model skips the property setters, so OnFilter is called directly.
        Filter = new ClientCredentialsGridFilterModel();
        OnFilter();
    }
}
