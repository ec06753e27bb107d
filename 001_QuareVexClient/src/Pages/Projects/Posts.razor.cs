/*
 * Shows a grid of project discussion posts that can be filtered by search text, the internal and
 * closed switches, and multi-selects for clients, projects and assigned users. On initialization
 * it loads the three selector lists in parallel and then opens a SignalR connection, so posts
 * created or deleted by other users refresh the grid. Each filter property writes into one shared
 * ProjectPostGridFilterModel and calls Rebind on the grid. Rebind makes the grid call LoadPosts,
 * which sends that model to the project service. The markup is built by hand in BuildRenderTree
 * and is shown only to users who meet the "Company User" policy.
 */
using System.Linq.Expressions;
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Projects;
using QuareVex.Client.Pages.Tasks;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

[Layout(typeof(MainLayout))]
[Route("/projects/posts")]
[Route("/projects/{projectId}/posts")]
[Posts.WebAssemblyNoPrerenderAttribute]
public class Posts : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Injected as raw markup on every authorized render. The custom-ellipsis rules truncate the
    /// client and title cells to one line, and the offcanvas rule sets the height of the post
    /// editor panel.
    /// </summary>
    private const string PageStyles = @"<style>
                div.custom-ellipsis,
                /* OnCellRender */
                .k-grid td.custom-ellipsis,
                /* OnRowRender */
                .k-grid tr.custom-ellipsis .k-table-td {
                    overflow: hidden;
                    text-overflow: ellipsis;
                    white-space: nowrap;
                }

                .New div.k-editor-content div.k-content {
                    font-family: 'Figtree', sans-serif !important;
                }

                .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {
                    --bs-offcanvas-height: 90vh !important;
                }

                .post-reply {
                    border-left: 4px solid #007bff;
                }
            </style>";

    /// <summary>
    /// Captured from the rendered PostEditOffcanvas and used by CreatePost. It stays null until the
    /// first authorized render has run.
    /// </summary>
    private PostEditOffcanvas _editOffcanvas;

    private string _searchText;
    /// <summary>
    /// Passed to DebounceHelper together with the search text. At 0, no minimum search length is
    /// set.
    /// </summary>
    private int _minimumChars = 0;

    /// <summary>
    /// Captured by reference in RenderCardBody. Every filter setter, the SignalR handler,
    /// DeletePost and the editor's OnSave call Rebind on it.
    /// </summary>
    private TelerikGrid<ProjectPostGridViewModel> _grid;
    /// <summary>
    /// Drives the grid's loader overlay. LoadPosts sets it to true at the start of a read and back
    /// to false at the end.
    /// </summary>
    private bool _initialLoad = false;

    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _projects;

    /// <summary>
    /// These hold the values shown in the multi-selects, kept apart from the lists in Filter.
    /// LoadPosts and ClearFilter set them directly, and null shows the selector's EmptyText.
    /// </summary>
    private List<string> _clientIdsToDisplay = null;
    private List<string> _projectIdsToDisplay = null;

    private IEnumerable<DropdownItem> _agilxUsers;
    private List<string> _agilxUserIdsToDisplay = null;

    /// <summary>
    /// The projects selector is enabled only after a client choice returns at least one project, or
    /// when the route pins a project.
    /// </summary>
    private bool _projectSelectorEnabled = false;

    private HubConnection? _hubConnection;
    /// <summary>
    /// Set first thing in DisposeAsync, so SetupSignalR can skip building a connection once the
    /// component is gone.
    /// </summary>
    private bool _disposed;

    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    [Inject] UserService UserService { get; set; } = null!;
    [Inject] ClientService ClientService { get; set; } = null!;
    [Inject] ProjectService ProjectService { get; set; } = null!;
    /// <summary>
    /// Created here rather than injected, so each page instance has its own debounce state.
    /// </summary>
    DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    [Inject] StateContainer StateContainer { get; set; } = null!;
    [Inject] IAuthorizationService AuthService { get; set; } = null!;

    [Parameter] public string? ProjectId { get; set; }

    /// <summary>
    /// Resolved by the AuthorizeView ancestor. SetupSignalR reads its Result to get the user for
    /// self-filtering and the tenant group.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; } = null!;

    /// <summary>
    /// The delay value handed to DebounceHelper on each grid read.
    /// </summary>
    private int _debounceDelay = 300;
    private TelerikDataEnvelope<ProjectPostGridViewModel> _posts = new TelerikDataEnvelope<ProjectPostGridViewModel>();
    /// <summary>
    /// The single filter model that the grid reads. ClearFilter replaces the whole instance rather
    /// than resetting its fields.
    /// </summary>
    private ProjectPostGridFilterModel Filter = new();
    
    /// <summary>
    /// True only while the hub connection exists and reports Connected. It is false before setup
    /// and during automatic reconnects.
    /// </summary>
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    /// <summary>
    /// Opens the editor panel for a new post. After a save, the OnSave callback wired in
    /// RenderAuthorized rebinds the grid.
    /// </summary>
    private async Task CreatePost()
    {
        await _editOffcanvas.Show();
    }

    /// <summary>
    /// Both the post number and title cells and the View icon lead here. Editing happens on the
    /// details page, not on this grid.
    /// </summary>
    private async Task EditPost(string modelId)
    {
        NavigationManager.NavigateTo($"/projects/postdetails/{modelId}");
    }

    /// <summary>
    /// Only the Delete icon calls this, and that icon is rendered only for the post's creator.
    /// </summary>
    private async Task DeletePost(string postId)
    {
        // If the user cancels the confirmation, nothing is sent to the server.
        if (!await MessageBoxService.ConfirmAsync("Are you sure you want to delete this post?"))
        {
            return;
        }

        var response = await ProjectService.DeleteProjectPost(postId);
        // Only HTTP 200 counts as success, and only then is the grid rebound. Any other status
        // leaves the grid unchanged and shows an error.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Discussion Post Deleted Successfully");
            _grid.Rebind();
        }
        else
        {
            MessengerService.AddError("Failed to delete Discussion Post");
        }
    }

    /// <summary>
    /// The order matters: the selector lists finish loading before the hub connection is opened,
    /// and the grid loads its own data through OnRead when it renders.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadSelectorData();
        await SetupSignalR();
    }

    private async Task SetupSignalR()
    {
        // The user is captured once here, and the PostUpdated handler below compares against this
        // captured value.
        var authState = AuthState.Result;
        var user = authState.User;

        // DisposeAsync may have run while LoadSelectorData was awaited. At that point it found no
        // connection to dispose, so one must not be created now.
        if (_disposed)
        {
            return;
        }

        // The hub URL is resolved against the app's base address, and automatic reconnect uses the
        // SignalR client's default retry schedule.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/discussionhub"), options =>
            {
                // Every HTTP request SignalR makes is passed through
                // IncludeRequestCredentialsMessageHandler, which wraps the handler it would
                // otherwise use.
                options.HttpMessageHandlerFactory = (innerHandler) => new IncludeRequestCredentialsMessageHandler
                {
                    InnerHandler = innerHandler
                };
            })
            .WithAutomaticReconnect()
            .Build();

        _hubConnection.On<ProjectPostSignalRModel>("PostUpdated", (actionModel) =>
        {
            // Events caused by the current user are ignored, because the grid was already rebound
            // by their own delete or save.
            if (user.GetUserId() == actionModel.UserId)
            {
                return;
            }

            // The handler returns at once, and the notification and refresh run on a separate
            // task.
            _ = Task.Run(async () =>
            {
                // PostCreated shows an information toast and PostDeleted shows an error toast. Any
                // other action shows no message but still rebinds the grid.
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
                // StateHasChanged is marshalled through InvokeAsync, because this code runs on a
                // thread-pool task rather than in the component's render context.
                await InvokeAsync(StateHasChanged);
            });
        });

        // The connection must be started before SendAsync, because invoking a hub method on a
        // connection that is not connected throws.
        await _hubConnection.StartAsync();
        if (_hubConnection != null)
        {
            // Sends the user's tenant id to the hub's AddToGroup method, so this connection is
            // registered under that tenant.
            await _hubConnection.SendAsync("AddToGroup", user.GetTenantId());
        }
    }

    /// <summary>
    /// Assigning ClientIds rebinds the grid at once, and the project list is rebuilt for the chosen
    /// clients afterwards.
    /// </summary>
    private async Task SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        ClientIds = args;
        await GetProjectSelectors(args);
        // Example: clearing all clients passes an empty list, the loop below fetches nothing, the
        // project list is empty, and the selector is disabled.
        _projectSelectorEnabled = _projects.ToList().Count > 0 ? true : false;

        // With no projects to choose from, the project selection is cleared, which triggers a
        // second rebind. Otherwise the existing project selection is kept as it is.
        if (!_projectSelectorEnabled)
        {
            _projectIdsToDisplay = null;
            ProjectIds = null;
        }
    }

    /// <summary>
    /// Assigning ProjectIds is what rebinds the grid. The display list only keeps the
    /// multi-select's value in step.
    /// </summary>
    private void SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;
        ProjectIds = args;
    }

    private void SelectedUsersChanged(List<string> args)
    {
        _agilxUserIdsToDisplay = args;
        UserIds = args;
    }

    /// <summary>
    /// A null list loads every project, while a non-null list, even an empty one, loads only those
    /// clients' projects.
    /// </summary>
    private async Task GetProjectSelectors(List<string> clientIds = null)
    {
        if (clientIds != null)
        {
            _projects = new List<DropdownItem>();

            // Requests are sent one client at a time, and results are appended in the order of
            // clientIds. For example, clients A and B give A's projects followed by B's.
            foreach (var client in clientIds)
            {
                var clientProjects = await ProjectService.GetSelectorByClientId(client);
                _projects = _projects.Concat(clientProjects);
            }
        }
        else
        {
            var dropDownItems = await ProjectService.GetSelector();
            _projects = dropDownItems;
        }
    }

    /// <summary>
    /// This is the grid's OnRead handler, so it runs on the first render and after every Rebind
    /// call.
    /// </summary>
    private async Task LoadPosts(GridReadEventArgs args)
    {
        _initialLoad = true;

        // The current search text, minimum length and delay decide whether this read goes ahead. A
        // true result ends the read before any request is made.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
        {
            return;
        }

        // The grid's paging, sorting and grouping request travels inside the same filter model as
        // the user's filters.
        Filter.DataSourceRequest = args.Request;

        // On the project route, every read looks up the project again. A project that is not found
        // leaves the filters as they are.
        if (ProjectId != null)
        {
            var project = await ProjectService.GetProjectById(ProjectId);
            if (project != null)
            {
                // The Filter lists are written directly rather than through the ClientIds and
                // ProjectIds setters, which would call Rebind again from inside this read.
                Filter.ClientIds = new List<string>() { project.ClientId };
                _clientIdsToDisplay = new List<string>() { project.ClientId };
                Filter.ProjectIds = new List<string>() { ProjectId };
                _projectIdsToDisplay = new List<string>() { ProjectId };

                _projectSelectorEnabled = true;
            }
        }


        // The whole Filter object is sent, including search text, the switches, the id lists and
        // the grid request.
        var projectPosts = await ProjectService.GetProjectPosts(Filter);
        // When the service returns null, the grid's read arguments are left unchanged.
        if (projectPosts != null)
        {
            projectPosts.ToTelerikDataClientResult(args);
        }

        _initialLoad = false;
    }

    /// <summary>
    /// The three requests start together, and this call completes once all of them have finished.
    /// If any of them faults, the exception comes out of the await.
    /// </summary>
    private async Task LoadSelectorData()
    {
        var tasks = new List<Task>
        {
            GetClientSelectors(),
            GetProjectSelectors(),
            GetAgilxUserSelectors()
        };
        await Task.WhenAll(tasks);
    }

    private async Task GetClientSelectors()
    {
        var selectors = await ClientService.GetSelector();
        // The result is kept only if it is a List of DropdownItem. Any other type leaves _clients
        // null, which the client selector shows as its NullDataText.
        _clients = selectors as List<DropdownItem>;
    }

    private async Task GetAgilxUserSelectors()
    {
        _agilxUsers = await UserService.GetObnoliaSelector();
    }

    //Filters
    private string SearchText
    {
        // A null search text is read as an empty string, so the input and DebounceHelper never
        // receive null.
        get => Filter.SearchText ?? "";
        set
        {
            // Each setter in this group writes to Filter and then rebinds, so one user change
            // produces exactly one grid read.
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private bool ShowClosed
    {
        get => Filter.ShowClosed;
        set
        {
            Filter.ShowClosed = value;
            OnFilter();
        }
    }

    private bool ShowInternal
    {
        get => Filter.ShowInternal;
        set
        {
            Filter.ShowInternal = value;
            OnFilter();
        }
    }

    private List<string> ClientIds
    {
        // A null list is returned as a new empty list and is not stored back into Filter.
        get => Filter.ClientIds ?? new List<string>();
        set
        {
            Filter.ClientIds = value;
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

    private List<string> UserIds
    {
        get => Filter.UserIds ?? new List<string>();
        set
        {
            Filter.UserIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Rebind makes the grid call OnRead again, which means LoadPosts with the current Filter.
    /// </summary>
    private void OnFilter()
    {
        _grid.Rebind();
    }

    /// <summary>
    /// Resets the search, the switches, all three id lists and the grid request by replacing
    /// Filter. On the project route, the next read pins the project again.
    /// </summary>
    public void ClearFilter()
    {
        _agilxUserIdsToDisplay = null;
        _clientIdsToDisplay = null;
        _projectIdsToDisplay = null;
        // The project list in _projects is kept. Only the selector is disabled until a client is
        // chosen again.
        _projectSelectorEnabled = false;
        Filter = new ProjectPostGridFilterModel();
        OnFilter();
    }

    /// <summary>
    /// The flag is set before the await, so a SetupSignalR call still in progress returns instead
    /// of opening a new connection.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _disposed = true;
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }
    }

    /// <summary>
    /// Sequence numbers in these builders are fixed literals, one for each source position, so the
    /// Blazor diff can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            // Only users who meet the "Company User" policy see the page. The NotAuthorized branch
            // sends everyone else to the root path.
            layout.AddComponentParameter(3, "Policy", "Company User");
            // The AuthenticationState from AuthorizeView is passed down to the grid columns, where
            // it decides whether the Delete action is shown.
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content => RenderAuthorized(content, authContext)));
            layout.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => content =>
            {
                content.OpenComponent<RedirectTo>(6);
                content.AddComponentParameter(7, "Url", "/");
                content.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        // The style block is emitted inside the authorized content, so its classes apply only
        // while the page is shown.
        builder.AddMarkupContent(10, PageStyles);
        builder.OpenComponent<EnvironmentPageTitle>(11);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(13, "Projects - ");
            title.AddContent(14, "Spark");
        }));
        builder.CloseComponent();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "row");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "col-md");
        builder.OpenComponent<HxCard>(19);
        builder.AddAttribute(20, "HeaderTemplate", (RenderFragment)RenderCardHeader);
        builder.AddAttribute(21, "BodyTemplate", (RenderFragment)(body => RenderCardBody(body, authContext)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<PostEditOffcanvas>(22);
        // A save in the editor panel rebinds the grid, so a new post appears without reloading the
        // page.
        builder.AddComponentParameter(23, "OnSave", EventCallback.Factory.Create(this, () => _grid.Rebind()));
        // This capture is what fills _editOffcanvas for CreatePost.
        builder.AddComponentReferenceCapture(24, component => _editOffcanvas = (PostEditOffcanvas)component);
        builder.CloseComponent();
    }

    private void RenderCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(32, "<h5>Discussion Posts</h5>");
        builder.OpenComponent<HxButton>(33);
        // The New Post button calls CreatePost, which only opens the editor panel.
        builder.AddComponentParameter(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreatePost));
        builder.AddComponentParameter(35, "Color", ThemeColor.Primary);
        builder.AddComponentParameter(36, "Size", ButtonSize.Small);
        builder.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "New Post")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderCardBody(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        // search and toggles
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "row");
        builder.AddAttribute(42, "style", "margin-top: 20px");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(45);
        builder.AddComponentParameter(46, "Placeholder", "Search");
        // With OnChange binding, the value is committed when the input changes and loses focus,
        // not on every keystroke. Each commit sets SearchText, which triggers one rebind.
        builder.AddComponentParameter(47, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(48, "Value", SearchText);
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        // ValueExpression gives the input an expression for the field it edits, here the
        // SearchText property.
        builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "col-md-4");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "d-inline-flex align-items-center");

        builder.OpenComponent<HxButton>(55);
        builder.AddComponentParameter(56, "Text", "Clear");
        builder.AddComponentParameter(57, "Color", ThemeColor.Secondary);
        builder.AddComponentParameter(58, "Outline", true);
        // Clear calls ClearFilter, which resets every filter and the three selector values in one
        // step.
        builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();

        // The two switches follow the same pattern as the search box: the Value comes from Filter,
        // and ValueChanged goes through a setter that rebinds.
        builder.OpenComponent<HxSwitch>(60);
        builder.AddComponentParameter(61, "style", "margin-left: 10px");
        builder.AddComponentParameter(62, "Text", " Show Internal");
        builder.AddComponentParameter(63, "TextCssClass", "small text-muted");
        builder.AddComponentParameter(64, "Value", ShowInternal);
        builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInternal = value));
        builder.AddComponentParameter(66, "ValueExpression", (Expression<Func<bool>>)(() => ShowInternal));
        builder.CloseComponent();

        builder.OpenComponent<HxSwitch>(67);
        builder.AddComponentParameter(68, "style", "margin-left: 10px");
        builder.AddComponentParameter(69, "Text", " Show Closed");
        builder.AddComponentParameter(70, "TextCssClass", "small text-muted");
        builder.AddComponentParameter(71, "Value", ShowClosed);
        builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowClosed = value));
        builder.AddComponentParameter(73, "ValueExpression", (Expression<Func<bool>>)(() => ShowClosed));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // selectors
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "row");
        builder.AddAttribute(82, "style", "margin-top: 20px");

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "col-md-4");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(85);
        builder.AddComponentParameter(86, "AllowFiltering", true);
        // The Data list stays null while clients load, and the selector shows NullDataText in the
        // meantime.
        builder.AddComponentParameter(87, "Data", _clients);
        builder.AddComponentParameter(88, "AutoSort", false);
        // The selected values come from the separate display list, while ValueExpression points at
        // the matching list in Filter.
        builder.AddComponentParameter(89, "Value", _clientIdsToDisplay);
        // A client change runs SelectedClientsChanged, which also rebuilds the project list and
        // decides whether the project selector is enabled.
        builder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedClientsChanged));
        builder.AddComponentParameter(91, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.ClientIds));
        builder.AddComponentParameter(92, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(93, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(94, "EmptyText", "-all clients-");
        builder.AddComponentParameter(95, "NullDataText", "Loading...");
        builder.AddComponentParameter(96, "Label", "Clients");
        builder.AddComponentParameter(97, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "col-md-4");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(102);
        builder.AddComponentParameter(103, "Data", _projects);
        // The project selector stays disabled until _projectSelectorEnabled is set by a client
        // choice or by a pinned route project.
        builder.AddComponentParameter(104, "Enabled", _projectSelectorEnabled);
        builder.AddComponentParameter(105, "AutoSort", false);
        builder.AddComponentParameter(106, "Value", _projectIdsToDisplay);
        builder.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedProjectsChanged));
        builder.AddComponentParameter(108, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.ProjectIds));
        builder.AddComponentParameter(109, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(110, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(111, "EmptyText", "-all projects-");
        builder.AddComponentParameter(112, "NullDataText", "Loading...");
        builder.AddComponentParameter(113, "Label", "Projects");
        builder.AddComponentParameter(114, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "col-md-4");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(122);
        // User options come from GetObnoliaSelector and are matched against Filter.UserIds through
        // SelectedUsersChanged.
        builder.AddComponentParameter(123, "Data", _agilxUsers);
        builder.AddComponentParameter(124, "AutoSort", false);
        builder.AddComponentParameter(125, "Value", _agilxUserIdsToDisplay);
        builder.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedUsersChanged));
        builder.AddComponentParameter(127, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.UserIds));
        builder.AddComponentParameter(128, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(129, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(130, "EmptyText", "-all users-");
        builder.AddComponentParameter(131, "NullDataText", "Loading...");
        builder.AddComponentParameter(132, "Label", "Assigned Users");
        builder.AddComponentParameter(133, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // grid
        builder.OpenElement(140, "div");
        builder.AddAttribute(141, "class", "row");
        builder.AddAttribute(142, "style", "margin-top: 20px");
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "col-md");

        builder.OpenComponent<TelerikLoaderContainer>(145);
        // The loader is visible only while _initialLoad is true, which LoadPosts controls around
        // each read.
        builder.AddComponentParameter(146, "Visible", _initialLoad);
        builder.AddComponentParameter(147, "Text", "Please wait...");
        builder.CloseComponent();

        builder.OpenComponent<TelerikGrid<ProjectPostGridViewModel>>(148);
        builder.AddComponentParameter(149, "Height", "calc(100vh - 320px)");
        builder.AddComponentParameter(150, "Sortable", true);
        builder.AddComponentParameter(151, "Pageable", true);
        builder.AddComponentParameter(152, "Groupable", true);
        builder.AddComponentParameter(153, "PageSize", 25);
        // With OnRead set, the grid never holds the whole data set. Each page, sort or group
        // change asks LoadPosts for data again.
        builder.AddComponentParameter(154, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, LoadPosts));
        builder.AddComponentParameter(155, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
        builder.AddComponentParameter(156, "Reorderable", true);
        builder.AddComponentParameter(157, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(158, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(159, "GridColumns", (RenderFragment)(columns => RenderGridColumns(columns, authContext)));
        builder.AddAttribute(160, "NoDataTemplate", (RenderFragment)(noData => noData.AddMarkupContent(161, "<strong>No Discussion Posts for this project</strong>")));
        // The grid reference is captured here, and every Rebind call on this page needs it.
        builder.AddComponentReferenceCapture(162, component => _grid = (TelerikGrid<ProjectPostGridViewModel>)component);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Adapts a renderer that takes a typed post to the object-typed Template used by Telerik
    /// columns. A context of any other type renders an empty cell.
    /// </summary>
    private static RenderFragment<object> PostTemplate(Action<RenderTreeBuilder, ProjectPostGridViewModel> render) =>
        context => builder =>
        {
            if (context is ProjectPostGridViewModel post)
            {
                render(builder, post);
            }
        };

    private void RenderGridColumns(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        builder.OpenComponent<GridColumn>(200);
        builder.AddComponentParameter(201, "Field", "PostNumber");
        builder.AddComponentParameter(202, "Title", "#");
        builder.AddComponentParameter(203, "Width", "50px");
        builder.AddComponentParameter(204, "TextAlign", ColumnTextAlign.Center);
        builder.AddAttribute(205, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(206, "div");
            cell.AddAttribute(207, "class", "hover-link");
            cell.AddAttribute(208, "style", "cursor: pointer;");
            // Clicking the post number opens the details page for that post's Id.
            cell.AddAttribute(209, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditPost(post.Id)));
            cell.AddContent(210, post.PostNumber);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(220);
        builder.AddComponentParameter(221, "Field", "DateCreatedUtc");
        builder.AddComponentParameter(222, "Title", "Date");
        builder.AddComponentParameter(223, "Width", "70px");
        builder.AddAttribute(224, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(225, "span");
            // Date and Time both come from DateCreatedUtc converted to local time. A null date
            // leaves both cells empty.
            cell.AddContent(226, post.DateCreatedUtc?.ToLocalTime().ToShortDateString());
            cell.CloseElement();
        }));
        builder.CloseComponent();

        // This column sets no Field, so the grid has no data field to bind it to. Its cell only
        // shows the time part of DateCreatedUtc.
        builder.OpenComponent<GridColumn>(230);
        builder.AddComponentParameter(231, "Title", "Time");
        builder.AddComponentParameter(232, "Width", "70px");
        builder.AddAttribute(233, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(234, "span");
            cell.AddContent(235, post.DateCreatedUtc?.ToLocalTime().ToShortTimeString());
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(240);
        builder.AddComponentParameter(241, "Field", "Title");
        builder.AddComponentParameter(242, "Title", "Title");
        builder.AddComponentParameter(243, "Width", "200px");
        builder.AddAttribute(244, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(245, "div");
            cell.AddAttribute(246, "class", "hover-link custom-ellipsis");
            cell.AddAttribute(247, "style", "cursor: pointer;");
            cell.AddAttribute(248, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditPost(post.Id)));
            // Internal posts get a warning-colored "INT" badge before the title. Other posts show
            // only the title text.
            if (post.IsInternal)
            {
                cell.OpenComponent<HxBadge>(249);
                cell.AddComponentParameter(250, "Color", ThemeColor.Warning);
                cell.AddAttribute(251, "ChildContent", (RenderFragment)(badge => badge.AddContent(252, "INT")));
                cell.CloseComponent();
                cell.OpenElement(253, "span");
                cell.AddAttribute(254, "style", "margin-left: 6px;");
                cell.AddContent(255, post.Title);
                cell.CloseElement();
            }
            else
            {
                cell.AddContent(256, post.Title);
            }
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(260);
        builder.AddComponentParameter(261, "Field", "ClientName");
        builder.AddComponentParameter(262, "Title", "Client");
        builder.AddComponentParameter(263, "Width", "140px");
        builder.AddAttribute(264, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(265, "div");
            cell.AddAttribute(266, "class", "custom-ellipsis");
            cell.OpenElement(267, "span");
            cell.AddContent(268, post.ClientName);
            cell.CloseElement();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(270);
        builder.AddComponentParameter(271, "Field", "ProjectName");
        builder.AddComponentParameter(272, "Title", "Project");
        builder.AddComponentParameter(273, "Width", "140px");
        builder.AddAttribute(274, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(275, "span");
            cell.AddContent(276, post.ProjectName);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(280);
        builder.AddComponentParameter(281, "Field", "CreatedByName");
        builder.AddComponentParameter(282, "Title", "By");
        builder.AddComponentParameter(283, "Width", "100px");
        builder.AddAttribute(284, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(285, "span");
            cell.AddContent(286, post.CreatedByName);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(290);
        builder.AddComponentParameter(291, "Field", "ReplyCount");
        builder.AddComponentParameter(292, "Title", "Replies");
        builder.AddComponentParameter(293, "Width", "50px");
        builder.AddComponentParameter(294, "TextAlign", ColumnTextAlign.Center);
        builder.AddAttribute(295, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(296, "span");
            cell.AddContent(297, post.ReplyCount);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(300);
        builder.AddComponentParameter(301, "Field", "Status");
        builder.AddComponentParameter(302, "Title", "Status");
        builder.AddComponentParameter(303, "Width", "50px");
        builder.AddComponentParameter(304, "TextAlign", ColumnTextAlign.Center);
        builder.AddAttribute(305, "Template", PostTemplate((cell, post) =>
        {
            // Only the Closed status shows the red CLOSED pill. Every other status value falls
            // through to the OPEN pill.
            if (post.Status == ProjectPostStatus.Closed)
            {
                cell.OpenComponent<HxBadge>(306);
                cell.AddComponentParameter(307, "CssClass", "w-100");
                cell.AddComponentParameter(308, "Color", ThemeColor.Danger);
                cell.AddComponentParameter(309, "Type", BadgeType.RoundedPill);
                cell.AddAttribute(310, "ChildContent", (RenderFragment)(badge => badge.AddContent(311, "CLOSED")));
                cell.CloseComponent();
                return;
            }

            cell.OpenComponent<HxBadge>(312);
            cell.AddComponentParameter(313, "CssClass", "w-100");
            cell.AddComponentParameter(314, "Color", ThemeColor.Primary);
            cell.AddComponentParameter(315, "Type", BadgeType.RoundedPill);
            cell.AddAttribute(316, "ChildContent", (RenderFragment)(badge => badge.AddContent(317, "OPEN")));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(320);
        builder.AddComponentParameter(321, "Title", "Actions");
        builder.AddComponentParameter(322, "Width", "60px");
        builder.AddAttribute(323, "Template", PostTemplate((cell, post) =>
        {
            cell.OpenElement(324, "div");
            cell.AddAttribute(325, "class", "hover-target");

            cell.OpenComponent<HxTooltip>(326);
            cell.AddComponentParameter(327, "Text", "View");
            cell.AddAttribute(328, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxIcon>(329);
                tooltip.AddComponentParameter(330, "Icon", BootstrapIcon.Eye);
                tooltip.AddComponentParameter(331, "style", "cursor: pointer;margin-left: 10px;");
                tooltip.AddComponentParameter(332, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditPost(post.Id)));
                tooltip.CloseComponent();
            }));
            cell.CloseComponent();

            // The Delete icon is shown only when the signed-in user's id equals the post's
            // CreatedById. Everyone else sees only the View icon.
            if (authContext.User.GetUserId() == post.CreatedById)
            {
                cell.OpenComponent<HxTooltip>(333);
                cell.AddComponentParameter(334, "Text", "Delete");
                cell.AddAttribute(335, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(336);
                    tooltip.AddComponentParameter(337, "Icon", BootstrapIcon.Trash);
                    tooltip.AddComponentParameter(338, "CssClass", "text-danger");
                    tooltip.AddComponentParameter(339, "style", "cursor: pointer;margin-left: 10px;");
                    tooltip.AddComponentParameter(340, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePost(post.Id)));
                    tooltip.CloseComponent();
                }));
                cell.CloseComponent();
            }

            cell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A render-mode attribute nested in the page and applied at the top of the class.
    /// </summary>
    private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Each read of Mode returns a new WebAssembly render mode with prerendering turned off.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
