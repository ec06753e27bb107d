/*
 * Renders a routed Blazor page that shows one project's epics as side-by-side columns of story
 * cards, with filters, quick-add, drag-and-drop reordering and bulk assignment of an epic's
 * stories. Start-up awaits the authentication state, opens a SignalR hub connection whose handlers
 * patch the shared _projectEpics list as stories change elsewhere, joins the tenant's group, loads
 * the saved filter and open sprints, then loads the project followed by epics, users and tags in
 * parallel. Every filter change is saved to the server and followed by LoadEpics, which merges
 * fresh server data into the existing epic objects before UpdateEpicsListRules strips closed epics
 * and completed stories locally. The render tree is built by hand and shows a loader until the
 * project, epics and tags are all present.
 */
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
using QuareVex.Client.Components.Projects;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tags;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// ProjectId comes from the URL segment; the render mode is the private nested attribute class at
/// the end of this class, which asks for interactive WebAssembly rendering with prerendering
/// switched off.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/projects/projectplanner/{ProjectId}")]
[WebAssemblyRenderMode]
public class ProjectPlanner : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Compared by exact string equality with each epic's StatusId; when ShowClosed is off, epics
    /// with this status are removed from the local list.
    /// </summary>
    private const string ClosedEpicStatusId = "58cb4936-b56c-4f57-9931-883c46573d59";
    /// <summary>
    /// Story status that drives the completed-story filter, the green epic header and the completed
    /// counts and hours in each epic footer.
    /// </summary>
    private const string CompletedStoryStatusId = "71bebeca-09d4-4743-aa7c-ed87447049d0";
    /// <summary>
    /// Status given to every story created through the quick-add box.
    /// </summary>
    private const string ActiveStoryStatusId = "be850e74-3993-4922-b0cc-818481aa80f8";

    /// <summary>
    /// Written as raw markup at the top of the layout; .sc-card-body is the BodyCssClass given to
    /// every epic card, so the cards' body padding is removed.
    /// </summary>
    private const string PageStyles =
        "<style>\n" +
        "        .sc-card-body {\n" +
        "            padding: 0px !important;\n" +
        "        }\n\n" +
        "        ::placeholder {\n" +
        "            color: #ced4da !important;\n" +
        "            opacity: 1; /* Firefox */\n" +
        "        }\n\n" +
        "        ::-ms-input-placeholder { /* Edge 12 -18 */\n" +
        "            color: #ced4da !important;\n" +
        "        }\n" +
        "    </style>\n";

    /// <summary>
    /// Services are supplied by dependency injection before OnInitializedAsync runs.
    /// </summary>
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private TagService TagService { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Route value; it is compared with story.ProjectId in the StoryCreated handler, and when it is
    /// null LoadPlanner skips loading the project, so the page stays on its loader.
    /// </summary>
    [Parameter]
    public string ProjectId { get; set; }

    /// <summary>
    /// Rebuilt by UpdateEpicsListRules on each epic load; feeds the epic multi-select in the filter
    /// row.
    /// </summary>
    private List<DropdownItem> _epicDropdownItems;
    /// <summary>
    /// Both offcanvas references are captured during rendering and stay null until the planner has
    /// rendered once with loaded data, so AddEpic, EditEpic, AddStory and EditStory depend on that
    /// first full render.
    /// </summary>
    private ProjectEpicEditOffcanvas _epicEditOffcanvas;
    private ProjectStoryEditOffcanvas _storyEditOffcanvas;
    /// <summary>
    /// Set to null whenever stories are reloaded, created, updated or removed.
    /// </summary>
    private List<ProjectStoryEditModel> _searchedStoryCache;
    /// <summary>
    /// Initialised so the bound filter properties have a target before OnInitializedAsync replaces
    /// it with the saved filter.
    /// </summary>
    private ProjectPlannerFilterModel _projectPlannerFilterModel = new ProjectPlannerFilterModel();
    /// <summary>
    /// Loaded once by LoadUsers and handed both to the bulk user picker and to every story card.
    /// </summary>
    private IEnumerable<DropdownItem> _users;
    /// <summary>
    /// Loaded once during initialisation and handed both to the bulk sprint picker and to every
    /// story card.
    /// </summary>
    private IEnumerable<DropdownItem> _sprints;
    /// <summary>
    /// The user and sprint pickers share one epic id in _multiAssignEpicId; each flag only decides
    /// whether its own picker is shown under that epic's header.
    /// </summary>
    private bool _showMultiUserAssign;
    /// <summary>
    /// Last user id assigned in bulk; it becomes the value shown in the user picker.
    /// </summary>
    private string _multiAssignUserId;
    private string _multiAssignEpicId;
    private string _multiAssignSprintId;
    private bool _showMultiSprintAssign;
    private ProjectStoryDeleteModal _storyDeleteModal;
    /// <summary>
    /// Overwritten for each epic while its body is rendered, so after a render it holds the last
    /// rendered epic's tag-filtered stories.
    /// </summary>
    private List<ProjectStoryEditModel> _filteredStories;
    /// <summary>
    /// Set just before HandleStoryDrop runs, from the ordered list that was handed to the drop zone
    /// of the epic receiving the drop.
    /// </summary>
    private List<ProjectStoryEditModel> _droppedStoryOrder;
    private List<TagViewModel> _tags;
    /// <summary>
    /// Null until the first LoadEpics completes; RenderPlanner shows the loader while it is null.
    /// </summary>
    private List<ProjectEpicViewModel> _projectEpics { get; set; }
    private ProjectDetailsModel _projectModel { get; set; }
    /// <summary>
    /// Cascaded by the authorization infrastructure; awaited once at start-up for the tenant claim.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }
    private AuthenticationState _auth;
    private HubConnection _hubConnection;
    /// <summary>
    /// True only once the hub connection exists and reports the Connected state, so it is false
    /// while reconnecting.
    /// </summary>
    public bool IsConnected => _hubConnection is not null && _hubConnection.State == HubConnectionState.Connected;

    protected override async Task OnInitializedAsync()
    {
        // Awaited first because the TenantId claim is needed for the group join after the
        // connection starts.
        _auth = await AuthState;

        // The hub URL is resolved against the app's base address, and every HTTP request the
        // connection makes passes through IncludeRequestCredentialsMessageHandler wrapped around
        // the default handler.
        _hubConnection = new HubConnectionBuilder()
                .WithUrl(NavigationManager.ToAbsoluteUri("/projectplannerhub"), options =>
                {
                    options.HttpMessageHandlerFactory = innerHandler =>
                    {
                        return new IncludeRequestCredentialsMessageHandler
                        {
                            InnerHandler = innerHandler
                        };
                    };
                })
                .WithAutomaticReconnect()
                .Build();

        // Patches the matching story object in place rather than replacing it, so the cards and
        // drop zones already holding that object show the new values on the next render; stories
        // not currently loaded are ignored.
        _hubConnection.On<ProjectStoryEditModel>("StoryUpdate", async (story) =>
        {
            if (_projectEpics != null)
            {
                // Searches every loaded epic's stories by EpicStoryId and takes the first match; a
                // story stripped by the completed-story filter is not found here.
                var editingStory = _projectEpics.SelectMany(m => m.Stories.Where(a => a.EpicStoryId == story.EpicStoryId)).FirstOrDefault(); ;
                if (editingStory != null)
                {
                    editingStory.StatusId = story.StatusId;
                    editingStory.StatusId = story.StatusId;
                    editingStory.Name = story.Name;

                    editingStory.IsStarred = story.IsStarred;
                    editingStory.PriorityId = story.PriorityId;
                    editingStory.AssignedToId = story.AssignedToId;
                    editingStory.DueDate = story.DueDate;
                    editingStory.SprintId = story.SprintId;
                    editingStory.EstimatedHours = story.EstimatedHours;
                    editingStory.HasDescription = story.HasDescription;
                    editingStory.HasFiles = story.HasFiles;
                    editingStory.HasComments = story.HasComments;
                    editingStory.HasToDos = story.HasToDos;
                    editingStory.ClientName = story.ClientName;
                    editingStory.ProjectName = story.ProjectName;
                    editingStory.AssignedToName = story.AssignedToName;
                    editingStory.SprintName = story.SprintName;

                    // A change of epic moves the same object between the two epic lists, but only
                    // when both epics are loaded; EpicId is updated either way.
                    if (editingStory.EpicId != story.EpicId)
                    {
                        var currentEpic = _projectEpics.FirstOrDefault(m => m.Stories.Contains(editingStory));
                        if (currentEpic != null)
                        {
                            var newEpic = _projectEpics.FirstOrDefault(m => m.EpicId == story.EpicId);
                            if (newEpic != null)
                            {
                                currentEpic.Stories.Remove(editingStory);
                                newEpic.Stories.Add(editingStory);
                            }
                        }
                        editingStory.EpicId = story.EpicId;
                    }

                    // Re-applies the local rules, so a story whose new status is completed is
                    // dropped from its epic while ShowCompletedStories is off, and the dropdown
                    // counts are recomputed.
                    UpdateEpicsListRules();
                    _searchedStoryCache = null;
                }
            }

            // The hub callback is not a Blazor UI event, so a render has to be requested
            // explicitly; this runs even when no story matched.
            StateHasChanged();
        });

        // A new story is not in any local list, so the epics are reloaded from the server, but
        // only for stories in the project this page shows.
        _hubConnection.On<ProjectStoryEditModel>("StoryCreated", async (story) =>
        {
            if (story.ProjectId == ProjectId)
            {
                await LoadEpics();
            }

            StateHasChanged();
        });

        // Removes the first story with the given id from the epic holding it and leaves the other
        // epics alone; ids of stories not loaded change nothing.
        _hubConnection.On<string>("StoryDeleted", async (storyId) =>
        {
            var epic = _projectEpics.FirstOrDefault(m => m.Stories.Any(a => a.EpicStoryId == storyId));

            if (epic != null)
            {
                var story = epic.Stories.FirstOrDefault(m => m.EpicStoryId == storyId);
                if (story != null)
                {
                    epic.Stories.Remove(story);
                    _searchedStoryCache = null;
                }
            }

            StateHasChanged();
        });

        // All handlers are registered before starting, so messages that arrive right after the
        // connection opens are already handled.
        await _hubConnection.StartAsync();

        if (_hubConnection is not null)
        {
            // Asks the hub to put this connection into the group named by the user's TenantId
            // claim value.
            await _hubConnection.SendAsync("AddToGroup", _auth.User.Claims.GetValue("TenantId"));
        }

        await base.OnInitializedAsync();

        // get/create default user filters
        _projectPlannerFilterModel = await ProjectService.GetProjectPlannerFilter(ProjectId);
        if (_projectPlannerFilterModel is null)
        {
            _projectPlannerFilterModel = new ProjectPlannerFilterModel();
        }
        // Set after loading so that later saves go to this page's project whatever the server
        // returned.
        _projectPlannerFilterModel.ProjectId = ProjectId;

        // Sprints are fetched once here and not refreshed by LoadPlanner or any filter change.
        _sprints = await SprintService.GetOpenSprintSelectors(null, 3);

        await LoadPlanner();
    }

    /// <summary>
    /// A null epic id tells the offcanvas to create a new epic; its EpicAdded callback then runs
    /// HandleEpicAdded.
    /// </summary>
    private async Task AddEpic()
    {
        await _epicEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, null);
    }

    private async Task EditEpic(string epicId)
    {
        await _epicEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, epicId);
    }

    /// <summary>
    /// Navigates inside the client router without forcing a page reload and without replacing the
    /// current history entry.
    /// </summary>
    private async Task NavigateToPowerTable()
    {
        NavigationManager.NavigateTo("/projects/powertable/" + ProjectId, false, false);
    }

    /// <summary>
    /// The project has to load first because LoadEpics reads _projectModel.ProjectId; if the
    /// project load returns null, nothing else loads and the page keeps showing the loader.
    /// </summary>
    private async Task LoadPlanner()
    {
        if (ProjectId != null)
        {
            await LoadProject();
        }

        if (_projectModel != null)
        {
            // Epics, users and tags are independent of each other, so the three requests run at
            // the same time.
            await Task.WhenAll(LoadEpics(), LoadUsers(), LoadTags());
        }
    }

    private async Task LoadUsers()
    {
        _users = await UserService.GetObnoliaSelector();
    }

    private async Task LoadProject()
    {
        _projectModel = await ProjectService.GetProjectDetailsModel(ProjectId);
    }

    private async Task LoadTags()
    {
        _tags = await TagService.GetAllTags();
    }

    /// <summary>
    /// UpdateEpicsListRules fills an empty selection with every epic id present at that moment, so
    /// the selection is rarely empty later and a new epic must be added to it or GetDisplayedEpics
    /// would hide it.
    /// </summary>
    private async Task HandleEpicAdded(ProjectEpic model)
    {
        _projectPlannerFilterModel.EpicIdsToDisplay?.Add(model.Id);
        await LoadEpics();
    }

    private async Task HandleStoryAdded(ProjectStory model)
    {
        await LoadEpics();
    }

    /// <summary>
    /// Merges rather than replaces the epic list, so each epic object survives a reload together
    /// with the text typed into its quick-add box.
    /// </summary>
    private async Task LoadEpics()
    {
        _searchedStoryCache = null;
        var epics = await ProjectService.GetProjectEpics(_projectModel.ProjectId);

        if (_projectEpics == null)
        {
            _projectEpics = epics;
        }
        else
        {
            // Drops local epics the server no longer returns; for example local A and B with
            // server B and C leaves B updated in place and C appended at the end.
            _projectEpics.RemoveAll(x => epics.All(e => e.EpicId != x.EpicId));
            foreach (var epic in epics)
            {
                var existingEpic = _projectEpics.FirstOrDefault(x => x.EpicId == epic.EpicId);
                if (existingEpic != null)
                {
                    existingEpic.Description = epic.Description;
                    existingEpic.Name = epic.Name;
                    existingEpic.StatusId = epic.StatusId;
                    existingEpic.Tags = epic.Tags;
                    existingEpic.DisplayOrder = epic.DisplayOrder;
                    existingEpic.IsActive = epic.IsActive;
                    existingEpic.ProjectId = epic.ProjectId;
                    // Every field except QuickAddStoryName is copied from the server; Stories is
                    // replaced outright, so completed stories return here until
                    // UpdateEpicsListRules strips them again.
                    existingEpic.Stories = epic.Stories;

                    if (!string.IsNullOrWhiteSpace(existingEpic.QuickAddStoryName))
                    {
                        SearchEpicStories(existingEpic.EpicId, existingEpic.ProjectId, existingEpic.QuickAddStoryName);
                    }
                }
                else
                {
                    // Epics absent locally are appended, which also brings back closed epics
                    // removed earlier once ShowClosed is on; display order comes from
                    // DisplayOrder, not list position.
                    _projectEpics.Add(epic);
                }
            }
        }

        // The local rules have to run after every merge because the server lists include closed
        // epics and completed stories.
        UpdateEpicsListRules();

        StateHasChanged();
    }

    /// <summary>
    /// Mutates the cached lists in place: closed epics are dropped from _projectEpics and completed
    /// stories are stripped from each epic's Stories. Turning a switch back on restores them only
    /// because LoadEpics re-reads from the server, adds epics it no longer holds, drops those the
    /// server no longer returns and replaces each Stories list.
    /// </summary>
    private void UpdateEpicsListRules()
    {
        // Ids are collected before closed epics are removed, so an empty selection is filled with
        // closed epics' ids as well.
        var allEpicIds = _projectEpics.Select(x => x.EpicId).ToList();

        // filter out stories if needed
        if (!_projectPlannerFilterModel.ShowClosed)
        {
            // Builds a new list and assigns it to _projectEpics, so code must not keep the old
            // list reference across this call.
            _projectEpics = _projectEpics.Where(x => x.StatusId != ClosedEpicStatusId).ToList();
        }

        if (!_projectPlannerFilterModel.ShowCompletedStories)
        {
            foreach (var epic in _projectEpics)
            {
                // Epics whose Stories is null keep a null list.
                epic.Stories = epic.Stories?.Where(x => x.StatusId != CompletedStoryStatusId).ToList();
            }
        }


        _epicDropdownItems = new List<DropdownItem>();
        // Items follow DisplayOrder and the count excludes completed stories; an epic named Design
        // with 5 stories, 2 of them completed, appears as "Design (3)".
        foreach (var epic in _projectEpics.OrderBy(x => x.DisplayOrder))
        {
            var stories = epic.Stories?.Where(x => x.StatusId != CompletedStoryStatusId).ToList();
            _epicDropdownItems.Add(new DropdownItem { Value = epic.EpicId, Name = $"{epic.Name} ({stories.Count})" });
        }

        //  display all is blank
        if (!_projectPlannerFilterModel.EpicIdsToDisplay.Any())
        {
            // An empty selection means show everything, so it is replaced by the full id list
            // collected above.
            _projectPlannerFilterModel.EpicIdsToDisplay = allEpicIds;
        }
    }

    /// <summary>
    /// Toggles rather than opens: with the picker open under epic A, clicking the icon on epic B
    /// moves the target to B but closes the picker, and a second click opens it under B.
    /// </summary>
    private void OnMultiAssignClick(string epicId)
    {
        _multiAssignEpicId = epicId;
        _showMultiUserAssign = !_showMultiUserAssign;
    }

    private void OnMultiAssignSprintClick(string epicId)
    {
        _multiAssignEpicId = epicId;
        _showMultiSprintAssign = !_showMultiSprintAssign;
    }

    /// <summary>
    /// Sends one request per story in turn and updates each story locally only on an OK response;
    /// the picker closes only when every request succeeded, otherwise an error is shown and it
    /// stays open.
    /// </summary>
    private async Task OnAssignedUserChanged(string selectedId)
    {
        // Only stories held in the epic's list are assigned, so completed stories stripped while
        // ShowCompletedStories is off are skipped, while stories hidden by the story tag filter
        // are included.
        var epicStories = _projectEpics?.FirstOrDefault(x => x.EpicId == _multiAssignEpicId)?.Stories;
        if (epicStories != null)
        {
            var success = true;
            foreach (var story in epicStories)
            {
                var result = await ProjectService.AssignStoryToUser(story.EpicStoryId, selectedId);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    success = false;
                }
                else
                {
                    story.AssignedToId = selectedId;
                    // Set only after a successful request, so the picker shows the chosen user
                    // once at least one story was assigned.
                    _multiAssignUserId = selectedId;
                }
            }

            if (success)
            {
                MessengerService.AddInformation("Stories assigned successfully");
                _showMultiUserAssign = false;
            }
            else
            {
                MessengerService.AddError("Error assigning stories");
            }
        }
    }

    /// <summary>
    /// Same flow as OnAssignedUserChanged, sending sprint assignments and closing the sprint picker
    /// only when every request returned OK.
    /// </summary>
    private async Task OnAssignedSprintChanged(string selectedId)
    {
        var epicStories = _projectEpics?.FirstOrDefault(x => x.EpicId == _multiAssignEpicId)?.Stories;
        if (epicStories != null)
        {
            var success = true;
            foreach (var story in epicStories)
            {
                var result = await ProjectService.AssignStoryToSprint(story.EpicStoryId, selectedId);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    success = false;
                }
                else
                {
                    story.SprintId = selectedId;
                    _multiAssignSprintId = selectedId;
                }
            }

            if (success)
            {
                MessengerService.AddInformation("Stories assigned successfully");
                _showMultiSprintAssign = false;
            }
            else
            {
                MessengerService.AddError("Error assigning stories");
            }
        }
    }

    /// <summary>
    /// A null story id and null tab name open the offcanvas for a new story in the given epic.
    /// </summary>
    private async Task AddStory(string epicId)
    {
        await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, epicId, null, null);
    }

    /// <summary>
    /// The tab name comes from the story card's edit click and is passed through so the offcanvas
    /// can open on that tab.
    /// </summary>
    private async Task EditStory(string tabName, ProjectStoryEditModel storyModel)
    {
        await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, storyModel?.EpicId, storyModel?.EpicStoryId, tabName);
    }

    /// <summary>
    /// Called from an epic's drop zone with the dropped story and the epic that owns that zone,
    /// both for moves between epics and for reordering within one.
    /// </summary>
    private async Task HandleStoryDrop(ProjectStoryEditModel model, ProjectEpicViewModel targetEpic)
    {
        // change epic
        if (model.EpicId != targetEpic.EpicId)
        {
            // The server is asked to change the story's epic before anything changes locally.
            var editModel = new ProjectStoryEpicEditModel
            {
                StoryId = model.EpicStoryId,
                EpicId = targetEpic.EpicId
            };

            var result = await ProjectService.UpdateProjectStoryEpic(editModel);
            if (result.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Story updated successfully");

                // Moves the same story object from the old epic's list into the target epic's
                // list, then updates its EpicId so the next drop compares against the new epic.
                _projectEpics?.FirstOrDefault(m => m.EpicId == model.EpicId)?.Stories?.Remove(model);
                _projectEpics?.FirstOrDefault(m => m.EpicId == targetEpic.EpicId)?.Stories?.Add(model);
                model.EpicId = targetEpic.EpicId;
            }
            else
            {
                // On failure the story stays in its old epic's list, and renumbering below still
                // runs over the target epic's own stories.
                MessengerService.AddError("Story update failed");
            }
        }

        // update general priorities for occuring epic
        int priority = 0;
        // Renumbers every story in the target epic from zero in the order left by the drop, with
        // stories hidden by the tag filter after them, sending one request per story, and this
        // runs even when the drop stayed within the same epic.
        // Three stories end with priorities 0, 1 and 2.
        var droppedOrder = _droppedStoryOrder?.Where(x => targetEpic.Stories.Contains(x)).ToList() ?? new List<ProjectStoryEditModel>();
        // Except keeps the remaining stories in their current list order, and ToList fixes the
        // sequence before the awaits inside the loop, during which hub handlers can change
        // targetEpic.Stories.
        foreach (var story in droppedOrder.Concat(targetEpic.Stories.Except(droppedOrder)).ToList())
        {
            story.GeneralPriority = priority;
            await ProjectService.UpdateStoryGeneralPriority(story.EpicStoryId, story.GeneralPriority.Value);
            priority++;
        }
    }

    /// <summary>
    /// Only the physical Enter and numpad Enter keys create a story; every other key press just
    /// returns.
    /// </summary>
    private async Task QuickAddEnter(KeyboardEventArgs e, string epicId, string projectId, string storyText)
    {
        // CREATE new story and add to epic
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            ProjectStoryEditModel model = new ProjectStoryEditModel
            {
                ProjectId = projectId,
                EpicId = epicId,
                Name = storyText,
                StatusId = ActiveStoryStatusId
            };

            // The new story is created on the server first; local lists are only refreshed by the
            // reload below.
            var result = await ProjectService.CreateProjectEpicStory(model);
            if (result.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Story added successfully");
                _searchedStoryCache = null;

                // reset text
                _projectEpics.FirstOrDefault(x => x.EpicId == epicId).QuickAddStoryName = null;

                // reload
                await LoadEpics();
            }
            else
            {
                MessengerService.AddError("Story add failed");
            }
        }
    }

    private void SearchEpicStories(string epicId, string projectId, string storyText)
    {
    }

    /// <summary>
    /// Replaces the whole filter with defaults for this project, reloads the project, epics, users
    /// and tags, and only then saves the defaults.
    /// </summary>
    private async Task ClearFilter()
    {
        _projectPlannerFilterModel = new ProjectPlannerFilterModel
        {
            ProjectId = ProjectId
        };

        await LoadPlanner();
        await ProjectService.SaveProjectPlannerFilter(_projectPlannerFilterModel);
    }

    /// <summary>
    /// Bound to the epic multi-select; a null stored list reads as a new empty list, which is not
    /// stored back.
    /// </summary>
    private List<string> EpicIdsToDisplay
    {
        get => _projectPlannerFilterModel.EpicIdsToDisplay ?? new List<string>();
        // Each filter setter stores the value and then starts OnFilter, which saves the filter and
        // reloads the epics.
        set
        {
            _projectPlannerFilterModel.EpicIdsToDisplay = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Bound to the Show Closed switch in the epic filter.
    /// </summary>
    private bool ShowClosed
    {
        get => _projectPlannerFilterModel.ShowClosed;
        set
        {
            _projectPlannerFilterModel.ShowClosed = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Bound to the Show Completed Stories switch; it also decides which text the epic footers
    /// show.
    /// </summary>
    private bool ShowCompletedStories
    {
        get => _projectPlannerFilterModel.ShowCompletedStories;
        set
        {
            _projectPlannerFilterModel.ShowCompletedStories = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Bound to the epic tag multi-select; the selected ids are read by MatchesEpicTagFilter.
    /// </summary>
    private List<string> SelectedEpicTagIds
    {
        get => _projectPlannerFilterModel.SelectedEpicTagIds;
        set
        {
            _projectPlannerFilterModel.SelectedEpicTagIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Bound to the story tag multi-select; a null stored list reads as an empty one, which means
    /// no story tag filtering.
    /// </summary>
    private List<string> SelectedStoryTagIds
    {
        get => _projectPlannerFilterModel.SelectedStoryTagIds ?? new List<string>();
        set
        {
            _projectPlannerFilterModel.SelectedStoryTagIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Saving comes first so the stored filter matches the screen; the reload is needed because
    /// UpdateEpicsListRules removes data locally, and switching ShowClosed or ShowCompletedStories
    /// back on needs it from the server.
    /// </summary>
    private async Task OnFilter()
    {
        await ProjectService.SaveProjectPlannerFilter(_projectPlannerFilterModel);
        await LoadEpics();
    }

    /// <summary>
    /// Disposing the hub connection stops its handlers from touching this page after it is left.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }

    /// <summary>
    /// Called once for the grid columns and once for the grid items within the same render, so both
    /// see the same epics in the same DisplayOrder order.
    /// </summary>
    private List<ProjectEpicViewModel> GetDisplayedEpics()
    {
        return _projectEpics
            .OrderBy(e => e.DisplayOrder)
            .Where(x => _projectPlannerFilterModel.EpicIdsToDisplay.Contains(x.EpicId))
            .ToList();
    }

    /// <summary>
    /// Any overlap is enough: with tags t1 and t2 selected, an epic tagged t2 and t5 is shown,
    /// while an epic without tags is hidden; an empty selection shows every epic.
    /// </summary>
    private bool MatchesEpicTagFilter(ProjectEpicViewModel epic)
    {
        if (_projectPlannerFilterModel.SelectedEpicTagIds.Count != 0)
        {
            return epic.Tags?.Any(x => _projectPlannerFilterModel.SelectedEpicTagIds.Contains(x.TagId)) ?? false;
        }

        return true;
    }

    /// <summary>
    /// Same rule for stories: an empty selection keeps every story, otherwise a story needs at
    /// least one selected tag, and a story without tags is dropped.
    /// </summary>
    private bool MatchesStoryTagFilter(ProjectStoryEditModel story)
    {
        if (_projectPlannerFilterModel.SelectedStoryTagIds.Count != 0)
        {
            return story.Tags?.Any(x => _projectPlannerFilterModel.SelectedStoryTagIds.Contains(x.TagId)) ?? false;
        }

        return true;
    }

    /// <summary>
    /// The render tree is written by hand; the sequence numbers are fixed constants per call site
    /// so Blazor can diff renders, and the helper methods are given fixed ranges that do not
    /// overlap.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.AddMarkupContent(2, PageStyles);
            layoutBuilder.OpenComponent<AuthorizeView>(3);
            // Only users meeting the Company User policy see the planner; everyone else is sent to
            // the root URL by RedirectTo.
            layoutBuilder.AddComponentParameter(4, "Policy", "Company User");
            // The authentication state is passed down so epic headers can check the user's
            // permission claims.
            layoutBuilder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder => RenderPlanner(authorizedBuilder, authContext)));
            layoutBuilder.AddAttribute(292, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.OpenComponent<RedirectTo>(293);
                notAuthorizedBuilder.AddComponentParameter(294, "Url", "/");
                notAuthorizedBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderPlanner(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        // Users and sprints are not required here; the planner renders as soon as the project,
        // epics and tags are loaded.
        if (_projectModel != null && _projectEpics != null && _tags != null)
        {
            builder.OpenComponent<EnvironmentPageTitle>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(8, "Project Planner - ");
                titleBuilder.AddContent(9, "Spark");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\n");

            // header row
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-11");
            builder.OpenComponent<HxBreadcrumb>(15);
            builder.AddComponentParameter(16, "Divider", ">");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(crumbBuilder =>
            {
                crumbBuilder.OpenComponent<HxBreadcrumbItem>(18);
                crumbBuilder.AddComponentParameter(19, "Href", "/");
                crumbBuilder.AddComponentParameter(20, "Text", "Home");
                crumbBuilder.CloseComponent();
                crumbBuilder.AddMarkupContent(21, "\n");
                crumbBuilder.OpenComponent<HxBreadcrumbItem>(22);
                crumbBuilder.AddComponentParameter(23, "Href", "/projects");
                crumbBuilder.AddComponentParameter(24, "Text", "Projects");
                crumbBuilder.CloseComponent();
                crumbBuilder.AddMarkupContent(25, "\n");
                crumbBuilder.OpenComponent<HxBreadcrumbItem>(26);
                crumbBuilder.AddComponentParameter(27, "Href", "/projects");
                // The project crumb shows this project's name but links to the projects list.
                crumbBuilder.AddComponentParameter(28, "Text", _projectModel.ProjectName);
                crumbBuilder.CloseComponent();
                crumbBuilder.AddMarkupContent(29, "\n");
                crumbBuilder.OpenComponent<HxBreadcrumbItem>(30);
                crumbBuilder.AddComponentParameter(31, "Text", "Project Planner");
                crumbBuilder.AddComponentParameter(32, "Active", true);
                crumbBuilder.CloseComponent();
                crumbBuilder.AddMarkupContent(33, "\n");
                crumbBuilder.OpenComponent<HxBreadcrumbItem>(34);
                crumbBuilder.AddComponentParameter(35, "Href", "/projects/powertable/" + _projectModel.ProjectId);
                crumbBuilder.AddComponentParameter(36, "Text", "Power Table");
                crumbBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-md-1");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "margin-top: 8px;");
            // The columns button is disabled because it stands for the current view; the table
            // button goes to the power table for the same project.
            builder.OpenComponent<HxButtonGroup>(42);
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(groupBuilder =>
            {
                groupBuilder.OpenComponent<HxButton>(44);
                groupBuilder.AddComponentParameter(45, "Size", ButtonSize.Small);
                groupBuilder.AddComponentParameter(46, "Icon", BootstrapIcon.Columns);
                groupBuilder.AddComponentParameter(47, "Color", ThemeColor.Primary);
                groupBuilder.AddComponentParameter(48, "Enabled", false);
                groupBuilder.CloseComponent();
                groupBuilder.AddMarkupContent(49, "\n");
                groupBuilder.OpenComponent<HxButton>(50);
                groupBuilder.AddComponentParameter(51, "Size", ButtonSize.Small);
                groupBuilder.AddComponentParameter(52, "Icon", BootstrapIcon.Table);
                groupBuilder.AddComponentParameter(53, "Color", ThemeColor.Primary);
                groupBuilder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToPowerTable));
                groupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n");

            // filter row
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "row");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "col-md-3");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "d-flex w-100 justify-content-between");
            builder.AddAttribute(62, "style", "padding-top: 4px;");
            builder.AddMarkupContent(63, "<label class=\"small text-muted\">Epics</label>\n");
            builder.OpenComponent<HxSwitch>(64);
            builder.AddComponentParameter(65, "Text", "Show Closed");
            builder.AddComponentParameter(66, "CssClass", "small text-muted");
            // Value, ValueChanged and ValueExpression together form a two-way binding, so toggling
            // the switch runs the ShowClosed setter, which saves and reloads.
            builder.AddComponentParameter(67, "Value", ShowClosed);
            builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowClosed = value));
            builder.AddComponentParameter(69, "ValueExpression", (Expression<Func<bool>>)(() => ShowClosed));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\n");
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(71);
            // AutoSort is off so the items keep the DisplayOrder order built in
            // UpdateEpicsListRules.
            builder.AddComponentParameter(72, "Data", (IEnumerable<DropdownItem>)_epicDropdownItems);
            builder.AddComponentParameter(73, "AutoSort", false);
            builder.AddComponentParameter(74, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(75, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(76, "EmptyText", "-view epics-");
            builder.AddComponentParameter(77, "NullDataText", "Loading epics...");
            builder.AddComponentParameter(78, "Value", EpicIdsToDisplay);
            builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => EpicIdsToDisplay = value));
            builder.AddComponentParameter(80, "ValueExpression", (Expression<Func<List<string>>>)(() => EpicIdsToDisplay));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(81, "\n");

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "col-md-2");
            builder.OpenComponent<HxMultiSelect<string, TagViewModel>>(84);
            // The epic tag and story tag selectors share the same tag list but write to separate
            // filter lists.
            builder.AddComponentParameter(85, "Data", (IEnumerable<TagViewModel>)_tags);
            builder.AddComponentParameter(86, "AutoSort", false);
            builder.AddComponentParameter(87, "TextSelector", (Func<TagViewModel, string>)(p => p.Name));
            builder.AddComponentParameter(88, "ValueSelector", (Func<TagViewModel, string>)(p => p.TagId));
            builder.AddComponentParameter(89, "EmptyText", "-all tags-");
            builder.AddComponentParameter(90, "NullDataText", "Loading tags...");
            builder.AddComponentParameter(91, "Label", "Epic Tags");
            builder.AddComponentParameter(92, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(93, "Value", SelectedEpicTagIds);
            builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => SelectedEpicTagIds = value));
            builder.AddComponentParameter(95, "ValueExpression", (Expression<Func<List<string>>>)(() => SelectedEpicTagIds));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(96, "\n");

            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "col-md-2");
            builder.OpenComponent<HxMultiSelect<string, TagViewModel>>(99);
            builder.AddComponentParameter(100, "Data", (IEnumerable<TagViewModel>)_tags);
            builder.AddComponentParameter(101, "AutoSort", false);
            builder.AddComponentParameter(102, "TextSelector", (Func<TagViewModel, string>)(p => p.Name));
            builder.AddComponentParameter(103, "ValueSelector", (Func<TagViewModel, string>)(p => p.TagId));
            builder.AddComponentParameter(104, "EmptyText", "-all tags-");
            builder.AddComponentParameter(105, "NullDataText", "Loading tags...");
            builder.AddComponentParameter(106, "Label", "Story Tags");
            builder.AddComponentParameter(107, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(108, "Value", SelectedStoryTagIds);
            builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => SelectedStoryTagIds = value));
            builder.AddComponentParameter(110, "ValueExpression", (Expression<Func<List<string>>>)(() => SelectedStoryTagIds));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(111, "\n");

            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "col-md-2");
            builder.OpenComponent<HxSwitch>(114);
            builder.AddComponentParameter(115, "Label", "Show Completed Stories");
            builder.AddComponentParameter(116, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(117, "Value", ShowCompletedStories);
            builder.AddComponentParameter(118, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowCompletedStories = value));
            builder.AddComponentParameter(119, "ValueExpression", (Expression<Func<bool>>)(() => ShowCompletedStories));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(120, "\n");

            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "col-md-3");
            builder.AddAttribute(123, "style", "padding-top: 4px;");
            builder.OpenComponent<HxButton>(124);
            builder.AddComponentParameter(125, "Text", "Reset Filter");
            builder.AddComponentParameter(126, "Color", ThemeColor.Secondary);
            builder.AddComponentParameter(127, "Outline", true);
            builder.AddComponentParameter(128, "Size", ButtonSize.Small);
            // Resets every filter through ClearFilter, which reloads the whole planner.
            builder.AddComponentParameter(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
            builder.AddComponentParameter(130, "style", "margin-top: 30px;");
            builder.CloseComponent();
            builder.AddMarkupContent(131, "\n");
            builder.OpenComponent<HxButton>(132);
            builder.AddComponentParameter(133, "Size", ButtonSize.Small);
            builder.AddComponentParameter(134, "Text", "New Epic");
            builder.AddComponentParameter(135, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(136, "Icon", BootstrapIcon.PlusCircle);
            builder.AddComponentParameter(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEpic));
            builder.AddComponentParameter(138, "CssClass", "ms-2");
            builder.AddComponentParameter(139, "style", "margin-top: 30px;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(140, "\n");

            // epic board
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "row");
            // The board scrolls sideways when the fixed-width epic columns exceed the page width.
            builder.AddAttribute(143, "style", "overflow-x: auto; margin-top: 20px; height: calc(100vh - 170px)");
            builder.OpenComponent<Telerik.Blazor.Components.TelerikGridLayout>(144);
            builder.AddComponentParameter(145, "RowSpacing", "6px");
            builder.AddComponentParameter(146, "ColumnSpacing", "10px");
            builder.AddComponentParameter(147, "Class", "grid-layout");
            builder.AddAttribute(148, "GridLayoutRows", (RenderFragment)(rowsBuilder =>
            {
                rowsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutRow>(149);
                rowsBuilder.CloseComponent();
            }));
            builder.AddAttribute(150, "GridLayoutColumns", (RenderFragment)(columnsBuilder =>
            {
                // Declares one 400px column for each epic that will also get an item below, so the
                // number of columns matches the number of cards.
                foreach (var epic in GetDisplayedEpics())
                {
                    if (!MatchesEpicTagFilter(epic))
                    {
                        continue;
                    }

                    columnsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutColumn>(151);
                    columnsBuilder.AddComponentParameter(152, "Width", "400px");
                    columnsBuilder.CloseComponent();
                }
            }));
            builder.AddAttribute(153, "GridLayoutItems", (RenderFragment)(itemsBuilder =>
            {
                // Uses the same selection and tag test as the columns; every card is placed in row
                // 0, so the epics form one horizontal strip.
                foreach (var epic in GetDisplayedEpics())
                {
                    if (!MatchesEpicTagFilter(epic))
                    {
                        continue;
                    }

                    itemsBuilder.OpenComponent<Telerik.Blazor.Components.GridLayoutItem>(154);
                    itemsBuilder.AddComponentParameter(155, "Row", 0);
                    // Each foreach iteration has its own epic variable, so every card's lambda
                    // renders its own epic even though it runs after the loop.
                    itemsBuilder.AddAttribute(156, "ChildContent", (RenderFragment)(cardBuilder => RenderEpicCard(cardBuilder, epic, authContext)));
                    itemsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(275, "\n");

            // EpicAdded goes through HandleEpicAdded so the new epic joins the display selection;
            // EpicDeleted, like the story offcanvas callbacks, ignores its argument and just
            // reloads the epics.
            builder.OpenComponent<ProjectEpicEditOffcanvas>(276);
            builder.AddComponentParameter(277, "EpicAdded", EventCallback.Factory.Create<ProjectEpic>(this, HandleEpicAdded));
            builder.AddComponentParameter(278, "EpicDeleted", EventCallback.Factory.Create<string>(this, LoadEpics));
            // Fills _epicEditOffcanvas when the component is created; the header and filter
            // buttons depend on it.
            builder.AddComponentReferenceCapture(279, value => _epicEditOffcanvas = (ProjectEpicEditOffcanvas)value);
            builder.CloseComponent();
            builder.AddMarkupContent(280, "\n");
            builder.OpenComponent<ProjectStoryEditOffcanvas>(281);
            builder.AddComponentParameter(282, "StorySaved", EventCallback.Factory.Create<string>(this, LoadEpics));
            builder.AddComponentParameter(283, "StoryDeleted", EventCallback.Factory.Create(this, LoadEpics));
            builder.AddComponentReferenceCapture(284, value => _storyEditOffcanvas = (ProjectStoryEditOffcanvas)value);
            builder.CloseComponent();
            builder.AddMarkupContent(285, "\n");
            builder.OpenComponent<ProjectStoryDeleteModal>(286);
            // A delete confirmed in the modal reloads the whole planner, project included.
            builder.AddComponentParameter(287, "StoryDeleted", EventCallback.Factory.Create(this, LoadPlanner));
            builder.AddComponentReferenceCapture(288, value => _storyDeleteModal = (ProjectStoryDeleteModal)value);
            builder.CloseComponent();
        }
        else
        {
            // Shown while any of the project, epics or tags is still null, which also covers a
            // project that never loads.
            builder.OpenComponent<Telerik.Blazor.Components.TelerikLoaderContainer>(289);
            builder.AddComponentParameter(290, "Visible", true);
            builder.AddComponentParameter(291, "Text", "Loading Project...");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps one epic in a card whose header, body and footer are built by the three helpers below.
    /// </summary>
    private void RenderEpicCard(RenderTreeBuilder builder, ProjectEpicViewModel epic, AuthenticationState authContext)
    {
        builder.OpenComponent<HxCard>(157);
        builder.AddComponentParameter(158, "BodyCssClass", "sc-card-body");
        // True only for an epic with at least one story, all completed; with ShowCompletedStories
        // off those stories have been stripped, so the header turns green only while completed
        // stories are shown.
        var allCompleted = epic.Stories.Any() && epic.Stories.All(m => m.StatusId == CompletedStoryStatusId);
        builder.AddComponentParameter(159, "HeaderCssClass", allCompleted ? "bg-success text-light" : "");
        // The three templates start at 160, 230 and 258, leaving room for the sequence numbers
        // used inside each helper.
        builder.AddAttribute(160, "HeaderTemplate", (RenderFragment)(headerBuilder => RenderEpicHeader(headerBuilder, epic, authContext)));
        builder.AddAttribute(230, "BodyTemplate", (RenderFragment)(bodyBuilder => RenderEpicBody(bodyBuilder, epic)));
        builder.AddAttribute(258, "FooterTemplate", (RenderFragment)(footerBuilder => RenderEpicFooter(footerBuilder, epic)));
        builder.CloseComponent();
    }

    private void RenderEpicHeader(RenderTreeBuilder builder, ProjectEpicViewModel epic, AuthenticationState authContext)
    {
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(163, "h5");
        builder.AddAttribute(164, "style", "overflow: hidden; text-overflow: ellipsis; white-space: nowrap;");
        builder.AddContent(165, epic.Name);
        builder.CloseElement();
        builder.AddMarkupContent(166, "\n");
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "style", "min-width: 100px; text-align: right;");

        // The bulk-assign icons need at least one story in the epic and the MultiAssign permission
        // claim; Edit Epic is always offered, while Add Story needs the Create permission claim.
        if (epic.Stories?.Count > 0 && authContext.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.ProjectStories.MultiAssign" }))
        {
            // Each RenderEpicAction call takes seven sequence numbers, so the four actions use 169
            // to 175, 177 to 183, 184 to 190 and 191 to 197.
            RenderEpicAction(builder, 169, "Assign all stories in this epic to the same user", BootstrapIcon.People,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMultiAssignClick(epic.EpicId)));
            builder.AddMarkupContent(176, "\n");
            RenderEpicAction(builder, 177, "Assign all stories in this epic to the same sprint", BootstrapIcon.PersonWalking,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMultiAssignSprintClick(epic.EpicId)));
        }

        RenderEpicAction(builder, 184, "Edit Epic", BootstrapIcon.PencilFill,
            EventCallback.Factory.Create<MouseEventArgs>(this, () => EditEpic(epic?.EpicId)));

        if (authContext.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.ProjectStories.Create" }))
        {
            RenderEpicAction(builder, 191, "Add Story to Epic", BootstrapIcon.PlusCircle,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => AddStory(epic?.EpicId)));
        }

        builder.CloseElement();
        builder.CloseElement();

        // The picker appears only under the header of the epic whose id matches
        // _multiAssignEpicId.
        if (_showMultiUserAssign && epic.EpicId == _multiAssignEpicId)
        {
            // Each picker takes sixteen sequence numbers, so the user picker uses 198 to 213 and
            // the sprint picker 214 to 229, ending just below the body template's 230.
            RenderMultiAssignSelect(builder, 198, _users, _multiAssignUserId, () => _multiAssignUserId, "Select a user...", OnAssignedUserChanged);
        }

        if (_showMultiSprintAssign && epic.EpicId == _multiAssignEpicId)
        {
            RenderMultiAssignSelect(builder, 214, _sprints, _multiAssignSprintId, () => _multiAssignSprintId, "Select a sprint...", OnAssignedSprintChanged);
        }
    }

    /// <summary>
    /// Builds a tooltip around a clickable icon, using sequence numbers sequence through
    /// sequence+6.
    /// </summary>
    private void RenderEpicAction(RenderTreeBuilder builder, int sequence, string tooltip, IconBase icon, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenComponent<HxTooltip>(sequence);
        builder.AddComponentParameter(sequence + 1, "Text", tooltip);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(iconBuilder =>
        {
            iconBuilder.OpenComponent<HxIcon>(sequence + 3);
            iconBuilder.AddComponentParameter(sequence + 4, "Icon", icon);
            iconBuilder.AddComponentParameter(sequence + 5, "style", "cursor: pointer; margin-left: 8px;");
            iconBuilder.AddComponentParameter(sequence + 6, "onclick", onClick);
            iconBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a nullable select whose ValueChanged calls onChanged directly, so choosing an entry
    /// starts the bulk assignment at once without a confirm step.
    /// </summary>
    private void RenderMultiAssignSelect(RenderTreeBuilder builder, int sequence, IEnumerable<DropdownItem> data, string value, Expression<Func<string>> valueExpression, string nullText, Func<string, Task> onChanged)
    {
        builder.OpenElement(sequence, "Animate");
        builder.AddAttribute(sequence + 1, "Animation", "Animations.FlipDown");
        builder.AddAttribute(sequence + 2, "Duration", "TimeSpan.FromSeconds(0.5)");
        builder.OpenElement(sequence + 3, "div");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(sequence + 4);
        builder.AddComponentParameter(sequence + 5, "Data", data);
        builder.AddComponentParameter(sequence + 6, "AutoSort", false);
        builder.AddComponentParameter(sequence + 7, "Value", value);
        builder.AddComponentParameter(sequence + 8, "ValueExpression", valueExpression);
        builder.AddComponentParameter(sequence + 9, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(sequence + 10, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(sequence + 11, "Nullable", true);
        builder.AddComponentParameter(sequence + 12, "NullText", nullText);
        builder.AddComponentParameter(sequence + 13, "NullDataText", "Loading...");
        builder.AddComponentParameter(sequence + 14, "ValueChanged", EventCallback.Factory.Create<string>(this, onChanged));
        builder.AddComponentParameter(sequence + 15, "InputSize", InputSize.Small);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the quick-add box above the epic's story drop zone.
    /// </summary>
    private void RenderEpicBody(RenderTreeBuilder builder, ProjectEpicViewModel epic)
    {
        builder.OpenElement(231, "div");
        builder.AddAttribute(232, "class", "bg-body-secondary");
        builder.AddAttribute(233, "style", "padding: 6px;");
        builder.OpenComponent<HxInputText>(234);
        // With OnChange binding, QuickAddStoryName is updated when the input raises its change
        // event rather than on every keystroke.
        builder.AddComponentParameter(235, "BindEvent", BindEvent.OnChange);
        // enterkeyhint asks mobile on-screen keyboards to label the Enter key as done.
        builder.AddMultipleAttributes(236, new Dictionary<string, object> { { "enterkeyhint", "done" } });
        builder.AddComponentParameter(237, "Placeholder", "Add Story...");
        // The arguments are read when the key event fires, so QuickAddEnter gets the epic's
        // QuickAddStoryName at that moment.
        builder.AddComponentParameter(238, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => QuickAddEnter(e, epic.EpicId, epic.ProjectId, epic.QuickAddStoryName)));
        builder.AddComponentParameter(239, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, () => SearchEpicStories(epic.EpicId, epic.ProjectId, epic.QuickAddStoryName)));
        builder.AddComponentParameter(240, "Value", epic.QuickAddStoryName);
        builder.AddComponentParameter(241, "ValueChanged", EventCallback.Factory.Create<string>(this, value => epic.QuickAddStoryName = value));
        builder.AddComponentParameter(242, "ValueExpression", (Expression<Func<string>>)(() => epic.QuickAddStoryName));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(243, "\n");

        builder.OpenElement(244, "div");
        builder.AddAttribute(245, "style", "height: calc(100vh - 333px);overflow-y: auto; padding: 8px;");
        // Stories failing the story tag filter are left out of the drop zone but stay in the
        // epic's list, so they still count in the footer and are still reassigned in bulk.
        _filteredStories = epic.Stories?.Where(MatchesStoryTagFilter).ToList();
        builder.OpenComponent<Plk.Blazor.DragDrop.Dropzone<ProjectStoryEditModel>>(246);
        // Starred stories come first, then lower GeneralPriority, with stories lacking a priority
        // ahead of numbered ones, then newest created first; so a starred story with priority 5
        // sorts above an unstarred one with priority 0.
        var orderedStories = _filteredStories?
            .OrderByDescending(x => x.IsStarred)
            .ThenBy(g => g.GeneralPriority)
            .ThenByDescending(g => g.DateCreatedUtc)
            .ToList();
        builder.AddComponentParameter(247, "Items", (IList<ProjectStoryEditModel>)orderedStories);
        builder.AddComponentParameter(248, "OnItemDrop", EventCallback.Factory.Create<ProjectStoryEditModel>(this, story =>
        {
            // Each render builds a fresh ordered list per epic, and this lambda captures the list
            // of its own epic, which HandleStoryDrop uses for the renumbering order.
            _droppedStoryOrder = orderedStories;
            return HandleStoryDrop(story, epic);
        }));
        builder.AddComponentParameter(249, "Class", "h-100");
        builder.AddAttribute(250, "ChildContent", (RenderFragment<ProjectStoryEditModel>)(story => storyBuilder =>
        {
            storyBuilder.OpenComponent<ProjectStoryComponent>(251);
            storyBuilder.AddComponentParameter(252, "StoryModel", story);
            storyBuilder.AddComponentParameter(253, "Users", _users);
            storyBuilder.AddComponentParameter(254, "Sprints", _sprints);
            storyBuilder.AddComponentParameter(255, "StoryId", story.EpicStoryId);
            // Deleting goes through the confirmation modal, whose StoryDeleted callback reloads
            // the planner.
            storyBuilder.AddComponentParameter(256, "OnDeleteClick", EventCallback.Factory.Create<string>(this, storyId => _storyDeleteModal.Show(storyId)));
            // The tab name chosen on the card is forwarded so the offcanvas opens on that tab.
            storyBuilder.AddComponentParameter(257, "OnEditClick", EventCallback.Factory.Create<string>(this, tabName => EditStory(tabName, story)));
            storyBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Footer figures are computed from the stories held in the epic's list, ignoring the story tag
    /// filter.
    /// </summary>
    private void RenderEpicFooter(RenderTreeBuilder builder, ProjectEpicViewModel epic)
    {
        builder.OpenElement(259, "div");
        builder.AddAttribute(260, "class", "w-100");
        builder.OpenElement(261, "div");
        builder.AddAttribute(262, "style", "float: left;");

        var totalHours = epic.Stories.Sum(m => m.EstimatedHours);
        var completedHours = epic.Stories.Where(m => m.StatusId == CompletedStoryStatusId).Sum(m => m.EstimatedHours);

        // With completed stories shown, an epic with a completed 4 hour story and an active 6 hour
        // story reads "4 / 10 hours completed"; with them hidden the completed story has been
        // stripped, so the same epic reads "6 incomplete hours".
        if (ShowCompletedStories)
        {
            builder.OpenElement(263, "span");
            builder.AddAttribute(264, "class", "small text-muted");
            builder.AddContent(265, $"{completedHours} / {totalHours} hours completed");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(266, "span");
            builder.AddAttribute(267, "class", "small text-muted");
            builder.AddContent(268, $"{totalHours} incomplete hours");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(269, "\n");
        builder.OpenElement(270, "div");
        builder.AddAttribute(271, "style", "float: right;");
        builder.OpenElement(272, "span");
        builder.AddAttribute(273, "class", "small text-muted");
        // For the same epic this shows "1/2" while completed stories are shown and "0/1" while
        // they are hidden.
        var completedCount = epic.Stories.Count(m => m.StatusId == CompletedStoryStatusId);
        builder.AddContent(274, $"{completedCount}/{epic.Stories.Count}");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Private attribute applied to this page; passing false to InteractiveWebAssemblyRenderMode
    /// turns prerendering off, so OnInitializedAsync runs only in the browser.
    /// </summary>
    private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
