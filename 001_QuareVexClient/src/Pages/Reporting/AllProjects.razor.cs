/*
 * Shows a reporting grid of all projects, filtered by client, project, assignee, sprint,
 * completion dates and search text, with selector lists loaded on start-up. Each filter property
 * writes into the shared Filter model and calls OnFilter, which resets the grid to page one and
 * rebinds it so that ReadItems runs again. ReadItems fetches the whole filtered list from
 * ProjectService, lets Telerik page, sort and aggregate it in memory, and sums the footer totals.
 * Changing the client selection also reloads the project choices for those clients.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Reporting;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using System.Linq;
using System.Linq.Expressions;

namespace QuareVex.Client.Pages.Reporting;

[Microsoft.AspNetCore.Components.Layout(typeof(MainLayout))]
public partial class AllProjects : ComponentBase, IAsyncDisposable
{
    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private AuthenticationStateProvider GetAuthenticationStateAsync { get; set; }

    [Inject]
    private ClientService ClientService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private ApplicationReleaseService ApplicationReleaseService { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    private string _searchText;
    private TelerikGrid<AllProjectsGridModel> _grid;

    /// <summary>
    /// Holds the full, unpaged result of the last read, so the footer totals can cover every
    /// matching row.
    /// </summary>
    private List<QuareVex.Shared.Models.Reporting.AllProjectsGridModel> CurrentGridData { get; set; } = new List<QuareVex.Shared.Models.Reporting.AllProjectsGridModel>();
    /// <summary>
    /// Cleared once a read gets past the debounce check and finishes.
    /// </summary>
    private bool _initialLoad = true;

    AuthenticationState Auth;
    // Selectors
    IEnumerable<DropdownItem> _clients;
    IEnumerable<DropdownItem> _projects;
    IEnumerable<DropdownItem> _sprintDropdownItems;
    List<DropdownItem> _userDropdownItems;
    IEnumerable<DropdownItem> _statusDropdownItems;
    /// <summary>
    /// Mirrors the client selection so it can be shown, and is set back to null when the filter is
    /// cleared.
    /// </summary>
    private List<string> _clientIdsToDisplay;
    decimal _totalEstimatedHours;
    decimal _totalAdjustedHours;

    private AllProjectsGridFilterModel Filter { get; set; } = new AllProjectsGridFilterModel();

    private string SearchText
    {
        // Null search text is given as an empty string, so the debounce check always gets a
        // string.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    // New Filter Properties
    private List<string> ClientIds
    {
        // A null list reads as a new empty list that is not stored, so adding to it leaves Filter
        // unchanged.
        get => Filter.ClientIds ?? new List<string>();
        set
        {
            Filter.ClientIds = value;
            OnFilter();
        }
    }
    private string AssignedToId
    {
        get => Filter.AssignedToId;
        set
        {
            Filter.AssignedToId = value;
            OnFilter();
        }
    }
    private List<string> ProjectIds
    {
        get => Filter.ProjectIds ?? new List<string>();
        set
        {
            Filter.ProjectIds = value;
            OnFilter();
        }
    }
    private string SprintId
    {
        get => Filter.SprintId;
        set
        {
            Filter.SprintId = value;
            OnFilter();
        }
    }
    private DateTime? FromDate
    {
        get => Filter.FromCompletedDateUtc;
        set
        {
            Filter.FromCompletedDateUtc = value;
            OnFilter();
        }
    }
    private DateTime? ToDate
    {
        get => Filter.ToCompletedDateUtc;
        set
        {
            Filter.ToCompletedDateUtc = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Going back to page one stops a smaller result from leaving the grid on a page past its end.
    /// This needs the _grid reference to be set before any filter setter runs.
    /// </summary>
    private void OnFilter()
    {
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    protected override async Task OnInitializedAsync()
    {
        // The authentication state is read before any selector data is loaded.
        Auth = await GetAuthenticationStateAsync.GetAuthenticationStateAsync();

        await base.OnInitializedAsync();
        await LoadSelectorData();
    }

    /// <summary>
    /// The loads run one after another, and each list fills in this order.
    /// </summary>
    private async Task LoadSelectorData()
    {
        await GetClientSelectors();
        await LoadUsers();
        await GetProjectSelectors();
        await LoadSprints();
    }

    private async Task LoadUsers()
    {
        var users = await UserService.GetObnoliaSelector();
        _userDropdownItems = users?.ToList();
        // Both entries go to index 0, so "All Assigned" ends up first and "All Unassigned" second.
        // A null user list gets no entries.
        _userDropdownItems?.Insert(0, new DropdownItem { Name = "All Unassigned", Value = "All Unassigned" });
        _userDropdownItems?.Insert(0, new DropdownItem { Name = "All Assigned", Value = "All Assigned" });
    }

    /// <summary>
    /// With client ids, it makes one request per client and joins the results. For example, clients
    /// A and B give A's projects, then B's. An empty list gives no projects, and null loads every
    /// project.
    /// </summary>
    private async Task GetProjectSelectors(List<string>? clientIds = null)
    {
        if (clientIds != null)
        {
            _projects = new List<DropdownItem>();
            foreach (string id in clientIds)
            {
                var projects = await ProjectService.GetSelectorByClientId(id);
                _projects = _projects.Concat(projects);
            }
        }
        else
        {
            var projects = await ProjectService.GetSelector();
            _projects = projects;
        }
    }

    private async Task LoadSprints(string? sprintId = null)
    {
        _sprintDropdownItems = await SprintService.GetOpenSprintSelectors(sprintId, 26);
    }

    private async Task GetClientSelectors()
    {
        var clients = await ClientService.GetSelector();
        // The cast gives null when the service returns anything other than a List.
        _clients = clients as List<DropdownItem>;
    }

    /// <summary>
    /// Setting ClientIds and then ProjectIds rebinds the grid twice, and the old project choice is
    /// dropped before the new project list loads.
    /// </summary>
    private async Task SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        ClientIds = args;
        ProjectIds = new List<string>();
        await GetProjectSelectors(args);
    }

    public async Task ClearFilter()
    {
        // Replacing the whole model skips the property setters, so OnFilter is called here to
        // rebind.
        Filter = new AllProjectsGridFilterModel();
        _clientIdsToDisplay = null;
        OnFilter();
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // When the debounce check reports true, this read leaves args unset and returns.
        if (await DebounceHelper.DebounceAsync(SearchText))
        {
            return;
        }

        // The server applies the filter, and paging and sorting from args.Request are applied
        // below in memory.
        CurrentGridData = await ProjectService.GetAllProjectsReportGrid(Filter);

        var gridData = await CurrentGridData.ToDataSourceResultAsync(args.Request);
        args.Data = gridData.Data.Cast<object>().ToList();
        args.Total = gridData.Total;
        args.AggregateResults = gridData.AggregateResults;

        // Footer totals cover the whole filtered list, not just the current page, and an empty
        // result gives totals of zero. For example, rows of 2.5, null and 4 estimated hours give a
        // total of 6.5.
        if (CurrentGridData != null)
        {
            _totalEstimatedHours = CurrentGridData.Sum(x => x.EstimatedHours ?? decimal.Zero);
            _totalAdjustedHours = CurrentGridData.Sum(x => x.ActualHours ?? decimal.Zero);
        }

        _initialLoad = false;
    }

    GridExcelExport _excelExport;

    public async ValueTask DisposeAsync()
    {
    }

    private HubConnection? _hubConnection;
    /// <summary>
    /// This is false when there is no connection object as well as when it is not connected.
    /// </summary>
    public bool IsConnected =>
        _hubConnection?.State == HubConnectionState.Connected;
}
