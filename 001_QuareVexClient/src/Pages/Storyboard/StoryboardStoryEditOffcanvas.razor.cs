/*
 * Drives an offcanvas panel that creates or edits a project story. AddEditAsync resets the panel's
 * state, shows the panel, and runs the priority lookup alongside LoadDataAsync. LoadDataAsync
 * fetches or builds the ProjectStoryEditModel, fills the dropdown lists, and attaches a fresh
 * EditContext whose field changes mark the form dirty. Client, project, status and epic selections
 * cascade through the change handlers, so dependent lists and fields stay consistent. Saving goes
 * through Save, which runs only when the shouldsubmit flag is set, either by SaveAndClose or by
 * the Enter-key pair PreventSubmit and ShouldISubmit. Comments, to-dos, uploads, deletion and link
 * sharing all act on the currently loaded model, so they assume LoadDataAsync has run.
 */
using System.ComponentModel;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Helpers;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Tickets;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Storyboard;

public partial class StoryboardStoryEditOffcanvas
{
    /// <summary>
    /// Status id that SelectedStatusChanged compares against; choosing this status fills in the
    /// completion sprint and date.
    /// </summary>
    private const string CompletedStatusId = "71bebeca-09d4-4743-aa7c-ed87447049d0";

    /// <summary>
    /// Server validation messages collected by Save. Opening, saving and deleting clear it first,
    /// so messages never carry over between actions.
    /// </summary>
    private readonly List<string> _additionalErrors = [];

    /// <summary>
    /// Gate for Save, whose body runs only while this is true. SaveAndClose sets it directly;
    /// otherwise ShouldISubmit derives it from entersubmit.
    /// </summary>
    public bool shouldsubmit { get; set; }

    /// <summary>
    /// Set by PreventSubmit on an Enter press and reset by ShouldISubmit, so one Enter press blocks
    /// only the next submit check.
    /// </summary>
    public bool entersubmit { get; set; }

    /// <summary>
    /// Outcome of the last Save, read by SaveAndClose to decide whether to hide the panel. It stays
    /// false when the gate was closed or the response was not OK.
    /// </summary>
    private bool _saveSucceeded;
    
    private AuthenticationState _state;
    
    [Inject] 
    private Havit.Blazor.Components.Web.IHxMessengerService MessengerService { get; set; }
    [Inject] 
    private UserService UserService { get; set; }
    [Inject] 
    private SprintService SprintService { get; set; }
    [Inject] 
    private ProjectService ProjectService { get; set; }
    [Inject] 
    private ClientService ClientService { get; set; }
    [Inject] 
    private StateContainer StateContainer { get; set; }
    [Inject] 
    private IAuthorizationService AuthService { get; set; }
    [Inject] 
    private IJSRuntime JSRuntime { get; set; }
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }

    [Inject] private TicketService TicketService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] public IJSRuntime JS { get; set; }

    /// <summary>
    /// Raised with a model that carries only EpicStoryId, after a successful save and after each
    /// uploaded file is registered.
    /// </summary>
    [Parameter] public EventCallback<ProjectStoryEditModel> StorySaved { get; set; }

    [Parameter] public EventCallback<string> StoryDeleted { get; set; }

    /// <summary>
    /// Tab to display; AddEditAsync sets it to the requested tab, or to details when none is given.
    /// </summary>
    private string _persistentTabId = "details";

    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }

    private EditContext EditContext { get; set; }

    private ProjectStoryEditModel _storyModel;
    private HxOffcanvas _offcanvas;
    private TicketEditOffcanvas _ticketEditOffcanvas;
    
    private string _title;
    
    private string Title { 
        get
        {
            // A new story always shows New Story; otherwise the last non-empty name stored by
            // LoadDataAsync, or Edit Story if none was ever stored.
            return IsNew == true ? "New Story" : _title ?? "Edit Story";
        }
        set
        {
            _title = value;
        }
    }
    
    private bool _canEdit;
    private bool IsNew;
    
    private List<ProjectStoryPriority> _priorities;
    private List<DropdownItem> _sprintDropdownItems;
    private List<DropdownItem> _sprintCompletedDropdownItems;
    
    private TelerikUpload _upload;
    private List<ProjectStoryFileViewModel> _storyFiles;
    
    private List<ProjectStoryCommentViewModel> _comments;
    private ProjectStoryCommentEditModel _commentModel;

    /// <summary>
    /// Comment editor toolbar, replaced on initialization by BuildStoryCommentEditorMenu.
    /// </summary>
    public List<Telerik.Blazor.Components.IEditorTool> _storyCommentCustomTools { get; set; } = new();

    private StoryboardStoryCommentDeleteModal _deleteCommentModal;

    private StoryboardStoryFileDeleteModal _deleteFileModal;
    
    private ShareToSlackModal _slackShareModal;
    
    protected override async Task OnInitializedAsync()
    {
        BuildStoryCommentEditorMenu();
    }
    
    /// <summary>
    /// Moves focus to the story name input once the panel is shown. Any exception from focusing is
    /// caught here, so it never escapes this handler.
    /// </summary>
    private async Task OffCanvasShown()
    {
        if (_storyNameInput != null)
        {
            try
            {
                await _storyNameInput.FocusAsync();
            }
            catch (Exception ex)
            {

            }
        }
    }
    
    private IEnumerable<DropdownItem> _epicDropdownItems;
    

    #region Clients/Projects

    private IEnumerable<DropdownItem> _agilxUsers;
    private async Task LoadClients()
    {
        // Loads the client list shown in the client dropdown; runs in LoadDataAsync's parallel
        // batch.
        _clients = await ClientService.GetSelector();
    }
    
     private async Task LoadAgilxUsers()
    {
        _agilxUsers = await UserService.GetObnoliaSelector();
    }

    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _projects;
    private async Task LoadProjects(string clientId)
    {
        _projects = await ProjectService.GetSelectorByClientId(clientId);
    }

    /// <summary>
    /// Clears the project and the project list and re-renders before the new client's projects
    /// load. This keeps the project dropdown from showing another client's entries while the
    /// request runs.
    /// </summary>
    private async Task SelectedClientChanged(string arg)
    {
        _storyModel.ClientId = arg;
        _projects = [];
        _storyModel.ProjectId = null;

        StateHasChanged();
        
        await LoadProjects(arg);
    }

    /// <summary>
    /// Loading the new project's epics may also change or clear EpicId; see LoadProjectEpics.
    /// </summary>
    private async Task SelectedProjectChanged(string arg)
    {
        _storyModel.ProjectId = arg;
        await LoadProjectEpics(arg);
    }

    #endregion

    #region Statuses

    private IEnumerable<DropdownItem> _storyStatuses;

    /// <summary>
    /// Choosing the completed status fills only the fields that are still empty. Example: SprintId
    /// s1 and CompletedSprintId null gives CompletedSprintId s1. Values that are already set, and
    /// any other status, leave both fields unchanged.
    /// </summary>
    private async Task SelectedStatusChanged(string arg)
    {
        _storyModel.StatusId = arg;

        if (_storyModel.StatusId == CompletedStatusId)
        {
            if (_storyModel.CompletedSprintId == null)
            {
                _storyModel.CompletedSprintId = _storyModel.SprintId;
            }

            if (_storyModel.DateCompletedUtc == null)
            {
                _storyModel.DateCompletedUtc = DateTime.Now;
            }
        }
    }

    #endregion

    #region Save/Form Validation
    
    /// <summary>
    /// Set by any field change in the EditContext and cleared on open and after a successful save.
    /// HandleCloseClick asks for confirmation only while it is set.
    /// </summary>
    private bool _formIsDirty;

    private void EditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
    {
        _formIsDirty = true;
    }

    /// <summary>
    /// Panel that opened this one. It is shown again after closing, deleting or save-and-close, so
    /// the user returns to it.
    /// </summary>
    private HxOffcanvas _sourceOffcanvas;
    
    private HxInputText _storyNameInput;
    #endregion

    #region Funcs
    
     /// <summary>
     /// Builds three toolbar groups at positions 0, 1 and 2: text styles, lists, then link tools.
     /// </summary>
     private void BuildStoryCommentEditorMenu()
    {
        _storyCommentCustomTools = new();
        
        var buttonGroup1 = new Telerik.Blazor.Components.Editor.EditorButtonGroup(
            new Telerik.Blazor.Components.Editor.Bold(),
            new Telerik.Blazor.Components.Editor.Italic(),
            new Telerik.Blazor.Components.Editor.Underline()
        );

        _storyCommentCustomTools.Insert(0, buttonGroup1);
                    
        var buttonGroup2 = new Telerik.Blazor.Components.Editor.EditorButtonGroup(
            new Telerik.Blazor.Components.Editor.OrderedList(),
            new Telerik.Blazor.Components.Editor.UnorderedList()
        );

        _storyCommentCustomTools.Insert(1, buttonGroup2);
                    
        var buttonGroup3 = new Telerik.Blazor.Components.Editor.EditorButtonGroup(
            new Telerik.Blazor.Components.Editor.CreateLink(),
            new Telerik.Blazor.Components.Editor.Unlink()
        );

        _storyCommentCustomTools.Insert(2, buttonGroup3);
    }
    
    /// <summary>
    /// Entry point for opening the panel. It reads the auth state to set _canEdit from the
    /// Permission claim. It then clears the previous story, files, comments and lists, so nothing
    /// from the last story shows, and shows the panel before any data loads. Priorities and
    /// LoadDataAsync run concurrently, and the method completes when both finish. A null storyId
    /// opens a new story prefilled from the other arguments.
    /// </summary>
    public async Task AddEditAsync(
        string tabName,
        string storyId = null,
        string statusId = null,
        string ticketId = null,
        HxOffcanvas sourceOffcanvas = null,
        string sprintId = null,
        string assignedToUserId = null,
        string projectId = null,
        string storyName = null,
        string description = null,
        string projectPostId = null)
    {
        _state = await AuthState;
        _canEdit = _state.User.Claims.HasClaimAnyValue("Permission", "Permissions.ProjectStories.Edit");
        
        _additionalErrors.Clear();

        _sourceOffcanvas = sourceOffcanvas;
        
        _storyModel = null;
        _storyFiles = null;
        _comments = null;
        _persistentTabId = tabName ?? "details";
        
        _formIsDirty = false;

        _projects = new List<DropdownItem>();
        _epicDropdownItems = new List<DropdownItem>();
        
        // At this point _storyModel is still null, so the panel opens before its data arrives.
        await _offcanvas.ShowAsync();
        
       var t1 = Task.Run(async () =>
        {
            _priorities = await ProjectService.GetStoryPriorities();
        });

        var t2 = Task.Run(async () =>
        {
           await LoadDataAsync(storyId, statusId, ticketId, sprintId, assignedToUserId, projectId, storyName, description, projectPostId);
        });
        
        await Task.WhenAll(t1, t2);
    }

   
    
    /// <summary>
    /// Without unsaved changes, the default Yes closes the panel at once. With unsaved changes the
    /// user must confirm, and choosing No leaves the panel open.
    /// </summary>
    private async Task HandleCloseClick()
    {
        var discardChanges = MessageBoxButtons.Yes;

        if (_formIsDirty)
        {
            discardChanges = await MessageBox.ShowAsync("Story has changed", "You have made unsaved changes to this story. Are you sure you wish to discard the changes?", MessageBoxButtons.YesNo);
        }

        if (discardChanges == MessageBoxButtons.Yes)
        {
            await _offcanvas.HideAsync();
            
            if (_sourceOffcanvas != null)
            {
                await _sourceOffcanvas.ShowAsync();
            }
        }
    }

    /// <summary>
    /// Also called by Save with only the story id, which reloads the saved story from the server.
    /// </summary>
    protected async Task LoadDataAsync(string storyId = null,
        string statusId = null,
        string ticketId = null,
        string sprintId = null,
        string assignedToUserId = null,
        string projectId = null,
        string storyName = null,
        string description = null,
        string projectPostId = null)
    {
        // A null storyId means a new story, which decides which lists load below and which service
        // Save calls.
        IsNew = storyId == null;
        
        // An existing story comes from the server; a new one is built from the arguments, any of
        // which may be null.
        _storyModel = storyId != null ? await ProjectService.GetStoryEditModelById(storyId) : new ProjectStoryEditModel()
        {
            Name = storyName,
            StatusId = statusId,
            TicketId = ticketId,
            AssignedToId = assignedToUserId,
            SprintId = sprintId,
            ProjectId = projectId,
            Description = description,
            ProjectPostId = projectPostId
        };
        
        
        if (!string.IsNullOrEmpty(_storyModel.Name))
        {
            Title = _storyModel.Name;
        }

        // IsBillable is copied from the project only when a projectId argument was passed, so
        // reloads from Save leave the server's value.
        if (projectId != null)
        {
            var project = await ProjectService.GetProjectById(projectId);

            if (project != null)
                _storyModel.IsBillable = project.IsBillable;
        }

        // Both sprint lists request three past sprints, passing the story's sprint id and its
        // completed sprint id respectively.
        _sprintDropdownItems = await SprintService.GetOpenSprintSelectors(_storyModel?.SprintId, numberOfPastSprints: 3);
        _sprintCompletedDropdownItems = await SprintService.GetOpenSprintSelectors(_storyModel?.CompletedSprintId, numberOfPastSprints: 3);

        // Independent lookups are collected here and awaited together further down.
        var allTasks = new List<Task>();

        allTasks.Add(Task.Run(async () =>
        {
            _storyStatuses = await ProjectService.GetProjectStoryStatusSelectors();
        }));
        
        allTasks.Add(Task.Run(async () =>
        {
            await LoadClients();
        }));
        
        allTasks.Add(Task.Run(async () =>
        {
            await LoadAgilxUsers();
        }));
        
        // For an existing story the client, project and epic ids are already known, so the
        // dependent lists, files and comments load in the same batch. The current EpicId is passed
        // so the epic lookup can include it.
        if (IsNew == false)
        {
            allTasks.Add(Task.Run(async () =>
            {
                await LoadProjects(_storyModel.ClientId);
            }));
            
            allTasks.Add(Task.Run(async () =>
            {
                await LoadStoryFiles(storyId);
            }));
            allTasks.Add(Task.Run(async () =>
            {
                await LoadStoryComments(storyId);
            }));
            
            allTasks.Add(Task.Run(async () =>
            {
                await LoadProjectEpics(_storyModel.ProjectId, _storyModel.EpicId);
            }));
        }
        else
        {
            // A new story without a sprint defaults to the first sprint whose name contains
            // Current. With an empty sprint list the sprint stays null.
            if (_storyModel.SprintId == null)
            {
                _storyModel.SprintId = _sprintDropdownItems.Any()
                    ? _sprintDropdownItems?.FirstOrDefault(m => m.Name.Contains("Current")).Value
                    : null;
            }
            
            if (_storyModel.ProjectId is not null)
            {
                // When only a project is given, its client is looked up first and awaited, because
                // the project list needs the client id before it can load.
                if (_storyModel.ClientId == null)
                {
                    var selectedClient = await ClientService.GetClientByProjectId(_storyModel.ProjectId);

                    _storyModel.ClientId = selectedClient?.Id;
                    
                    allTasks.Add(Task.Run(async () =>
                    {
                        await LoadProjects(_storyModel.ClientId);
                    }));
                    allTasks.Add(Task.Run(async () =>
                    {
                        await LoadProjectEpics(_storyModel.ProjectId);
                    }));
                }
            }
        }

        await Task.WhenAll(allTasks);

        // Drops an assignee who is not among the loaded users. Example: AssignedToId u9 with users
        // u1 and u2 becomes null.
        if (_storyModel.AssignedToId != null && _agilxUsers.All(m => m.Value != _storyModel.AssignedToId))
        {
            _storyModel.AssignedToId = null;
        }

        if (IsNew)
        {
            // Ticket data is applied after the batch and overwrites the name and description.
            // Example: ticket 42 named Login fails gives the name Ticket #42: Login fails. The
            // client and project handlers then reload projects and epics for the ticket's values.
            if (ticketId != null)
            {
                //fill in story with some Ticket details
                var ticket = await TicketService.GetTicketEditModelByTicketId(ticketId);
                
                _storyModel.Name = $"Ticket #{ticket.TicketNumber}: {ticket.Name}";
                _storyModel.Description = ticket.Description;

                if (ticket.ClientId != null)
                {
                    await SelectedClientChanged(ticket.ClientId);
                }

                if (ticket.ProjectId != null)
                {
                    await SelectedProjectChanged(ticket.ProjectId);
                }
            }
        }

        // A new EditContext is needed on every load because the model instance changes; the
        // handler attached below marks later edits as dirty.
        EditContext = new EditContext(_storyModel);

        EditContext.OnFieldChanged += EditContext_OnFieldChanged;

        // The comment form is bound to the story's EpicStoryId, which is null for a new story.
        _commentModel = new ProjectStoryCommentEditModel
        {
            StoryId = _storyModel.EpicStoryId
        };
        
        StateHasChanged();
        
        // Validation runs once after rendering, so messages for the freshly loaded model exist
        // before any edit.
        EditContext.Validate();
    }

    private async Task LoadStoryFiles(string storyId)
    {
        _storyFiles = await ProjectService.GetCustomerProjectStoryFileViewModels(storyId);
    }


    private async Task LoadStoryComments(string storyId)
    {
        _comments = await ProjectService.GetProjectStoryComments(storyId);
    }

    /// <summary>
    /// Keeps the current epic when the list contains it; otherwise it picks the only epic, or null.
    /// Example: EpicId X with epics [A] becomes A; with epics [A, B] it becomes null.
    /// </summary>
    private async Task LoadProjectEpics(string projectId, string includeEpicId = null)
    {
        var epics = await ProjectService.GetProjectEpicSelectors(projectId, includeEpicId);
     
        if (epics.All(j => j.Value != _storyModel.EpicId))
        {
            _storyModel.EpicId = epics.Count() == 1 ? epics.FirstOrDefault().Value : null;
        }

        _epicDropdownItems = epics;
    }

    /// <summary>
    /// On OK, a fresh model for the same story replaces the posted one, which empties the input,
    /// and the comment list reloads. Any other status keeps the typed comment.
    /// </summary>
    private async Task SaveComment()
    {
        var response = await ProjectService.CreateProjectStoryComment(_commentModel);
        
        if (response.StatusCode == HttpStatusCode.OK)
        {
            _commentModel = new ProjectStoryCommentEditModel
            {
                StoryId = _storyModel?.EpicStoryId
            };

            await LoadStoryComments(_storyModel.EpicStoryId);

        }
    }

    /// <summary>
    /// Does nothing unless shouldsubmit is true or a model is loaded. New stories are created and
    /// existing ones updated, based on IsNew.
    /// </summary>
    private async Task Save()
    {
        if (shouldsubmit)
        {
            if (_storyModel == null)
                return;
            _saveSucceeded = false;
            _additionalErrors.Clear();

            HttpResponseMessage response;

            if (IsNew)
            {
                response = await ProjectService.CreateProjectEpicStory(_storyModel);
            }
            else
            {
                response = await ProjectService.UpdateProjectStory(_storyModel);
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // An OK body is read as the story id, and LoadDataAsync reloads from it. That
                // reload turns a new story into an existing one, so wasNew is captured first for
                // the message.
                var storyId = await response.Content.ReadAsStringAsync();

                if (storyId != null)
                {
                    var wasNew = IsNew;

                    await LoadDataAsync(storyId);

                    _formIsDirty = false;

                    //notify parent component
                    await StorySaved.InvokeAsync(new()
                    {
                        EpicStoryId = storyId
                    });

                    MessengerService.AddInformation(wasNew ? "Story added successfully" : "Story updated successfully");
                    _saveSucceeded = true;
                }
            }
            else
            {
                //roll up errors
                Dictionary<string, List<string>> errors = null;
                // A non-OK body is read as field names mapped to message lists, and every message
                // is flattened into _additionalErrors. Example: Name: [Required] and SprintId:
                // [Closed, Locked] gives three messages. An unreadable body shows a general
                // failure message instead.
                try
                {
                    errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    MessengerService.AddError(IsNew ? "Unable to add story" : "Unable to update story");
                }

                if (errors != null && errors.Count > 0)
                {
                    foreach (var error in errors)
                    {
                        _additionalErrors.AddRange(error.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the text typed for the next to-do; replaced after each add, which clears the input.
    /// </summary>
    private ProjectStoryToDoEditModel _newTodoModel { get; set; } = new();

    /// <summary>
    /// Blank or whitespace names are ignored. The new to-do is linked to the story id and added to
    /// the model's list only; no request is made here.
    /// </summary>
    private async Task NewTodoClick()
    {
        if (string.IsNullOrWhiteSpace(_newTodoModel.Name))
            return;

        _storyModel.ToDos.Add(new ProjectStoryToDoEditModel
        {
            Name = _newTodoModel.Name,
            ProjectStoryId = _storyModel.EpicStoryId
        });

        _newTodoModel = new ProjectStoryToDoEditModel();
    }

    /// <summary>
    /// Enter in the to-do input adds the item, like clicking the add button.
    /// </summary>
    private async Task ToDoKeyPress(KeyboardEventArgs obj)
    {
        if (obj.Key == "Enter")
        {
            await NewTodoClick();
        }
    }

    /// <summary>
    /// Removes by reference from the model's list; no request is made here.
    /// </summary>
    private void DeleteTodo(ProjectStoryToDoEditModel projectStoryToDoEditModel)
    {
        _storyModel.ToDos.Remove(projectStoryToDoEditModel);
    }

    /// <summary>
    /// Records an Enter press so that the next ShouldISubmit call closes the Save gate.
    /// </summary>
    public void PreventSubmit(KeyboardEventArgs ev)
    {
        if (ev.Key == "Enter")
        {
            entersubmit = true;
        }
    }

    /// <summary>
    /// Turns the recorded Enter press into shouldsubmit: after Enter it is false, otherwise true.
    /// The flag is then reset, so the following check opens the gate again.
    /// </summary>
    public void ShouldISubmit()
    {
        if (entersubmit)
        {
            shouldsubmit = false;
        }
        else
        {
            shouldsubmit = true;
        }

        entersubmit = false;
    }

    /// <summary>
    /// Asks for confirmation, then deletes by EpicStoryId. On OK the panel hides, StoryDeleted
    /// carries the id to the parent, and the source panel is shown again. On any other status a
    /// message is shown and the panel stays open.
    /// </summary>
    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();

        if (await MessageBox.ConfirmAsync("Delete Story",$"Are you sure you want to delete story {_storyModel.Name}?"))
        {
            var response = await ProjectService.DeleteStory(_storyModel.EpicStoryId);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                await _offcanvas.HideAsync();

                await StoryDeleted.InvokeAsync(_storyModel.EpicStoryId);
                
                if (_sourceOffcanvas != null)
                {
                    await _sourceOffcanvas.ShowAsync();
                }
            }
            else
            {
                MessengerService.AddInformation("Error deleting story. Please try again or contact support.");
            }
        }
    }

    /// <summary>
    /// Does nothing before the first load. Only a valid form is saved, and shouldsubmit is forced
    /// true so an earlier Enter press cannot block it. The panel closes only when Save reports
    /// success.
    /// </summary>
    private async Task SaveAndClose()
    {
        if (EditContext == null)
            return;
        
        if (EditContext.Validate())
        {
            shouldsubmit = true;
            await Save();
            if (!_saveSucceeded)
                return;

            await _offcanvas.HideAsync();

            if (_sourceOffcanvas != null)
            {
                await _sourceOffcanvas.ShowAsync();
            }
        }
    }
    
    
    //files
    public async Task OpenFileUpload()
    {
        // Opens the upload component's file picker.
        await _upload.OpenFileSelectAsync();
    }

    /// <summary>
    /// Parses the upload response text case-insensitively into an uploaded-file record and
    /// registers it as a file of the current story. It then reloads the file list, notifies the
    /// parent and clears the picker. Progress and the uploading flag reset for every operation
    /// type.
    /// </summary>
    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            var file = JsonSerializer.Deserialize<Shared.Entities.UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true});

            if (file != null)
            {
                var model = new ProjectStoryFile()
                {
                    FileName = file.FileName,
                    ContentType = file.ContentType,
                    FileSizeInBytes = file.FileSizeInBytes,
                    OriginalFileName = file.OriginalFileName,
                    OriginalFolderName = file.OriginalFolderName,
                    Url = file.Url,
                    AzureFileId = file.Id,
                    StoryId = _storyModel?.EpicStoryId
                };

                await ProjectService.CreateProjectStoryFile(model);

                await LoadStoryFiles(_storyModel?.EpicStoryId);

                //notify parent component
                await StorySaved.InvokeAsync(new()
                {
                    EpicStoryId = _storyModel?.EpicStoryId
                });

                _upload.ClearFiles();
            }
        }

        _fileUploadProgressValue = 0;
        _isUploading = false;

        StateHasChanged();
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }
    
    /// <summary>
    /// Adds a bearer Authorization header to the outgoing upload request and marks the upload as
    /// running.
    /// </summary>
    public async Task UploadOnUpload(UploadEventArgs e)
    {
        
        var token = string.Empty;

        e.RequestHeaders.Add("Authorization", $"Bearer {token}");
        
        _isUploading = true;
    }

    /// <summary>
    /// Upload progress reported by UploadOnProgress; reset to 0 after success or error.
    /// </summary>
    private int _fileUploadProgressValue = 0;
    private bool _isUploading;

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    /// <summary>
    /// Resets the progress and the uploading flag, so the next upload starts from zero.
    /// </summary>
    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    /// <summary>
    /// Does nothing when the id resolves to no file. Otherwise it passes the original file name and
    /// the URL to the page's DownloadFile JavaScript function.
    /// </summary>
    private async Task DownloadFile(string fileId)
    {
        var file = await ProjectService.GetProjectStoryFile(fileId);

        if (file == null)
            return;

        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }
    
    private async Task CopyStoryUrlAsync()
    {
        // The link is the app's base URI followed by storyboard/ and the story id. It is written
        // to the clipboard through the browser clipboard API.
        var url = NavigationManager.BaseUri + "storyboard/" + _storyModel?.EpicStoryId;
        
        await JS.InvokeVoidAsync("navigator.clipboard.writeText", url);
        
        MessengerService.AddInformation("Story link copied to clipboard");
    }
    
    private async Task ShareStoryUrlAsync()
    {
        // Builds the same link as CopyStoryUrlAsync and opens the share modal with the story name
        // and project id.
        var url = NavigationManager.BaseUri + "storyboard/" + _storyModel?.EpicStoryId;
        
        await _slackShareModal.ShowAsync(_storyModel?.Name, url, _storyModel?.ProjectId);
    }

    #endregion
}
