/*
 * Shows stories as a board of status columns, filtered by assigned users, sprint, projects and
 * statuses. On initialization it opens a SignalR connection to /storyhub, joins the tenant group
 * and registers handlers that patch or remove entries in the local story list. It then loads
 * statuses, then the filter, then users, projects, sprints and stories in parallel. `_filterModel`
 * is shared state: each filter setter saves it and reloads stories, and `OrderStories` recomputes
 * group headers after every change to `_stories`. The page stays in its loading state until the
 * story, project, sprint and status lists are all non-null.
 */
using System.Net;
using System.Net.Http.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Plk.Blazor.DragDrop;
using Telerik.Blazor.Components;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Components.Storyboard;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.Storyboard;
using QuareVex.Shared.Models.Users;
using Microsoft.AspNetCore.Components;
namespace QuareVex.Client.Pages.Storyboard;

/// <summary>
/// The optional storyId segment binds to `StoryId`. When it is present, the editor opens for that
/// story after the first render.
/// </summary>
[Route("/storyboard")]
[Route("/storyboard/{storyId}")]
[Layout(typeof(MainLayout))]
[InteractiveWebAssemblyWithoutPrerendering]
public class  Index : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Raw CSS injected at the top of the layout. It removes padding from the column card bodies,
    /// which use the sc-card-body class, and lightens input placeholder text.
    /// </summary>
    private const string PageStyles = "<style>\r\n        .sc-card-body {\r\n            padding: 0px !important;\r\n        }\r\n\r\n        ::placeholder {\r\n            color: #ced4da !important;\r\n            opacity: 1; /* Firefox */\r\n        }\r\n\r\n        ::-ms-input-placeholder { /* Edge 12 -18 */\r\n            color: #ced4da !important;\r\n        }\r\n\r\n    </style>\r\n    ";
    /// <summary>
    /// Permission claim value checked in both the column header and the project header before their
    /// add icons are rendered.
    /// </summary>
    private const string CreateStoryPermission = "Permissions.ProjectStories.Create";

    private IEnumerable<DropdownItem> _clientDropdownItems;
    private IEnumerable<ProjectEnhancedDropdownViewModel> _projectDropdownViewModels;
    private IEnumerable<DropdownItem> _sprintDropdownItems;
    private IEnumerable<DropdownItem> _userDropdownItems;
    private IEnumerable<DropdownItem> _statusDropdownItems;
    /// <summary>
    /// Null means stories are not loaded yet. The page shows a loader while it is null, and the hub
    /// handlers skip list updates.
    /// </summary>
    private List<ProjectStoryEditModel> _stories;
    private Sprint _currentSprint;
    /// <summary>
    /// Per-status story totals from the server for the selected sprint. It starts empty, so footers
    /// read 0 until the first count response arrives.
    /// </summary>
    private List<StoryCountModel> storyCountModels = new List<StoryCountModel>();

    [Parameter] public string StoryId { get; set; }
    [Inject] private UserService UserService { get; set; }
    [Inject] private StoryboardService StoryboardService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private EmployeeTaskService EmployeeTaskService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private AuthenticationStateProvider AuthState { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Assigned by the component reference capture in `RenderAuthorizedContent`. It is null until
    /// that component has rendered at least once.
    /// </summary>
    StoryboardStoryEditOffcanvas _storyEditOffcanvas;
    /// <summary>
    /// Replaced by `LoadFilterModel` during initialization, so this instance only covers renders
    /// that happen before that completes.
    /// </summary>
    StoryboardFilterModel _filterModel = new StoryboardFilterModel();
    AuthenticationState _auth;
    DetailsEditOffcanvas _detailsEditOffcanvas;

    private HubConnection _hubConnection;
    /// <summary>
    /// True only while the hub connection reports Connected. It is false before the connection
    /// starts, during reconnects and after disposal.
    /// </summary>
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    protected override async Task OnInitializedAsync()
    {
        // Captured once. Its TenantId claim picks the SignalR group the connection joins.
        _auth = await AuthState.GetAuthenticationStateAsync();


        // Each HTTP handler used by the hub client is wrapped in
        // `IncludeRequestCredentialsMessageHandler`. `WithAutomaticReconnect` makes the client
        // retry after a dropped connection instead of staying disconnected.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(Navigation.ToAbsoluteUri("/storyhub"),
                options =>
                {
                    options.HttpMessageHandlerFactory = innerHandler => new IncludeRequestCredentialsMessageHandler
                    {
                        InnerHandler = innerHandler
                    };
                })
            .WithAutomaticReconnect()
            .Build();
        // Matches by `EpicStoryId` and copies the incoming values onto the existing object rather
        // than replacing it. A story that is not in the current filtered list is ignored, not
        // added.
        _hubConnection.On<ProjectStoryEditModel>("StoryUpdate", async (story) =>
        {
            if (_stories != null)
            {
                var s = _stories.FirstOrDefault(m => m.EpicStoryId == story.EpicStoryId);
                if (s != null)
                {
                    s.StatusId = story.StatusId;
                    s.StatusId = story.StatusId;
                    s.Name = story.Name;
                    s.IsStarred = story.IsStarred;
                    s.PriorityId = story.PriorityId;
                    s.AssignedToId = story.AssignedToId;
                    s.DueDate = story.DueDate;
                    s.SprintId = story.SprintId;
                    s.EstimatedHours = story.EstimatedHours;
                    
                    s.HasDescription = story.HasDescription;
                    s.HasFiles = story.HasFiles;
                    s.HasComments = story.HasComments;
                    s.HasToDos = story.HasToDos;
                    
                    s.ClientName = story.ClientName;
                    s.ProjectName = story.ProjectName;
                    s.AssignedToName = story.AssignedToName;
                    s.SprintName = story.SprintName;
                    s.CommitDeploymentLocation = story.CommitDeploymentLocation;
                    // Status or project may have changed, so sorting and the per-group header
                    // flags are recomputed before re-rendering.
                    OrderStories();
                }
            }

            // Runs whether or not a story matched, so any render-affecting state is refreshed.
            StateHasChanged();
        });
        
        // Only triggers a re-render. The new story is not added to `_stories`, so it appears once
        // `LoadStories` runs again.
        _hubConnection.On<ProjectStoryEditModel>("StoryCreated", async (story) =>
        {
            StateHasChanged();

        });
        // Removes the local story with the given id. Ids not in the current list are ignored.
        _hubConnection.On<string>("StoryDeleted", async (storyId) =>
        {
            if (_stories != null)
            {
                var story = _stories.FirstOrDefault(m => m.EpicStoryId == storyId);
                if (story != null)
                {
                    _stories.Remove(story);
                }
            }

            StateHasChanged();

        });

        // The connection must be started before `SendAsync` can be used. The group name sent is
        // the user's TenantId claim.
        await _hubConnection.StartAsync();
        if(_hubConnection != null)
            await _hubConnection.SendAsync("AddToGroup", _auth.User.Claims.GetValue("TenantId"));

        await base.OnInitializedAsync();

        // Statuses must load before the filter. `SetDefaultFilters` selects every status from
        // `_statusDropdownItems` and would throw on a null list.
        await LoadStatuses();
        // The filter must exist before the parallel loads, because `LoadSprints` and `LoadStories`
        // both read `_filterModel.SprintId`.
        await LoadFilterModel();
        
        // Fire off the async calls but don't display anything until all are completed.
        await Task.WhenAll(LoadUsers(), LoadProjects(), LoadSprints(_filterModel.SprintId), LoadStories());

    }
    
    /// <summary>
    /// The offcanvas is rendered even while the loader shows, so its reference is available after
    /// the first render. That is why opening a story from the route waits until then. The "details"
    /// tab is requested with a model that carries only the id.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {

        if (firstRender && StoryId !=null)
        {
            await EditStory("details", new ProjectStoryEditModel() {EpicStoryId = StoryId});

        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Rebuilds the filter from scratch: the current user as the only assignee, the current sprint,
    /// and every status. It then calls `SaveStoryboardFilter` with null rather than with the new
    /// model.
    /// </summary>
    private async Task SetDefaultFilters()
    {

        _filterModel = new StoryboardFilterModel();
        var authState = await AuthState.GetAuthenticationStateAsync();
        // The user id comes from the `NameIdentifier` claim of a freshly fetched authentication
        // state, not from `_auth`.
        var userId = authState.User.Claims.GetValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        _filterModel.AssignedToIds = new List<string>() { userId };
        await SelectCurrentSprint();
        // Requires `LoadStatuses` to have completed; a null `_statusDropdownItems` throws here.
        _filterModel.StatusIds = _statusDropdownItems.Select(x => x.Value).ToList();
        await StoryboardService.SaveStoryboardFilter(null);

    }

    /// <summary>
    /// Uses the stored filter when one exists and the defaults otherwise. `SelectCurrentSprint`
    /// then runs in both cases, so a stored sprint is replaced by the current sprint whenever the
    /// server reports one.
    /// </summary>
    private async Task LoadFilterModel()
    {
        _filterModel = await StoryboardService.GetStoryboardFilter();

        if (_filterModel == null)
        {
            await SetDefaultFilters();
        }
        await SelectCurrentSprint();

    }

    /// <summary>
    /// Fills the assigned-users multi-select. This list is not part of the loading check in
    /// `RenderAuthorizedContent`.
    /// </summary>
    private async Task LoadUsers()
    {
        _userDropdownItems = await UserService.GetObnoliaSelector();
    }

    private async Task LoadProjects()
    {
        _projectDropdownViewModels = await ProjectService.GetEnhancedDropdownViewModels(); 

    }

    /// <summary>
    /// Passes the selected sprint id and the fixed argument 3 to the sprint service. The result
    /// feeds the sprint select.
    /// </summary>
    private async Task LoadSprints(string? sprintId = null)
    {
        _sprintDropdownItems =
            await SprintService.GetOpenSprintSelectors(sprintId, 3);
    }

    /// <summary>
    /// When the server returns no current sprint, `_filterModel.SprintId` is left unchanged.
    /// </summary>
    private async Task SelectCurrentSprint()
    {
        _currentSprint = await SprintService.GetCurrentSprint();
        if (_currentSprint != null)
        {
            _filterModel.SprintId = _currentSprint.Id;
        }
    }

    private async Task LoadStatuses()
    {
        _statusDropdownItems = await StoryboardService.GetStoryStatusSelectors();
    }
    /// <summary>
    /// Fetches stories for the whole filter model. On a failed response it substitutes an empty
    /// list, so the page still leaves its loading state and shows empty columns. Only the first
    /// additional error message is shown.
    /// </summary>
    private async Task LoadStories()
    {

        var storyResponse =
            await StoryboardService.GetTaskboardStories(_filterModel);

        if(storyResponse.HttpResponseMessage.IsSuccessStatusCode)
        {
            _stories = storyResponse.Data;
        }
        else
        {
            _stories = new List<ProjectStoryEditModel>();
            if (storyResponse.AdditionalErrors.Any())
            {
                MessengerService.AddError(storyResponse.AdditionalErrors.FirstOrDefault() ?? "");
            }
        }

        
        OrderStories();
        
        // Counts are requested for the sprint only, not the other filters. A failed count response
        // keeps the previous `storyCountModels`.
        var statusCountRespose = await StoryboardService.GetStoryStatusCount(_filterModel.SprintId);

        if(statusCountRespose.HttpResponseMessage.IsSuccessStatusCode) {
           storyCountModels = statusCountRespose.Data;
        }
        

        // Explicit re-render, because this also runs from filter setters and from offcanvas
        // callbacks after their own render has finished.
        StateHasChanged();
    }

    /// <summary>
    /// Sorts by project name, then starred stories first, then ascending `GeneralPriority`, then
    /// newest created. For example, in project A a starred story with priority 3 comes before an
    /// unstarred one with priority 1. After sorting, only the first story of each status and
    /// project group gets `ShowHeader`.
    /// </summary>
    private void OrderStories()
    {
        _stories = _stories?.OrderBy(m => m.ProjectName).ThenByDescending(x => x.IsStarred).ThenBy(g => g.GeneralPriority).ThenByDescending(m => m.DateCreatedUtc).ToList();

        _stories?.ForEach(m => m.ShowHeader = false);
        
        // `GroupBy` keeps source order within each group, so `First` is the top-sorted story. In a
        // column holding A1, A2 and B1, only A1 and B1 show a project header.
        _stories?.GroupBy(m => new { m.StatusId, m.ProjectId }).Where(m => m.Any()).ToList().ForEach(m =>
        {
            m.First().ShowHeader = true;
        });
    }

    /// <summary>
    /// Handles a card dropped into the column whose status is `targetStatusId`. It changes
    /// `StatusId` locally before calling the server, so the card is placed in the new column on the
    /// next render. The request carries only the story id and new status; the completion fields are
    /// set on the local model only.
    /// </summary>
    private async Task HandleStoryDrop(ProjectStoryEditModel model, string targetStatusId, List<ProjectStoryEditModel> statusStories)
    {
        if (model.StatusId != targetStatusId)
        {
            model.StatusId = targetStatusId;
            // Update Completed Date and Sprint
            if (targetStatusId == "71bebeca-09d4-4743-aa7c-ed87447049d0")
            {
                var currentSprint = await SprintService.GetCurrentSprint();
                model.CompletedSprintId = currentSprint?.Id;
                model.DateCompletedUtc = DateTime.UtcNow;
            }
            var storyStatusModel = new ProjectStoryStatusEditModel()
            {
                StoryId = model.EpicStoryId,
                StatusId = targetStatusId
            };
            
            // On OK the response body is read into the local `model` variable. Any other status
            // code shows an error message.
            var storyStatusResult = await ProjectService.UpdateProjectStoryStatus(storyStatusModel);
            if (storyStatusResult.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Story updated successfully");
                model = await storyStatusResult.Content.ReadFromJsonAsync<ProjectStoryEditModel>();
            }
            else
            {
                MessengerService.AddError("Story update failed");

            }
        }
        // Runs even when the status did not change. Card order therefore always returns to the
        // computed sort, not the drop position.
        OrderStories();
    }


    /// <summary>
    /// Opens the editor for an existing story on the given tab, leaving status, project, sprint and
    /// assignee unset. A null model passes a null id.
    /// </summary>
    private async Task EditStory(string tabName, ProjectStoryEditModel storyModel)
    {
        await _storyEditOffcanvas.AddEditAsync(tabName, storyModel?.EpicStoryId, statusId: null, projectId: null, sprintId: null, assignedToUserId: null);
    }

    /// <summary>
    /// Opens a new-story editor prefilled with the column's status, the selected sprint, the first
    /// selected user and the first selected project. `FirstOrDefault` yields null when a filter is
    /// empty.
    /// </summary>
    private async Task AddStory(string storyStatusId)
    {
        await _storyEditOffcanvas.AddEditAsync(null, null, storyStatusId, sprintId: SprintId, assignedToUserId: AssignedToIds.FirstOrDefault(), projectId: ProjectIds.FirstOrDefault());
    }

    /// <summary>
    /// Getters substitute an empty list for null, so bound multi-selects and `FirstOrDefault` never
    /// see null. Setters write into `_filterModel` and start `OnFilter`, so every selection change
    /// saves the filter and reloads stories.
    /// </summary>
    List<string> AssignedToIds
    {
        get => _filterModel.AssignedToIds ?? new List<string>();
        set
        {
            _filterModel.AssignedToIds = value;
            OnFilter();
        }
    }

    List<string> ProjectIds
    {
        get => _filterModel.ProjectIds ?? new List<string>();
        set
        {
            _filterModel.ProjectIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Null when no sprint is selected; the sprint select then shows "-all sprints-".
    /// </summary>
    string  SprintId
    {
        get => _filterModel.SprintId;
        set
        {
            _filterModel.SprintId = value;
            OnFilter();
        }
    }
    List<string> StatusIds
    {
        get => _filterModel.StatusIds ?? new List<string>();
        set
        {
            _filterModel.StatusIds = value;
            OnFilter();
        }
    }
    



    /// <summary>
    /// Saves the current filter first, then reloads stories with it.
    /// </summary>
    private async Task OnFilter()
    {
        await StoryboardService.SaveStoryboardFilter(_filterModel);
        await LoadStories();
    }

    /// <summary>
    /// Unlike `OnFilter`, it does not save the new defaults itself; saving is left to the null save
    /// in `SetDefaultFilters`.
    /// </summary>
    private async Task ClearFilter()
    {
        await SetDefaultFilters();
        await LoadStories();
    }
    
    /// <summary>
    /// Disposing the hub connection stops it, so its handlers no longer touch this component.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }
    }

    /// <summary>
    /// Opens the project details offcanvas for the project whose header icon was clicked.
    /// </summary>
    private async Task ProjectDetails(string projectId)
    {
        await _detailsEditOffcanvas.AddEditAsync(projectId);
    }

    /// <summary>
    /// Same as `AddStory`, except the project comes from the clicked project header instead of the
    /// project filter.
    /// </summary>
    private async Task NewStorForProject(string projectId, string storyStatusId)
    {
        await _storyEditOffcanvas.AddEditAsync(null, null, storyStatusId, sprintId: SprintId, assignedToUserId: AssignedToIds.FirstOrDefault(), projectId: projectId);

    }

    /// <summary>
    /// Wraps the page in a Telerik layout and an `AuthorizeView` using the "Company User" policy.
    /// Unauthorized users are redirected to "/". The sequence numbers are fixed per call site, as
    /// Blazor's diffing expects, and loop bodies reuse the same number on each iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.AddMarkupContent(2, PageStyles);
            layoutBuilder.OpenComponent<AuthorizeView>(3);
            layoutBuilder.AddComponentParameter(4, "Policy", "Company User");
            layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => contentBuilder => RenderAuthorizedContent(contentBuilder, authContext)));
            layoutBuilder.AddAttribute(181, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(182);
                redirectBuilder.AddComponentParameter(183, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the title, breadcrumb, filters and board only when stories, projects, sprints and
    /// statuses are all non-null; otherwise it shows a loader. The two offcanvases are rendered in
    /// both branches, so their references exist during loading. Saving or deleting a story reloads
    /// the whole list rather than patching it locally.
    /// </summary>
    private void RenderAuthorizedContent(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        if (_stories != null && _projectDropdownViewModels != null && _sprintDropdownItems != null && _statusDropdownItems != null)
        {
            builder.OpenComponent<EnvironmentPageTitle>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(8, "Project Planner - ");
                titleBuilder.AddContent(9, "Spark");
            }));
            builder.CloseComponent();

            RenderBreadcrumb(builder);
            RenderFilters(builder);
            RenderBoard(builder, authContext);
        }
        else
        {
            builder.OpenComponent<TelerikLoaderContainer>(171);
            builder.AddComponentParameter(172, "Visible", true);
            builder.AddComponentParameter(173, "Text", "Loading Stories...");
            builder.CloseComponent();
        }

        builder.OpenComponent<StoryboardStoryEditOffcanvas>(174);
        builder.AddComponentParameter(175, "StorySaved", EventCallback.Factory.Create<ProjectStoryEditModel>(this, LoadStories));
        builder.AddComponentParameter(176, "StoryDeleted", EventCallback.Factory.Create<string>(this, LoadStories));
        builder.AddComponentReferenceCapture(177, component => _storyEditOffcanvas = (StoryboardStoryEditOffcanvas)component);
        builder.CloseComponent();

        builder.OpenComponent<DetailsEditOffcanvas>(179);
        builder.AddComponentReferenceCapture(180, component => _detailsEditOffcanvas = (DetailsEditOffcanvas)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Breadcrumb of Home followed by the active Storyboard item.
    /// </summary>
    private void RenderBreadcrumb(RenderTreeBuilder builder)
    {
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(15);
        builder.AddComponentParameter(16, "Divider", ">");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(itemsBuilder =>
        {
            itemsBuilder.OpenComponent<HxBreadcrumbItem>(18);
            itemsBuilder.AddComponentParameter(19, "Href", "/");
            itemsBuilder.AddComponentParameter(20, "Text", "Home");
            itemsBuilder.CloseComponent();
            itemsBuilder.OpenComponent<HxBreadcrumbItem>(22);
            itemsBuilder.AddComponentParameter(23, "Href", "/Storyboard");
            itemsBuilder.AddComponentParameter(24, "Text", "Storyboard");
            itemsBuilder.AddComponentParameter(25, "Active", true);
            itemsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one filter row. Each control binds Value, ValueChanged and ValueExpression to a
    /// filter property, so a change flows through that property's setter into `OnFilter`. Projects
    /// are grouped by client name in their multi-select. The Clear button runs `ClearFilter`.
    /// </summary>
    private void RenderFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "row gy-2");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "col-md-6 col-lg-3");
        builder.AddMarkupContent(30, "<label style=\"margin-bottom: 8px;\">Assigned Users</label>");
        builder.OpenComponent<TelerikMultiSelect<DropdownItem, string>>(31);
        builder.AddComponentParameter(32, "Data", _userDropdownItems);
        builder.AddComponentParameter(33, "ValueField", "Value");
        builder.AddComponentParameter(34, "TextField", "Name");
        builder.AddComponentParameter(35, "Placeholder", "All Users...");
        builder.AddComponentParameter(36, "Value", AssignedToIds);
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, (List<string> value) => AssignedToIds = value));
        builder.AddComponentParameter(38, "ValueExpression", (System.Linq.Expressions.Expression<Func<List<string>>>)(() => AssignedToIds));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "col-md-6 col-lg-2");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(42);
        builder.AddComponentParameter(43, "Data", _sprintDropdownItems);
        builder.AddComponentParameter(44, "AutoSort", false);
        builder.AddComponentParameter(45, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(46, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(47, "EmptyText", "-all sprints-");
        builder.AddComponentParameter(48, "NullDataText", "Loading sprints...");
        builder.AddComponentParameter(49, "Label", "Sprint");
        builder.AddComponentParameter(50, "Value", SprintId);
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SprintId = value));
        builder.AddComponentParameter(52, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => SprintId));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "col-md-4 col-lg-3");
        builder.AddMarkupContent(56, "<label style=\"margin-bottom: 8px;\">Projects</label>");
        builder.OpenComponent<TelerikMultiSelect<ProjectEnhancedDropdownViewModel, string>>(57);
        builder.AddComponentParameter(58, "Data", _projectDropdownViewModels);
        builder.AddComponentParameter(59, "GroupField", "ClientName");
        builder.AddComponentParameter(60, "ValueField", "Id");
        builder.AddComponentParameter(61, "TextField", "Name");
        builder.AddComponentParameter(62, "Placeholder", "All Projects...");
        builder.AddComponentParameter(63, "Id", "selectId");
        builder.AddComponentParameter(64, "Value", ProjectIds);
        builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, (List<string> value) => ProjectIds = value));
        builder.AddComponentParameter(66, "ValueExpression", (System.Linq.Expressions.Expression<Func<List<string>>>)(() => ProjectIds));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "col-md-6 col-lg-3");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(70);
        builder.AddComponentParameter(71, "Data", _statusDropdownItems);
        builder.AddComponentParameter(72, "AutoSort", false);
        builder.AddComponentParameter(73, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(74, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(75, "EmptyText", "-all task status-");
        builder.AddComponentParameter(76, "NullDataText", "Loading statuses...");
        builder.AddComponentParameter(77, "Label", "Status");
        builder.AddComponentParameter(78, "Value", StatusIds);
        builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, (List<string> value) => StatusIds = value));
        builder.AddComponentParameter(80, "ValueExpression", (System.Linq.Expressions.Expression<Func<List<string>>>)(() => StatusIds));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "col-md-2 col-lg-1");
        builder.OpenComponent<HxButton>(84);
        builder.AddComponentParameter(85, "Text", "Clear");
        builder.AddComponentParameter(86, "Style", "margin-top: 30px;");
        builder.AddComponentParameter(87, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(88, "Outline", (bool?)true);
        builder.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Keeps the order of `_statusDropdownItems`, not the order of selection, keeping only selected
    /// statuses. It throws when `StatusIds` is null, which `RenderBoard` checks first.
    /// </summary>
    private IEnumerable<DropdownItem> VisibleStatuses()
    {
        return _statusDropdownItems.Where(x => _filterModel.StatusIds.Contains(x.Value));
    }

    /// <summary>
    /// Lays out one 400px column per visible status, with every item in row 0. The container
    /// scrolls horizontally when the columns overflow it.
    /// </summary>
    private void RenderBoard(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "row");
        builder.AddAttribute(93, "style", "overflow-x: auto; margin-top: 20px; height: calc(100vh - 165px)");
        if (_statusDropdownItems != null && _filterModel.StatusIds != null)
        {
            builder.OpenComponent<TelerikGridLayout>(94);
            builder.AddComponentParameter(95, "RowSpacing", "6px");
            builder.AddComponentParameter(96, "ColumnSpacing", "10px");
            builder.AddComponentParameter(97, "Class", "grid-layout");
            builder.AddAttribute(98, "GridLayoutRows", (RenderFragment)(rowsBuilder =>
            {
                rowsBuilder.OpenComponent<GridLayoutRow>(99);
                rowsBuilder.CloseComponent();
            }));
            builder.AddAttribute(100, "GridLayoutColumns", (RenderFragment)(columnsBuilder =>
            {
                foreach (var status in VisibleStatuses())
                {
                    columnsBuilder.OpenComponent<GridLayoutColumn>(101);
                    columnsBuilder.AddComponentParameter(102, "Width", "400px");
                    columnsBuilder.CloseComponent();
                }
            }));
            builder.AddAttribute(103, "GridLayoutItems", (RenderFragment)(itemsBuilder =>
            {
                foreach (var status in VisibleStatuses())
                {
                    // A fresh per-render list of this status's stories. It is shared by the
                    // column's Dropzone, its drop handler and its footer.
                    var stories = _stories?.Where(x => x.StatusId == status.Value).ToList();
                    itemsBuilder.OpenComponent<GridLayoutItem>(104);
                    itemsBuilder.AddComponentParameter(105, "Row", (int?)0);
                    itemsBuilder.AddAttribute(106, "ChildContent", (RenderFragment)(cardBuilder => RenderStatusCard(cardBuilder, authContext, status, stories)));
                    itemsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Builds each column card from three templates: status header, droppable story list and totals
    /// footer.
    /// </summary>
    private void RenderStatusCard(RenderTreeBuilder builder, AuthenticationState authContext, DropdownItem status, List<ProjectStoryEditModel> stories)
    {
        builder.OpenComponent<HxCard>(107);
        builder.AddComponentParameter(108, "BodyCssClass", "sc-card-body");
        builder.AddAttribute(109, "HeaderTemplate", (RenderFragment)(headerBuilder => RenderStatusHeader(headerBuilder, authContext, status)));
        builder.AddAttribute(123, "BodyTemplate", (RenderFragment)(bodyBuilder => RenderStatusBody(bodyBuilder, authContext, status, stories)));
        builder.AddAttribute(157, "FooterTemplate", (RenderFragment)(footerBuilder => RenderStatusFooter(footerBuilder, status, stories)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the status name truncated with an ellipsis. The add-story icon appears only for users
    /// whose Permission claims include `CreateStoryPermission`.
    /// </summary>
    private void RenderStatusHeader(RenderTreeBuilder builder, AuthenticationState authContext, DropdownItem status)
    {
        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", "d-flex w-100 justify-content-between align-items-center align-content-center");
        builder.OpenElement(112, "h5");
        builder.AddAttribute(113, "style", "overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
        builder.AddContent(114, status.Name);
        builder.CloseElement();
        builder.AddMarkupContent(115, "<div class=\"flex-fill\"></div>");
        if (authContext.User.Claims.HasClaimAnyValue("Permission", new[] { CreateStoryPermission }))
        {
            builder.OpenComponent<HxTooltip>(116);
            builder.AddComponentParameter(117, "Text", "Add Story");
            builder.AddAttribute(118, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<HxIcon>(119);
                iconBuilder.AddComponentParameter(120, "Icon", BootstrapIcon.PlusCircle);
                iconBuilder.AddComponentParameter(121, "style", "cursor: pointer; margin-left: 8px;");
                iconBuilder.AddComponentParameter(122, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddStory(status.Value)));
                iconBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The column's Dropzone. Dropping a card calls `HandleStoryDrop` with this column's status and
    /// list, and each item is rendered through `RenderStory`.
    /// </summary>
    private void RenderStatusBody(RenderTreeBuilder builder, AuthenticationState authContext, DropdownItem status, List<ProjectStoryEditModel> stories)
    {
        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "style", "height: calc(100vh - 280px);overflow-y: auto; padding: 0px 8px 8px 8px;");
        // The hint is shown only for a column named exactly "Completed" that has no stories.
        if (status.Name == "Completed" && stories.Count(m => m.StatusId == status.Value) == 0)
        {
            builder.AddMarkupContent(126, "<div class=\"text-muted text-center mt-4\"><h5>Only Stories Completed in the selected Sprint will show here</h5></div>");
        }
        builder.OpenComponent<Dropzone<ProjectStoryEditModel>>(127);
        builder.AddComponentParameter(128, "Items", (IList<ProjectStoryEditModel>)stories);
        builder.AddComponentParameter(129, "OnItemDrop", EventCallback.Factory.Create<ProjectStoryEditModel>(this, (ProjectStoryEditModel item) => HandleStoryDrop(item, status.Value, stories)));
        builder.AddComponentParameter(130, "Class", "h-100");
        builder.AddAttribute(131, "ChildContent", (RenderFragment<ProjectStoryEditModel>)(context => storyBuilder => RenderStory(storyBuilder, authContext, status, context)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// When `ShowHeader` is set, the card is preceded by a project label with a details icon and,
    /// given the create permission, an add-story-to-project icon. The story itself is rendered by
    /// `StoryboardStoryComponent`, which receives the shared filter model.
    /// </summary>
    private void RenderStory(RenderTreeBuilder builder, AuthenticationState authContext, DropdownItem status, ProjectStoryEditModel context)
    {
        if (context.ShowHeader)
        {
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "text-muted text-center pt-1");
            builder.AddContent(134, context.ProjectName);
            builder.OpenElement(136, "span");
            builder.OpenComponent<HxTooltip>(137);
            builder.AddComponentParameter(138, "Text", "Details");
            builder.AddAttribute(139, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenComponent<HxIcon>(140);
                iconBuilder.AddComponentParameter(141, "Icon", BootstrapIcon.InfoCircle);
                iconBuilder.AddComponentParameter(142, "CssClass", "text-body-tertiary ms-1");
                iconBuilder.AddComponentParameter(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ProjectDetails(context.ProjectId)));
                iconBuilder.AddComponentParameter(144, "style", "cursor: pointer;");
                iconBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            if (authContext.User.Claims.HasClaimAnyValue("Permission", new[] { CreateStoryPermission }))
            {
                builder.OpenComponent<HxTooltip>(145);
                builder.AddComponentParameter(146, "Text", "Add story to project");
                builder.AddAttribute(147, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<HxIcon>(148);
                    iconBuilder.AddComponentParameter(149, "Icon", BootstrapIcon.PlusCircle);
                    iconBuilder.AddComponentParameter(150, "CssClass", "text-body-tertiary ms-1");
                    iconBuilder.AddComponentParameter(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NewStorForProject(context.ProjectId, status.Value)));
                    iconBuilder.AddComponentParameter(152, "style", "cursor: pointer;");
                    iconBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenComponent<StoryboardStoryComponent>(153);
        builder.AddComponentParameter(154, "StoryModel", context);
        builder.AddComponentParameter(155, "FilterModel", _filterModel);
        builder.AddComponentParameter(156, "OnEditClick", EventCallback.Factory.Create<string>(this, (string tabName) => EditStory(tabName, context)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The left side shows the summed estimated hours of the stories shown in the column. The right
    /// side shows the shown count over the server total for the status. For example, 4 shown with a
    /// server total of 10 reads "4 / 10 stories". With no matching count entry, `FirstOrDefault`
    /// yields 0.
    /// </summary>
    private void RenderStatusFooter(RenderTreeBuilder builder, DropdownItem status, List<ProjectStoryEditModel> stories)
    {
        builder.OpenElement(158, "div");
        builder.AddAttribute(159, "class", "w-100");
        var totalStories = storyCountModels.Where(m => m.StoryStatusId == status.Value).Select(m => m.TotalStories).FirstOrDefault();
        var estimatedHours = stories.Sum(m => m.EstimatedHours);
        builder.OpenElement(160, "div");
        builder.AddAttribute(161, "style", "float: left;");
        builder.OpenElement(162, "span");
        builder.AddAttribute(163, "class", "small text-muted");
        builder.AddContent(164, $"{estimatedHours} hours");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(166, "div");
        builder.AddAttribute(167, "style", "float: right;");
        builder.OpenElement(168, "span");
        builder.AddAttribute(169, "class", "small text-muted");
        builder.AddContent(170, $"{stories.Count()} / {totalStories} stories");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Applied to the page, so it runs interactively in WebAssembly with prerendering off. It is
    /// never rendered on the server first.
    /// </summary>
    private sealed class InteractiveWebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
