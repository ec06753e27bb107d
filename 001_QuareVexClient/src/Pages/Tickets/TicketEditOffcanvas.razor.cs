/*
 * Backs a side panel for creating or editing a ticket, with its comments, files, billables and
 * attached stories. AddEditAsync is the entry point. It clears the per-ticket state, shows the
 * panel, loads lookup lists and the ticket in parallel, builds the watcher list, then opens a
 * SignalR hub connection that appends live comments for the open ticket. OnValidSubmit creates or
 * updates the ticket, then stores files uploaded during the session under the returned ticket id
 * and reloads. Uploaded files stay pending in _addedTicketFiles until a successful save, and the
 * hub connection is built once per component and disposed in DisposeAsync.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Constants;
using QuareVex.Client.Helpers;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Tickets;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Microsoft.AspNetCore.Http.Connections.Client;
using System.Net;
using System.Net.Http; // REQUIRED FOR HttpMessageHandler
using System.Text.Json;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace QuareVex.Client.Pages.Tickets;

public partial class TicketEditOffcanvas : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// The panel itself; AddEditAsync, StorySelected, SaveAndClose, DeleteAsync and CloseModal show
    /// or hide it through this reference.
    /// </summary>
    private HxOffcanvas _offcanvas { get; set; }
    /// <summary>
    /// Ticket being edited; set to null at the start of AddEditAsync until LoadDataAsync assigns
    /// it, and LoadWatchList, ClientChanged and the billable methods dereference it, so they
    /// require it loaded.
    /// </summary>
    private TicketEditModel? _ticketModel { get; set; }

    /// <summary>
    /// Lookup lists like this one are reset to null by AddEditAsync and refilled by its parallel
    /// load tasks.
    /// </summary>
    private List<TicketStatus>? _ticketStatuses { get; set; }

    private List<TicketType>? _ticketTypes { get; set; }

    private List<TicketSeverity>? _ticketSeverities { get; set; }
    /// <summary>
    /// Filled with the full project selector on open, then replaced by the client's projects when
    /// LoadDataAsync finds a client or ClientChanged runs.
    /// </summary>
    private IEnumerable<DropdownItem>? _projects { get; set; }

    private IEnumerable<DropdownItem>? _clients { get; set; }

    /// <summary>
    /// Open sprints from LoadDataAsync, requested with the ticket's current sprint id.
    /// </summary>
    private IEnumerable<DropdownItem>? _sprints { get; set; }

    /// <summary>
    /// Users from GetObnoliaSelector; LoadWatchList merges them with the selected client's users.
    /// </summary>
    private IEnumerable<DropdownItem>? _agilxUsers { get; set; } 
        
    /// <summary>
    /// Watcher choices: _agilxUsers plus the client's users, passed through Distinct and sorted by
    /// Name.
    /// </summary>
    private IEnumerable<DropdownItem>? _companyAndClientUsers { get; set; }

    private IEnumerable<DropdownItem>? _qbItems { get; set; }
    
    private IEnumerable<DropdownItem>? _qbTerms { get; set; }

    /// <summary>
    /// This flag and the next are false while LoadQbTerms or LoadQbItems fetch their list and true
    /// once it has arrived.
    /// </summary>
    private bool _qbTermSelectEnabled { get; set; } = false;

    private bool _qbItemSelectEnabled { get; set; } = false;

    private StoryboardStoryEditOffcanvas _storyEditOffcanvas { get; set; }
    private AttachStoryOffcanvas _attachStoryEditOffcanvas { get; set; }

    private TicketCommentDeleteModal _commentDeleteModal { get; set; }

    private ShareToSlackModal _slackShareModal { get; set; }

    /// <summary>
    /// Files already saved on the ticket; files uploaded in this session stay in _addedTicketFiles
    /// until the ticket is saved.
    /// </summary>
    private List<TicketFileViewModel>? _ticketFiles { get; set; }

    /// <summary>
    /// Set by LoadDataAsync and ClientChanged to whether the client's project list has any entries.
    /// </summary>
    private bool _projectSelectorEnabled { get; set; } = false;

    private TicketFileDeleteModal _deleteFileModal { get; set; }

    /// <summary>
    /// Stories attached to this ticket; ReadStories supplies its rows and LoadStories rebinds it
    /// after an attach or removal.
    /// </summary>
    private TelerikGrid<ProjectPowerTableGridViewModel>? _grid { get; set; }
    private TelerikGrid<BillableViewModel>? _billablesGrid { get; set; }
    /// <summary>
    /// Billable form model; null until a ticket with a client is loaded, and reset to a fresh model
    /// for the same ticket, client and project named "Ticket #n" after a save or cancel.
    /// </summary>
    private BillableEditModel? _billableModel { get; set; }

    /// <summary>
    /// Refreshed after a billable save or delete; the grid itself gets rows through ReadBillables.
    /// </summary>
    private List<BillableViewModel> _ticketBillables { get; set; }

    [Inject]
    public IJSRuntime JS { get; set; }

    [Inject]
    private StoryboardService StoryboardService { get; set; }

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }

    /// <summary>
    /// Focused at the end of AddEditAsync once the data has loaded.
    /// </summary>
    private HxInputText _ticketNameInput { get; set; }

    [Parameter]
    public bool CanOpenStories { get; set; }

    /// <summary>
    /// Recreated by each LoadDataAsync around the new _ticketModel instance so validation tracks
    /// the current model; SaveAndClose does nothing while it is null.
    /// </summary>
    private EditContext? EditContext { get; set; }

    private TelerikEditor _editor;
    /// <summary>
    /// Toolbar for the comment editor, built once by BuildCommentEditorMenu.
    /// </summary>
    public List<IEditorTool> _storyCommentCustomTools { get; set; }
    
    private HxAccordion _commentAccordion { get; set; }
    
    /// <summary>
    /// Set by LoadDataAsync to whether no ticket id was given; selects create or update in
    /// OnValidSubmit, the Title text and the self-watch step in LoadWatchList.
    /// </summary>
    private bool IsNew { get; set; }

    private bool _saving { get; set; } = false;
    /// <summary>
    /// Outcome of the last OnValidSubmit; SaveAndClose reads it right after the call to decide
    /// whether the panel may hide.
    /// </summary>
    private bool _saveSucceeded = false;
    /// <summary>
    /// Maps each upload widget file id to the TicketFile built from its upload response, so a
    /// Remove event can find and drop the pending file.
    /// </summary>
    private Dictionary<string, TicketFile> _uploadedFileIds = new Dictionary<string, TicketFile>();

    /// <summary>
    /// For ticket number 42 this gives "Edit Ticket #42"; a new ticket shows "New Ticket".
    /// </summary>
    private string Title
    {
        get
        {
            if (!IsNew)
            {
                return $"Edit Ticket #{_ticketModel?.TicketNumber}";
            }
            return "New Ticket";
        }
    }

    /// <summary>
    /// Raised after a successful save or delete.
    /// </summary>
    [Parameter]
    public EventCallback TicketSaved { get; set; }

    private HubConnection? _hubConnection { get; set; }
    /// <summary>
    /// False both when no connection has been built yet and when one exists in any state other than
    /// Connected.
    /// </summary>
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    /// <summary>
    /// Set from each progress event and reset to 0 when an upload succeeds or fails.
    /// </summary>
    private int _fileUploadProgressValue { get; set; } = 0;
    private bool _isUploading { get; set; } = false;
    private TelerikUpload _upload;

    /// <summary>
    /// Builds the comment editor toolbar once per component instance; later AddEditAsync calls
    /// reuse it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        BuildCommentEditorMenu();
    }

    private async Task OffCanvasShown()
    {
    }



    // Ticket Stories

    private async Task ReadStories(GridReadEventArgs args)
    {
        // Fetches every power table row whose ticket id matches, then ToDataSourceResultAsync
        // applies the grid request's sorting, filtering and paging in memory; Total is the count
        // before paging.
        DataSourceResult result = await (await this.ProjectService.GetProjectPowerTableGridModels(new ProjectPowerTableFilterModel()
        {
            TicketId = _ticketModel?.Id,
        })).ToDataSourceResultAsync(args.Request);
        args.Data = result.Data;
        args.Total = result.Total;
    }

    /// <summary>
    /// Inserting at 0, 1 and 2 into an empty list fixes the toolbar order as text styling, then
    /// lists, then links.
    /// </summary>
    private void BuildCommentEditorMenu()
    {
        this._storyCommentCustomTools = new List<IEditorTool>();

        var fontButtonGroup = new EditorButtonGroup(new ButtonTool[]
        {
            new Bold(),
            new Italic(),
            new Underline()
        });

        // Insert the tools at the top of the CustomTools collection
        this._storyCommentCustomTools.Insert(0, fontButtonGroup);

        var listsButtonGroup = new EditorButtonGroup(new ButtonTool[]
        {
            new OrderedList(),
            new UnorderedList()
        });

        this._storyCommentCustomTools.Insert(1, listsButtonGroup);

        var linkButtonGroup2 = new EditorButtonGroup(new ButtonTool[]
        {
            new CreateLink(),
            new Unlink()
        });

        this._storyCommentCustomTools.Insert(2, linkButtonGroup2);
    }

    /// <summary>
    /// Creates when IsNew and updates otherwise. On success, pending files are created one by one,
    /// TicketSaved is raised and the ticket reloads; on failure the server's validation errors are
    /// applied to the edit context.
    /// </summary>
    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;
        ApiResponse<TicketEditModel> response;
        if (IsNew)
        {
            response = await TicketService.CreateFromEditModel(_ticketModel);
        }
        else
        {
            response = await TicketService.UpdateFromEditModel(_ticketModel);
        }
        // Kept for SaveAndClose, which calls this method and then needs the outcome.
        _saveSucceeded = response.HttpResponseMessage.IsSuccessStatusCode;
        if(response.HttpResponseMessage.IsSuccessStatusCode)
        {
            foreach(var ticketFile in _addedTicketFiles)
            {
                // A new ticket's id exists only in the response, so files uploaded before the
                // first save get it attached here.
                ticketFile.TicketId = response.Data?.Id;
                await TicketService.CreateTicketFile(ticketFile);
            }
            _addedTicketFiles.Clear();
            
            
            await TicketSaved.InvokeAsync();
            MessengerService.AddInformation(IsNew ? "Ticket created successfully." : "Ticket updated successfully.");
            // Reloading with the returned id turns a new ticket into an edit: IsNew becomes false,
            // Title shows the number and comments and files load.
            await LoadDataAsync(response.Data.Id);
        }
        else
        {
            // The helper's result replaces _additionalErrors; the user's edits in _ticketModel are
            // kept.
            _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
            MessengerService.AddError("An error has occurred. Please try again.");
        }
        
        _saving = false;
    }

    /// <summary>
    /// Passing no ticket id opens a blank new ticket; initialTabId picks the starting tab and
    /// defaults to "details".
    /// </summary>
    public async Task AddEditAsync(string? ticketId = null, string? initialTabId = null)
    {
        _additionalErrors.Clear();
        _addedTicketFiles.Clear();
        
        _persistentTabId = initialTabId ?? "details";
        
        // Cleared before ShowAsync so the panel does not show values left from a previously opened
        // ticket while the new loads run.
        _ticketModel = null;
        _ticketSeverities = null;
        _ticketStatuses = null;
        _ticketTypes = null;
        _projects = null;
        _clients = null;
        _agilxUsers = null;
        _companyAndClientUsers = null;   
        _qbTerms = null;
        _qbItems = null;
        _ticketFiles = null;
        _comments = null;
        
        await _offcanvas.ShowAsync();

        // Each lookup and the ticket itself load in separate tasks, and all ten are awaited
        // together before anything depends on them.
        var sevTask = Task.Run(async () =>
        {
            var sevs = await TicketService.GetTicketSeverities();
            _ticketSeverities = sevs;
        });

        var statusTask = Task.Run(async () =>
        {
            var statuses = await TicketService.GetTicketStatuses();
            _ticketStatuses = statuses;
        });

        var typesTask = Task.Run(async () =>
        {
            var types = await TicketService.GetTicketTypes();
            _ticketTypes = types;
        });

        var projectsTask = Task.Run(async () =>
        {
            var projects = await ProjectService.GetSelector();
            _projects = projects;
        });

        var clientsTask = Task.Run(async () =>
        {
            var clients = await ClientService.GetSelector();
            this._clients = clients;
        });

        var agilxUsersTask = Task.Run(async () =>
        {
            var agilxUsers = await UserService.GetObnoliaSelector();
            this._agilxUsers = agilxUsers;
        });

        var qbTermsTask = Task.Run(async () =>
        {
            await LoadQbTerms(false);
        });

        var qbItemsTask = Task.Run(async () =>
        {
            await LoadQbItems(false);
        });

        // Only an existing ticket is marked as read; a new one has no id yet.
        var readTask = Task.Run(async () =>
        {
            if (ticketId != null)
            {
                await TicketService.MarkTicketAsRead(ticketId);
            }
        });

        var dataTask = Task.Run(async () =>
        {
            await LoadDataAsync(ticketId);
        });
        

        // LoadWatchList must follow this await because it needs both _ticketModel.ClientId from
        // dataTask and _agilxUsers from agilxUsersTask.
        await Task.WhenAll([sevTask, statusTask, typesTask, projectsTask, clientsTask, agilxUsersTask, qbTermsTask, qbItemsTask, readTask, dataTask]);
        await LoadWatchList();
        
        // A failed focus is swallowed so it cannot stop the panel from opening or the hub from
        // starting.
        if (_ticketNameInput != null)
        {
            try
            {
                await _ticketNameInput.FocusAsync();
            }
            catch (Exception)
            {
                
            }
        }
        
        StateHasChanged();
        
        // Runs after the first render of the loaded data; on later openings it finds the existing
        // connection and does nothing.
        await InitializeSignalR();
    }

    /// <summary>
    /// The connection, its comment handler and the group join are set up only on the first call,
    /// because later calls see _hubConnection already assigned.
    /// </summary>
    private async Task InitializeSignalR()
    {
        var auth = await AuthState;
        if (_hubConnection == null)
        {
            _hubConnection = new HubConnectionBuilder()
                .WithUrl(this.NavigationManager.ToAbsoluteUri("/tickethub"),
                    options =>
                    {
                        // Every HTTP request the hub client makes goes through
                        // IncludeRequestCredentialsMessageHandler wrapped around the default inner
                        // handler.
                        options.HttpMessageHandlerFactory = innerHandler =>
                        {
                            return new IncludeRequestCredentialsMessageHandler
                            {
                                InnerHandler = innerHandler  // Set the inner handler
                            };                        
                        };
                    })
                .WithAutomaticReconnect()
                .Build();

            // A comment for another ticket is ignored while a ticket is loaded; for example, with
            // ticket A open, a comment for ticket B returns early. Matching comments are appended
            // to _comments if it is loaded.
            _hubConnection.On<TicketCommentViewModel>("NewTicketCommentForCompany", (TicketCommentViewModel comment) =>
            {
                if(_ticketModel != null && _ticketModel.Id != comment.TicketId)
                {
                    return;
                }
                _comments?.Add(comment);
                // The hub callback runs outside the component's render context, so the re-render
                // is marshalled through InvokeAsync.
                InvokeAsync(StateHasChanged);
            });

            await _hubConnection.StartAsync();
            
            if (_hubConnection != null)
            {
                // Joins the group named by the user's TenantId claim value so broadcasts to that
                // group reach this connection.
                await _hubConnection.SendAsync("AddToGroup", auth.User.Claims.GetValue("TenantId"));
            }
        }
    }

    /// <summary>
    /// Rebuilds the watcher choices for the ticket's client and, for a new ticket only, adds the
    /// current user as a watcher when that user is among the choices.
    /// </summary>
    private async Task LoadWatchList()
    {
        var clientUsers = await ClientService.GetClientUserSelector(_ticketModel.ClientId);
        
        // Distinct relies on DropdownItem equality, so a user present in both lists is merged only
        // if the two items compare equal.
        _companyAndClientUsers =_agilxUsers.Concat(clientUsers).Distinct().OrderBy(m => m.Name).ToList();
        
        var auth = await AuthState;
        // The Contains checks keep the user from being added twice when the list already holds
        // them.
        if (IsNew)
        {
            var userId = auth.User.GetId();
            if (_companyAndClientUsers.Select(m => m.Value).Contains(userId))
            {
                if (_ticketModel.WatcherUserIds == null)
                {
                    _ticketModel.WatcherUserIds = new List<string>();
                }

                if (!_ticketModel.WatcherUserIds.Contains(userId))
                {
                    _ticketModel.WatcherUserIds.Add(userId);
                }
            }
        }
    }    

    /// <summary>
    /// Only flips edit mode; a second click leaves edit mode without saving, and UpdateComment does
    /// the saving.
    /// </summary>
    private async Task EditComment(TicketCommentViewModel comment)
    {
        comment.Editing = !comment.Editing;
    }

    /// <summary>
    /// With an id, the ticket is fetched and its comments, files, a blank comment model and, when
    /// it has a client, client projects and a billable form are loaded. Without one, a new active
    /// model with the default status id is created.
    /// </summary>
    protected async Task LoadDataAsync(string? ticketId = null)
    {
        IsNew = ticketId == null;
        // If the fetch returns null, the same default model as for a new ticket takes its place.
        _ticketModel = ticketId != null ? await TicketService.GetTicketEditModelByTicketId(ticketId) ?? new TicketEditModel()
        {
            IsActive = true,
            StatusId = "a3de9292-f32c-4535-a643-b0d901c591f2",
        } : new TicketEditModel()
        {
            IsActive = true,
            StatusId = "a3de9292-f32c-4535-a643-b0d901c591f2",
        };
        
        _billableModel = null;
        if (ticketId != null)
        {
            await LoadTicketComments(ticketId);

            await LoadTicketFiles(ticketId);

            this._commentModel = new TicketCommentEditModel()
            {
                TicketId = ticketId,
                IsInternal = false
            };

            if(_ticketModel.ClientId != null)
            {
                _projects = await ProjectService.GetSelectorByClientId(_ticketModel.ClientId);

                _billableModel = new BillableEditModel() { TicketId = ticketId, ClientId = _ticketModel.ClientId, ProjectId = _ticketModel.ProjectId, Name = $"Ticket #{_ticketModel.TicketNumber}" };
                
                if (_projects != null)
                {
                    _projectSelectorEnabled = _projects.Any();
                }
            }
        }
        
        
        // Runs for new and existing tickets alike; a new ticket passes a null sprint id.
        _sprints = await SprintService.GetOpenSprintSelectors(_ticketModel.SprintId, 3);

        // Must follow the model assignment so the edit context wraps the current _ticketModel
        // instance.
        EditContext = new EditContext(_ticketModel);
        
        StateHasChanged();
    }

    private async Task LoadTicketComments(string ticketId)
    {
        _comments = await TicketService.GetTicketComments(ticketId);
        StateHasChanged();
    }
    private async Task LoadTicketFiles(string ticketId)
    {
        _ticketFiles = await TicketService.GetTicketFileViewModels(ticketId);
    }

    /// <summary>
    /// On a 200 response the comment form is replaced with a blank one for the same ticket and the
    /// comments reload.
    /// </summary>
    private async Task SaveComment()
    {
        var response = await TicketService.CreateTicketComment(_commentModel);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // A public comment on a ticket still at the default status moves the local model to
            // another status id; the model is not saved here.
            if (_commentModel?.IsInternal == false)
            {
                if (_ticketModel?.StatusId == "a3de9292-f32c-4535-a643-b0d901c591f2")
                {
                    _ticketModel.StatusId = "05afdb11-a93d-477d-a8de-7e6539851f36";
                }
            }
            this._commentModel = new TicketCommentEditModel()
            {
                TicketId = _ticketModel?.Id,
                IsInternal = false
            };
            await LoadTicketComments(_ticketModel?.Id);
        }
    }

    /// <summary>
    /// Copies the edited view model, including its creation fields, into an edit model for the
    /// update call; edit mode ends once the call returns.
    /// </summary>
    private async Task UpdateComment(TicketCommentViewModel comment)
    {
        await TicketService.UpdateTicketComment(new TicketCommentEditModel()
        {
            Id = comment.Id,
            IsInternal = comment.IsInternal,
            Comment = comment.Comment,
            CreatedBy = comment.CreatedBy,
            CreatedByUserId = comment.CreatedByUserId,
            CreatedOn = comment.CreatedOn,
            TicketId = comment.TicketId,
        });
        comment.Editing = false;
    }

    /// <summary>
    /// Loads the new client's projects and clears ProjectId, since the old project may belong to
    /// another client. The watchers are emptied and rebuilt after ClientId is set, because
    /// LoadWatchList reads it.
    /// </summary>
    private async Task ClientChanged(string arg)
    {
        _projects = await ProjectService.GetSelectorByClientId(arg);
        _ticketModel.ProjectId = null;
        _ticketModel.ClientId = arg;
        _billableModel = new BillableEditModel() {TicketId = _ticketModel.Id, ClientId = _ticketModel.ClientId, ProjectId = _ticketModel.ProjectId, Name = $"Ticket #{_ticketModel.TicketNumber}"};
        
        if (_projects != null)
        {
            _projectSelectorEnabled = _projects.Any();
        }
        _ticketModel.WatcherUserIds = new List<string>();
        await LoadWatchList();
    }

    /// <summary>
    /// Asks for confirmation; on success the panel closes and TicketSaved fires, otherwise the
    /// response's errors replace _additionalErrors.
    /// </summary>
    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();

        if (await MessageBox.ConfirmAsync("Delete Ticket", "Are you sure you want to delete ticket " + _ticketModel.Name + "?"))
        {
            var response = await TicketService.Delete(_ticketModel.Id);
            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _offcanvas.HideAsync();
                await TicketSaved.InvokeAsync();
            }
            else
            {
                _additionalErrors = response.AdditionalErrors;
            }
        }
    }

    /// <summary>
    /// Validates first, submits only a valid form, and closes only when the save succeeded.
    /// </summary>
    private async Task SaveAndClose()
    {
        if (EditContext == null)
        {
            return;
        }
        // Only a valid form is submitted. The panel hides only when the server accepted the save;
        // after a failure it stays open with the server's messages and the unsaved edits.
        if (EditContext.Validate())
        {
            await OnValidSubmit(EditContext);
            if (!_saveSucceeded)
                return;
            await _offcanvas.HideAsync();
        }
    }

    /// <summary>
    /// A billable without a BillableNumber is created, one with a number is updated; only a 200
    /// status counts as success.
    /// </summary>
    private async Task SaveTicketBillable()
    {
        if (_billableModel == null)
        {
            return;
        }

        HttpResponseMessage response;
        if (!_billableModel.BillableNumber.HasValue)
        {
            response = await BillablesService.CreateBillable(_billableModel);
        }
        else
        {
            response = await BillablesService.UpdateBillable(_billableModel);
        }
        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Billable saved successfully");
            _ticketBillables = await this.BillablesService.GetBillableViewModelsByTicketId(this._billableModel.TicketId);
            _billableModel = new BillableEditModel() {TicketId = _ticketModel.Id, ClientId = _ticketModel.ClientId, ProjectId = _ticketModel.ProjectId, Name = $"Ticket #{_ticketModel.TicketNumber}"};
            // The rebind makes the grid fetch its rows again through ReadBillables.
            _billablesGrid.Rebind();
        }
        else
        {
            MessengerService.AddError("Error saving billable for ticket");
        }
    }

    /// <summary>
    /// Loads all billables for the ticket and lets ToDataSourceResultAsync apply the grid request
    /// in memory.
    /// </summary>
    private async Task ReadBillables(GridReadEventArgs args)
    {
        DataSourceResult result = await (await this.BillablesService.GetBillableViewModelsByTicketId(_ticketModel.Id)).ToDataSourceResultAsync(args.Request);
        args.Data = result.Data;
        args.Total = result.Total;
    }

    /// <summary>
    /// Puts an existing billable into the form; a null result leaves the current form unchanged.
    /// </summary>
    private async Task EditBillable(string billableId)
    {
        var model = await this.BillablesService.GetBillableEditModelById(billableId);
        if (model != null)
        {
            _billableModel = model;
        }
    }
    
    /// <summary>
    /// Discards the form's edits by replacing it with a fresh model for the ticket's client and
    /// project.
    /// </summary>
    private async Task CancelNewBillable()
    {
        _billableModel = new BillableEditModel() {TicketId = _ticketModel.Id, ClientId = _ticketModel.ClientId, ProjectId = _ticketModel.ProjectId, Name = $"Ticket #{_ticketModel.TicketNumber}"};
    }

    /// <summary>
    /// Nothing is sent unless the user confirms; only a 200 status refreshes the list and grid.
    /// </summary>
    private async Task DeleteBillable(string billableId)
    {
        if (!await MessageBox.ConfirmAsync("Delete Billable", "Are you sure you want to delete this billable?"))
        {
            return;
        }
        var response = await BillablesService.DeleteBillable(billableId);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Billable deleted successfully");
            _ticketBillables = await this.BillablesService.GetBillableViewModelsByTicketId(this._billableModel.TicketId);
            _billablesGrid.Rebind();
        }
        else
        {
            MessengerService.AddError("Error deleting billable for ticket");
        }
    }

    /// <summary>
    /// AddEditAsync passes false for forceRefresh; the select is disabled until the list arrives.
    /// </summary>
    private async Task LoadQbTerms(bool forceRefresh)
    {
        _qbTermSelectEnabled = false;
        _qbTerms = await QuickbooksService.GetTermsSelectors(forceRefresh);
        _qbTermSelectEnabled = true;
    }
    
    private async Task LoadQbItems(bool forceRefresh)
    {
        _qbItemSelectEnabled = false;
        _qbItems = await QuickbooksService.GetItemsSelectors(forceRefresh);
        _qbItemSelectEnabled = true;
    }

    /// <summary>
    /// The rebind re-runs ReadStories so the grid reflects attach and remove changes.
    /// </summary>
    private async Task LoadStories()
    {
        _grid.Rebind();
        StateHasChanged();
    }

    /// <summary>
    /// Shows the panel, then links the chosen story to this ticket. A story already linked to any
    /// ticket needs confirmation, and declining returns without reloading the grid.
    /// </summary>
    private async Task StorySelected(string storyId)
    {
        await _offcanvas.ShowAsync();
        var story = await ProjectService.GetStoryEditModelById(storyId);
        if (story != null)
        {
            if (story.TicketId != null)
            {
                if (!await MessageBox.ConfirmAsync("Attach Story",
                        "This Story is already attached to a Ticket, are you sure you want to continue?"))
                {
                    return;
                }
            }

            story.TicketId = _ticketModel.Id;
            await ProjectService.UpdateProjectStory(story);
        }

        await LoadStories();
    }
    /// <summary>
    /// Unlinks the story by clearing its TicketId and saving it; an unknown story id only reloads
    /// the grid.
    /// </summary>
    private async Task RemoveAttachedStory(string storyId)
    {
        var story = await ProjectService.GetStoryEditModelById(storyId);
        if (story != null)
        {
            story.TicketId = null;
            await ProjectService.UpdateProjectStory(story);
        }

        await LoadStories();
    }

    /// <summary>
    /// Opens the file picker of the upload component held in _upload.
    /// </summary>
    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }

    /// <summary>
    /// On Upload, the JSON response is read case-insensitively into a TicketFile that waits in
    /// _addedTicketFiles until the next save. Each file id in the event maps to it; on Remove,
    /// mapped files leave the pending list.
    /// </summary>
    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            var uploadedFile = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

            if (uploadedFile != null)
            {
                var ticketFile = new TicketFile()
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    AzureFileId = uploadedFile.Id,
                };
                _addedTicketFiles.Add(ticketFile);
                foreach (var file in e.Files)
                    _uploadedFileIds[file.Id] = ticketFile;
            }
        }
        else if (e.Operation == UploadOperationType.Remove)
        {
            // A file removed in the upload widget is no longer saved with the ticket.
            foreach (var file in e.Files)
                if (_uploadedFileIds.Remove(file.Id, out var removedFile))
                    _addedTicketFiles.Remove(removedFile);
        }
        // Progress and the uploading flag reset after both Upload and Remove events.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        var token = "";
        // Pass the authorization header with the upload payload.
        e.RequestHeaders.Add("Authorization", $"Bearer {token}");
        // Set when an upload request starts; the success and error handlers clear it.
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    /// <summary>
    /// A failed upload adds nothing to the pending files; only the progress display resets.
    /// </summary>
    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    /// <summary>
    /// Fetches the file's record and passes its original name and URL to the JavaScript function
    /// DownloadFile; an unknown id returns silently.
    /// </summary>
    private async Task DownloadFile(string fileId)
    {
        var fileData = await TicketService.GetTicketFile(fileId);
        if (fileData == null)
        {
            return;
        }
        await JS.InvokeAsync<object>("DownloadFile", fileData.OriginalFileName, fileData.Url);
    }

    /// <summary>
    /// Asks before closing only while uploaded files are still unsaved; otherwise it hides at once.
    /// </summary>
    private async Task CloseModal()
    {
        if (_addedTicketFiles?.Count() > 0)
        {
            var confirmResult = await MessageBox.ConfirmAsync("Close Ticket",
                $"You have uploaded files that have not been saved. Are you sure you want to close this ticket?");
            if (confirmResult)
            {
                await _offcanvas.HideAsync();
            }
        }
        else
        {
            await _offcanvas.HideAsync();
        }
    }

    /// <summary>
    /// NavigationManager.BaseUri ends with a slash, so the link becomes the base followed by
    /// "tickets/" and the ticket id.
    /// </summary>
    private async Task CopyTicketUrlAsync()
    {
        var url = NavigationManager.BaseUri + "tickets/" + _ticketModel?.Id;
        await JS.InvokeVoidAsync("navigator.clipboard.writeText", url);
        
        MessengerService.AddInformation("Ticket link copied to clipboard");
    }

    /// <summary>
    /// Copies the same ticket link as CopyTicketUrlAsync, then opens the share modal with the
    /// ticket name, link and project id.
    /// </summary>
    private async Task ShareTicketUrlAsync()
    {
        var url = NavigationManager.BaseUri + "tickets/" + _ticketModel?.Id;
        await JS.InvokeVoidAsync("navigator.clipboard.writeText", url);
        
        await _slackShareModal.ShowAsync(_ticketModel?.Name, url, _ticketModel?.ProjectId);
    }

    /// <summary>
    /// Disposes the hub connection if one was built, which stops it and its handlers.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
}
