/*
 * Shows application releases in a Telerik grid that can be filtered by search text, clients,
 * application and published state, and updates each row's build status live from a SignalR hub. On
 * start the page reads the auth state, registers the hub handlers, starts the connection, joins
 * the tenant's group and then loads the client and application dropdown lists. ReadItems fetches
 * one page through the shared Filter and stores the rows in CurrentGridData. It then fills in
 * build details for those rows in the background, and the hub handlers also change the same row
 * objects in place. Every filter setter moves the grid back to page 1 and reloads it, and disposal
 * closes the hub connection.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.ApplicationReleases;

[Layout(typeof(MainLayout))]
public partial class Index: IAsyncDisposable
{
    [Inject]
    private ClientService ClientService { get; set; }
    
    [Inject]
    private ApplicationReleaseService ApplicationReleaseService { get; set; }
    
    [Inject]
    private ApplicationService ApplicationService { get; set; }
    
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    
    /// <summary>
    /// ReadItems passes the current search text to this helper and drops the read when it returns
    /// true, so fast typing does not send one API call per keystroke.
    /// </summary>
    private DebounceHelper DebounceHelper { get; set; } = new();

    /// <summary>
    /// Holds the row objects of the last grid read; the hub handlers and LoadExtraInfo change these
    /// objects in place, so a change shows only after StateHasChanged is called.
    /// </summary>
    private List<ApplicationReleaseGridViewModel> CurrentGridData { get; set; } = new();

    private bool _initialLoad = true;

    /// <summary>
    /// These component references are null until the first render, so OnFilter and the offcanvas
    /// and modal methods depend on the page having rendered.
    /// </summary>
    private TelerikGrid<ApplicationReleaseGridViewModel> _grid;
    private ReleaseEditOffcanvas _editOffcanvas;
    private ReleaseWorkItemsOffcanvas _workItemsOffcanvas;
    private ReleaseActionsModal _releaseActionsModal;
    private ReleaseCommitsOffcanvas _commitsOffcanvas;
    private string _searchText;

    [Inject]
    private StateContainer StateContainer { get; set; }
    
    [Inject] 
    private IAuthorizationService AuthService { get; set; } 
    [Inject] 
    private AuthenticationStateProvider GetAuthenticationStateAsync { get; set; }
    /// <summary>
    /// Set at the start of OnInitializedAsync; its TenantId claim is the group the hub connection
    /// joins.
    /// </summary>
    private AuthenticationState? Auth;
    
    /// <summary>
    /// One model holds every filter value plus the grid's paging and sorting request, and it is
    /// sent whole to GetGrid.
    /// </summary>
    private QuareVex.Shared.Models.ApplicationReleases.ApplicationReleaseGridFilterModel Filter { get; set; } = new();

   
    
    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _applications;
    
    /// <summary>
    /// Kept apart from Filter.ClientIds and reset to null by ClearFilter.
    /// </summary>
    private List<string> _clientIdsToDisplay;
    
    private HubConnection? _hubConnection;
    [Inject]
    private NavigationManager Navigation
    {
        get;
        set;
    }

    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    #region Lifecycle Methods

    protected override async Task OnInitializedAsync()
    {
        Auth = await GetAuthenticationStateAsync.GetAuthenticationStateAsync();
        
        // The hub URL is resolved against the app's base address, and the message handler wraps
        // the default one so the browser sends credentials with the hub requests.
        _hubConnection = new HubConnectionBuilder().WithUrl(Navigation.ToAbsoluteUri("/devopshub"), options =>
        {
            options.HttpMessageHandlerFactory = next => new IncludeRequestCredentialsMessageHandler()
            {
                InnerHandler = next
            };
        })
        .WithAutomaticReconnect()
        .Build();
        
        // Only the first row that holds the build id is updated, and the page re-renders even when
        // no row matches; the callback runs outside the renderer's context, so StateHasChanged is
        // called through InvokeAsync.
        _hubConnection.On<string>("BuildCompleted", (buildId) =>
        {
            var release = CurrentGridData.FirstOrDefault(m => m.Builds.Any(mm => mm.BuildId == buildId));
            if (release != null)
            {
                var build = release.Builds.FirstOrDefault(m => m.BuildId == buildId);
                if (build != null)
                {
                    build.InSync = true;
                    build.InProgress = false;
                    build.IsFailedBuild = false;
                }
            }

            InvokeAsync(() => { StateHasChanged(); });
        });
        
        // Same lookup as BuildCompleted, but the build is marked failed and not in sync.
        _hubConnection.On<string>("BuildFailed", (buildId) =>
        {
            var release = CurrentGridData.FirstOrDefault(m => m.Builds.Any(mm => mm.BuildId == buildId));
            if (release != null)
            {
                var build = release.Builds.FirstOrDefault(m => m.BuildId == buildId);
                if (build != null)
                {
                    build.InSync = false;
                    build.InProgress = false;
                    build.IsFailedBuild = true;
                }
            }
            
            InvokeAsync(() => { StateHasChanged(); });
        });
        
        // Marks the build as running; IsFailedBuild is left unchanged, so a build that failed
        // earlier keeps that flag until it completes or fails again.
        _hubConnection.On<string>("BuildQueued", (buildId) =>
        {
            var release = CurrentGridData.FirstOrDefault(m => m.Builds.Any(mm => mm.BuildId == buildId));
            if (release != null)
            {
                var build = release.Builds.FirstOrDefault(m => m.BuildId == buildId);
                if (build != null)
                {
                    build.InSync = false;
                    build.InProgress = true;
                }
            }
            
            InvokeAsync(() => { StateHasChanged(); });
        });
        
        // The build id is ignored here; a finished publish reloads the whole grid through a fresh
        // read.
        _hubConnection.On<string >("PublishCompleted", (buildId) =>
        {
            _grid.Rebind();
            InvokeAsync(() => { StateHasChanged(); });
        });
        // The handlers are registered before the connection starts, so no message that arrives
        // right after connecting is missed.
        await _hubConnection.StartAsync();
        
        if (_hubConnection != null)
        {
           // Asks the hub to add this connection to the group named by the user's TenantId claim.
           await _hubConnection.SendAsync("AddToGroup", this.Auth.User.Claims.GetValue("TenantId"));
        }
        
        await base.OnInitializedAsync();
        
        // The dropdown data is loaded only after the hub has connected and joined its group.
        await LoadSelectorData();
    }

    private async Task LoadSelectorData()
    {
        await GetClientSelectors();
        await GetApplicationSelectors();

    }
    
    private async Task GetClientSelectors()
    {
        var result = await ClientService.GetSelector();
        // The cast gives null whenever the service returns some other IEnumerable type than
        // List<DropdownItem>.
        _clients = result as List<DropdownItem>;
    }
    private async Task GetApplicationSelectors()
    {
        var result = await ApplicationService.GetSelector();
        _applications = result as List<DropdownItem>;
    }

    #endregion
    
    #region Offcanvas

    private async Task EditRelease(ApplicationReleaseGridViewModel release)
    {
        await _editOffcanvas.AddEditAsync(release.Id);
    }
    private async Task ViewWorkItems(ApplicationReleaseGridViewModel release)
    {
        await  _workItemsOffcanvas.ShowAsync(release.Id);
    }

    private async Task AddRelease()
    {
        // A null id makes the offcanvas open in add mode instead of edit mode.
        await _editOffcanvas.AddEditAsync(null);
    }

    private async Task ReleaseActions(ApplicationReleaseGridViewModel release)
    {
        await  _releaseActionsModal.ShowAsync(release.Id);
    }
    #endregion

    
    
    
    #region Filter Parameters
    /// <summary>
    /// Like the other filter properties, the getter returns an empty value in place of null, and
    /// the setter saves the value into Filter and reloads the grid from page 1.
    /// </summary>
    private string SearchText
    {
        get
        {
            return Filter.SearchText ?? "";
        }
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }
    
    
    private List<string> ClientIds
    {
        get
        {
            return Filter.ClientIds ?? new List<string>();
        }
        set
        {
            Filter.ClientIds = value;
            OnFilter();
        }
    } 
    
    /// <summary>
    /// Updates both the client list shown in the picker and the filter; the grid reload comes from
    /// the ClientIds setter.
    /// </summary>
    private void SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        ClientIds = args;
    }

    private string ApplicationId
    {
        get
        {
            return Filter.ApplicationId ?? "";
        }
        set
        {
            Filter.ApplicationId = value;
            OnFilter();
        }
    }
    
    private void SelectedApplicationChanged(string arg)
    {
        ApplicationId = arg;
    }
    
    private bool ShowPublished
    {
        get
        {
            return Filter.ShowPublished;
        }
        set
        {
            Filter.ShowPublished = value;
            OnFilter();
        }
    } 
    #endregion
    
    private async Task ReadItems(GridReadEventArgs args)
    {
        
        // A true result from the debouncer ends this read without a request.
        if (await DebounceHelper.DebounceAsync(SearchText))
        {
            return;
        }
        // The grid's paging and sorting request travels inside Filter, so the API applies the
        // filter and the paging in a single call.
        Filter.DataSourceRequest = args.Request;

        var apiResult = await ApplicationReleaseService.GetGrid(Filter);

        // The extension writes the result into args, and the rows are then read back from
        // args.Data.
        apiResult.ToTelerikDataClientResult(args);

        CurrentGridData = args.Data.Cast<ApplicationReleaseGridViewModel>().ToList();
        
        // This runs without being awaited, so the grid can show its rows before the per-row build
        // details arrive.
        _ = Task.Run(async () => { await LoadExtraInfo(); });
        
        _initialLoad = false;
    }

    private async Task LoadExtraInfo()
    {
        // In the published view no build lookups are made; every row is simply marked as loaded.
        if (ShowPublished)
        {
            foreach (var item in CurrentGridData)
            {
                item.IsLoaded = true;
            }
            StateHasChanged();
            return;
        }

        // One parallel task per row fetches the row's build information and then checks for
        // missing commits; rows with a hotfix stay unloaded until the pass below.
        List<Task> tasks = new List<Task>();
        foreach (var item in CurrentGridData)
        {
            tasks.Add(Task.Run(async () =>
            {
                var result = await ApplicationReleaseService.GetReleaseBuildInformation(item);
                item.Builds = result.Builds;
                item.IsPublishInProgress = result.IsPublishInProgress;
                item.IsPublishFailedBuild = result.IsPublishFailedBuild;
                item.HasCommits = await ApplicationReleaseService.HasMissingCommits(item.Id);
                
                if (!item.HasHotfix)
                {
                    item.IsLoaded = true;
                }

                StateHasChanged();
            }));
        }
        
        await Task.WhenAll(tasks);
        
        // For each row with a hotfix, the first row with the same ClientName and DeploymentType
        // "Hotfix" takes this row's builds, limited to the applications the hotfix row already
        // had. For example, if the hotfix row had builds for apps A and B and this row has A, B
        // and C, the hotfix row ends up with this row's A and B builds.
        foreach (var item in CurrentGridData)
        {
            if (item.HasHotfix)
            {
                var release = CurrentGridData.FirstOrDefault(m => m.ClientName == item.ClientName && m.DeploymentType == "Hotfix");
                if (release != null)
                {
                    var hotfixDeployments = release.Builds.Select(m => m.ApplicationName).Distinct().ToList();
                    release.Builds = item.Builds.Where(m => hotfixDeployments.Contains(m.ApplicationName)).ToList();
                    release.HasCommits = item.HasCommits;
                    release.IsPublishFailedBuild = item.IsPublishFailedBuild;
                }
                
                item.IsLoaded = true;
                StateHasChanged();
            }
        }
    }
    
    private async Task ShowCommitsApplication(ApplicationReleaseGridViewModel release)
    {
        await  _commitsOffcanvas.ShowAsync(release.Id);
    }
    
    /// <summary>
    /// Going back to page 1 avoids asking for a page beyond the end of a smaller filtered result;
    /// Rebind starts a new grid read.
    /// </summary>
    private void OnFilter()
    {
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }
    
    public async Task ClearFilter()
    {
        // Replacing the model resets every criterion, ShowPublished included, to its default
        // value, and it also drops the stored paging request until the next read.
        Filter = new ApplicationReleaseGridFilterModel();
        _clientIdsToDisplay = null;

        OnFilter();
    }
    
   

    /// <summary>
    /// Closes the hub connection when the page is removed so it stops receiving events; nothing is
    /// done if the connection was never created.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
}
