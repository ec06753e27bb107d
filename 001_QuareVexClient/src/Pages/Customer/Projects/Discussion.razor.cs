/*
 * Shows a customer's project discussion posts in a Telerik grid and keeps it current as filters
 * change and as other users act. On initialization it loads the project dropdown, then opens a
 * SignalR hub connection, registers a "PostUpdated" handler and sends "AddToGroup" with the
 * profile's client id. Each filter property writes into one shared filter model and rebinds the
 * grid. Each rebind reaches LoadPosts, which debounces and then queries the project service.
 * Disposal sets a flag that the SignalR setup checks, then closes the connection.
 */
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Users;
using System.Security.Claims;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client.Pages.Customer.Projects;

[Layout(typeof(MainLayout))]
[Route("/customer/discussion")]
public partial class Discussion : IAsyncDisposable
{
    [Inject] private ProfileService ProfileService { get; set; }

    [Inject] private CustomerProjectService CustomerProjectService { get; set; }

    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    private DebounceHelper DebounceHelper { get; set; } = new();
    /// <summary>
    /// Passed as the delay argument to DebounceAsync on every grid read.
    /// </summary>
    private int _debounceDelay = 300;

    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }

    private CustomerPostEditOffcanvas _editOffcanvas;
    private CustomerPostReplyEditOffcanvas _replyOffcanvas;

    private string _searchText;
    /// <summary>
    /// Never assigned here, so it stays 0 when passed to the debounce helper as the minimum
    /// character count.
    /// </summary>
    private int _minimumChars;

    private List<ProjectPostGridViewModel> _posts { get; set; } = new();

    private TelerikGrid<ProjectPostGridViewModel> _grid;
    /// <summary>
    /// Set true when a read starts and false only after results reach the grid, so a debounced
    /// early return leaves it true.
    /// </summary>
    private bool _initialLoad;

    /// <summary>
    /// Holds the search text, id lists and grid request sent to the service; ClearFilter swaps in a
    /// fresh instance.
    /// </summary>
    private ProjectPostGridFilterModel Filter = new();

    private IEnumerable<DropdownItem> _projects;
    /// <summary>
    /// Mirrors the project selector's chosen ids so the selector shows them; cleared together with
    /// the filter.
    /// </summary>
    private List<string> _projectIdsToDisplay;

    HubConnection _hubConnection;
    private bool _disposed;

    /// <summary>
    /// False before SetupSignalR has built a connection, because the null connection makes the
    /// comparison fail.
    /// </summary>
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    protected override async Task OnInitializedAsync()
    {
        await LoadSelectors();
        await SetupSignalR();
    }

    private async Task SetupSignalR()
    {
        var authState = (await AuthState);
        var user = authState.User;

        // The page may have been disposed while the auth state was awaited; stopping here keeps a
        // connection from being built after DisposeAsync has run.
        if (_disposed)
        {
            return;
        }

        var builder = new HubConnectionBuilder();

        _hubConnection = builder
            .WithUrl(NavigationManager.ToAbsoluteUri("/discussionhub"), (options) =>
            {
                // Every HTTP request the hub connection makes passes through this handler, which
                // wraps the default one.
                options.HttpMessageHandlerFactory = (innerHandler) =>
                {
                    return new IncludeRequestCredentialsMessageHandler
                    {
                        InnerHandler = innerHandler
                    };
                };
            })
            .WithAutomaticReconnect()
            .Build();

        _hubConnection.On<ProjectPostSignalRModel>("PostUpdated", (actionModel) =>
        {
            // Notifications about the current user's own actions are ignored; a delete made on
            // this page already rebinds the grid itself.
            if (user.GetUserId() == actionModel.UserId)
            {
                return;
            }
            // The callback does not run on the renderer's context, so the UI refresh is marshalled
            // through InvokeAsync. Actions other than create and delete rebind the grid without
            // showing a message.
            _ = Task.Run(async () =>
            {
                switch (actionModel.Action)
                {
                    case DiscussionPostSignalRActionEnum.PostCreated:
                        MessengerService.AddInformation($"{actionModel.UserDisplayName} has created a new post");
                        break;
                    case DiscussionPostSignalRActionEnum.PostDeleted:
                        MessengerService.AddError($"{actionModel.UserDisplayName} has deleted a post");
                        break;
                }

                _grid.Rebind();
                await InvokeAsync(StateHasChanged);
            });
        });

        await _hubConnection.StartAsync();

        if (_hubConnection != null)
        {
            var profile = await ProfileService.GetAsync();
            // With no profile or no client id, the group request is never sent.
            if (profile?.ClientId == null)
            {
                return;
            }
            await _hubConnection.SendAsync("AddToGroup", profile.ClientId);
        }
    }

    private async Task CreatePost()
    {
        await _editOffcanvas.Show();
    }

    /// <summary>
    /// Edits go to the post details page rather than an offcanvas.
    /// </summary>
    private async Task EditPost(string modelId)
    {
        NavigationManager.NavigateTo($"/customer/projects/postdetails/{modelId}");
    }

    private async Task DeletePost(string postId)
    {
        var confirmed = await MessageBoxService.ConfirmAsync($"Are you sure you want to delete this post?");
        if (confirmed == true)
        {
            var response = await CustomerProjectService.DeleteProjectPost(postId);
            // Only a 200 OK response counts as success; any other status shows an error and leaves
            // the grid as it is.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Deleted Successfully");
                _grid.Rebind();
                return;
            }

            MessengerService.AddError($"Failed to delete Discussion Post");
            return;
        }
    }

    private void SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;
        // Assigning through the property, rather than the field, triggers the grid rebind.
        ProjectIds = args;
    }

    private async Task LoadSelectors()
    {
        _projects = await CustomerProjectService.GetClientProjectsDropdowns();
    }

    private async Task LoadPosts(GridReadEventArgs args)
    {
        _initialLoad = true;
        // While the helper reports it is still waiting, the read returns without handing any data
        // to the grid.
        bool isWaiting = await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);
        if (isWaiting)
        {
            return;
        }

        Filter.DataSourceRequest = args.Request;
        var results = await CustomerProjectService.GetProjectPosts(Filter);

        // Fills the grid's read arguments from the service result; a null result supplies nothing.
        results?.ToTelerikDataClientResult(args);

        _initialLoad = false;
    }

    private string SearchText
    {

        // Coalesces to an empty value so bindings never see null.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private List<string> ClientIds
    {
        get => Filter.ClientIds ?? [];
        set
        {
            Filter.ClientIds = value;
            OnFilter();
        }
    }

    private List<string> ProjectIds
    {
        get => Filter.ProjectIds ?? [];
        set
        {
            Filter.ProjectIds = value;
            OnFilter();
        }
    }

    private List<string> UserIds
    {
        get => Filter.UserIds ?? [];
        set
        {
            Filter.UserIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Every filter setter funnels here; Rebind makes the grid raise its read event again, which
    /// reloads through LoadPosts.
    /// </summary>
    void OnFilter()
    {
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        _projectIdsToDisplay = null;
        // A new model drops the search text, every id list and the last grid request, so the
        // rebind loads unfiltered posts.
        Filter = new();
        OnFilter();
    }

    public async ValueTask DisposeAsync()
    {
        // Set first so that a SignalR setup still awaiting the auth state returns before it builds
        // a connection.
        _disposed = true;
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
}
