/*
 * Drives an offcanvas panel for creating or editing an employee task and the billables attached to
 * it. OnInitializedAsync fills the client, status, sprint and QuickBooks dropdowns concurrently. A
 * parent then calls AddEditAsync, which resets the previous state, shows the panel and runs
 * LoadDataAsync to fetch or create the edit model, load the client's projects and the task's
 * billables, and build a fresh EditContext. Any field change sets a dirty flag that
 * HandleCloseClick checks before discarding. Save creates or updates the task, reloads it and
 * raises TaskSaved, while error responses fill _additionalErrors; the billable editor shares
 * _billableEditModel, which is reseeded from the task's name, client and project after each save
 * or cancel.
 */
using System.Net;
using System.Net.Http.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.EmployeeTasks;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;

namespace QuareVex.Client.Pages.Tasks;

public partial class EmployeeTaskEditOffcanvas : ComponentBase
{
    [Inject]
    private BillablesService BillablesService { get; set; }

    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private ClientService ClientService { get; set; }

    [Inject]
    private EmployeeTaskService EmployeeTaskService { get; set; }

    [Inject]
    private QuickbooksService QuickbooksService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    public IJSRuntime JS { get; set; }

    /// <summary>
    /// Null while a task is loading; the form binds to it through EditContext.
    /// </summary>
    private EmployeeTaskEditModel _taskModel;
    private HxOffcanvas _offcanvas;
    private List<string> _additionalErrors = new();
    private string _title;

    private string Title
    {
        // A new task always shows "New To Do"; otherwise the last name stored through the setter
        // is shown, or "Edit To Do" if none was ever stored.
        get => IsNew ? "New To Do" : _title ?? "Edit To Do";
        set => _title = value;
    }

    private string _persistentTabId = "details";
    /// <summary>
    /// Set by LoadDataAsync from whether a taskId was passed, and cleared by a successful Save so
    /// the next save updates instead of creating again.
    /// </summary>
    private bool IsNew;

    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _projects;
    private IEnumerable<DropdownItem> _sprints;
    private IEnumerable<DropdownItem> _qbTerms;
    private IEnumerable<DropdownItem> _qbItems;
    private HxSelect<string, DropdownItem> _projectSelect;
    private List<DropdownItem> _taskStatuses;
    /// <summary>
    /// The project dropdown is enabled only once ClientSelected gets a non-null project list for
    /// the chosen client.
    /// </summary>
    private bool _projectSelectEnabled = false;
    private BillableEditModel _billableEditModel;

    private DeleteTaskBillableModal _deleteBillableModal;

    public List<IEditorTool> _taskEditorCustomTools { get; set; }

    [Parameter]
    public EventCallback<EmployeeTask> TaskSaved { get; set; }

    private List<BillableViewModel>? _billables;

    private EditContext EditContext { get; set; }
    
    /// <summary>
    /// Set by any field change through EditContext, and cleared when the panel opens and after a
    /// successful save.
    /// </summary>
    private bool _formIsDirty = false;

    /// <summary>
    /// Set to "new" when an existing billable is loaded into the editor, and to null when that edit
    /// is cancelled.
    /// </summary>
    private string _newBillableExpandedItemId;
    
    
    protected override async Task OnInitializedAsync()
    {
        // Each loader writes only its own field, so running them together with Task.WhenAll does
        // not make them overwrite each other.
        await Task.WhenAll(LoadClientsSelectors(), LoadTaskStatusSelector(), LoadOpenSprintSelector(), LoadQbSelectors());

        BuildTaskEditorMenu();
    }
    
    private async Task ClientSelected(string value)
    {
        // A new client drops the chosen project, which belonged to the old client: going from
        // client "A" to "B" clears ProjectId, while selecting "A" again keeps it.
        if (_taskModel.ClientId != value) _taskModel.ProjectId = null;
        _taskModel.ClientId = value;
        _projects = await ProjectService.GetSelectorByClientId(value);
        if (_projects is not null)
        {
            // enable project select
            _projectSelectEnabled = true;
        }
        else
        {
            // disable project select and clear value
            _projectSelectEnabled = false;
            _taskModel.ProjectId = null;
        }
    }

    /// <summary>
    /// Attached to each EditContext that LoadDataAsync creates.
    /// </summary>
    private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        _formIsDirty = true;
    }
    
    private async Task LoadClientsSelectors()
    {
        _clients = await ClientService.GetSelector();
    }

    private async Task LoadTaskStatusSelector()
    {
        _taskStatuses = await EmployeeTaskService.GetTaskStatusSelectors();
    }

    private async Task LoadOpenSprintSelector()
    {
        _sprints = await SprintService.GetOpenSprintSelectors(null, 0);
    }

    // A billable needs a QuickBooks term and item.
    private async Task LoadQbSelectors()
    {
        _qbTerms = await QuickbooksService.GetTermsSelectors(false);
        _qbItems = await QuickbooksService.GetItemsSelectors(false);
    }

    private void BuildTaskEditorMenu()
    {
        // Builds three toolbar groups: bold, italic and underline; ordered and unordered lists;
        // then link and unlink. Inserting at 0, 1 and 2 into the empty list keeps them in that
        // order.
        _taskEditorCustomTools = new List<IEditorTool>();
        var undoRedoGroup = new EditorButtonGroup(new Bold(), new Italic(), new Underline());
        _taskEditorCustomTools.Insert(0, undoRedoGroup);

        var listsGroup = new EditorButtonGroup(new OrderedList(), new UnorderedList());
        _taskEditorCustomTools.Insert(1, listsGroup);
        
        var linkGroup = new EditorButtonGroup(new CreateLink(), new Unlink());
        _taskEditorCustomTools.Insert(2, linkGroup);
    }
    
    public async Task AddEditAsync(string? taskId = null)
    {
        // Clear errors from a previous run
        _additionalErrors.Clear();
        // Setting the model to null makes the body show the loader until LoadDataAsync replaces
        // it (and, at the first opening, builds the EditContext the form needs, which a render
        // while the selectors still load would otherwise meet as null), so data from the previous
        // task never flashes.
        _taskModel = null;
        // Reopening the panel always starts on the details tab.
        _persistentTabId = "details";
        _formIsDirty = false;

        // display the offcanvas
        await _offcanvas.ShowAsync();

        // load the data
        await LoadDataAsync(taskId);
    }

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }

    private async Task HandleCloseClick  ()
    {
        // A clean form hides at once. A dirty form asks first, and answering No leaves the panel
        // open with the edits still there.
        if(_formIsDirty)
        {
            var result = await MessageBox.ShowAsync("Story has changed", "You have made unsaved changes to this story. Are you sure you wish to discard the changes?", 
                MessageBoxButtons.YesNo);

            if (result == MessageBoxButtons.Yes)
            {
                await _offcanvas.HideAsync();
            }
        }
        else
        {
            await _offcanvas.HideAsync();
        }
    }
    
    /// <summary>Load the data for the Employee Task Edit Offcanvas</summary>
    /// <param name="taskId"> A parameter to determine whether the call is made from an existing 
    /// record (edit) or a new record (add) and to retrieve the task record as such.</param>
    protected async Task LoadDataAsync(string? taskId = null)
    {
        // If a taskId is given but the service returns null, the panel falls back to a blank model
        // with the fixed default status id while IsNew stays false, so a later Save calls
        // UpdateEmployeeTask.
        IsNew = taskId == null;
        // if new, set the default status
        _taskModel = taskId != null ? (await EmployeeTaskService.GetEmployeeTaskEditModelById(taskId)) ?? new EmployeeTaskEditModel() {TaskStatusId = "30622049-c77b-4c27-80d7-53bb6f6c0a68"} : new EmployeeTaskEditModel(){TaskStatusId = "30622049-c77b-4c27-80d7-53bb6f6c0a68"};

        // The stored title only changes when the loaded task has a name.
        if (!string.IsNullOrEmpty(_taskModel.Name))
        {
            Title = _taskModel.Name;
        }

        // The previous task's billables and projects are cleared first so they are not shown for
        // this task.
        _billables = null;
        _projects = null;
        _projectSelectEnabled = false;

        // Because the model already holds this ClientId, ClientSelected keeps the loaded ProjectId
        // and only fetches the client's projects.
        if (_taskModel.ClientId is not null)
        {
            await ClientSelected(_taskModel.ClientId); //triggers loading of projects
        }

        // The billable editor is seeded only for existing tasks, since a billable needs an
        // EmployeeTaskId; a new task gets one after its first successful Save.
        if (taskId != null)
        {
            _billableEditModel = new BillableEditModel() {EmployeeTaskId = taskId, Name = _taskModel.Name, ClientId = _taskModel.ClientId, ProjectId = _taskModel.ProjectId, IsPaid = false};
            await LoadBillables(taskId);
        }

        // The EditContext is built last, over the final model, so field changes are tracked on the
        // object the form actually edits.
        EditContext = new EditContext(_taskModel);
        EditContext.OnFieldChanged += EditContext_OnFieldChanged;

        StateHasChanged();
    }
    
    private async Task SaveAndClose()
    {
        // EditContext stays null until the first LoadDataAsync finishes, so an early click does
        // nothing.
        if (EditContext == null) return;
        
        if (EditContext.Validate())
        {
            await Save();
            // The panel stays open when Save got an error response, so the errors in
            // _additionalErrors are shown.
            if (_additionalErrors.Count == 0) await _offcanvas.HideAsync();
        }
    }
    
    private async Task Save()
    {
        if (_taskModel == null) return;
        _additionalErrors.Clear();
        
        HttpResponseMessage response;

        if (IsNew)
        {
            //Add
            response = await EmployeeTaskService.CreateEmployeeTask(_taskModel);
        }
        else
        {
            response = await EmployeeTaskService.UpdateEmployeeTask(_taskModel);
        }

        // Only 200 OK counts as success; any other status goes to the error branch, which reads
        // the body as a JSON dictionary of field names to message lists.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            var task = await response.Content.ReadFromJsonAsync<EmployeeTask>();
            if (task is not null)
            {
                // The model is reloaded from the server, so after a create it carries the server's
                // Id for later updates and billables; it may come back null if the lookup fails.
                _taskModel = await EmployeeTaskService.GetEmployeeTaskEditModelById(task.Id);
                // Like the other places that build a billable model, this one carries the
                // ClientId and ProjectId.
                _billableEditModel =  new BillableEditModel() {EmployeeTaskId = task.Id, Name = task.Name, ClientId = _taskModel?.ClientId, ProjectId = _taskModel?.ProjectId, IsPaid = false};
                // The old value is kept before IsNew is cleared, so the message can still say
                // whether the task was added or updated.
                var wasNew = IsNew;
                IsNew = false;
                _formIsDirty = false;

                // refresh the parent grid
                await TaskSaved.InvokeAsync(task);

                MessengerService.AddInformation(wasNew ? "Task added successfully" : "Task updated successfully");
            }
        }
        else
        {
            // Message lists from all keys are flattened into one list and the keys are dropped:
            // {"Name":["Required"],"ClientId":["Invalid"]} gives two entries.
            var errors = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            //Add each error to the list of errors to display in the edit form
            if (errors is not null)
            {
                foreach (var error in errors)
                {
                    _additionalErrors.AddRange(error.Value);
                }
            }
        }
    }
    
    /// <summary>Delete an existing task</summary>
    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();
        // Nothing is deleted or cleared beyond the error list if the user declines.
        if (await MessageBox.ConfirmAsync("Delete Task", $"Are you sure you want to delete task {_taskModel.Name}?"))
        {
            // Call delete
            var apiResponse = await EmployeeTaskService.Delete(_taskModel.Id);
            // Unlike Save, any success status code counts here.
            if (apiResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                // close the offcanvas form
                await _offcanvas.HideAsync();
                // refresh the tasklist by firing the TaskSaved event
                await TaskSaved.InvokeAsync();
            }
            else
            {
                // Errors such as cannot delete because billables exist
                _additionalErrors = apiResponse.AdditionalErrors;
            }
        }
    }

    private async Task LoadBillables(string taskId)
    {
        _billables = await BillablesService.GetBillableViewModelsByTaskId(taskId);
    }

    private async Task InvalidSubmit()
    {
        _ = _billableEditModel?.Name;
    }

    public async Task AddBillable()
    {
        // The model is null for a task that has not been saved yet, so nothing is sent.
        if (_billableEditModel is null) return;
        
        HttpResponseMessage response;

        // A null BillableId means the editor holds a new billable; an id loaded by
        // LoadEditBillable means an update.
        if (_billableEditModel.BillableId is null)
        {
            //New
            response = await BillablesService.CreateBillable(_billableEditModel);
        }
        else
        {
            response = await BillablesService.UpdateBillable(_billableEditModel);
        }

        // On failure the editor keeps its model, so the user's input stays; no message is shown.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            await LoadBillables(_taskModel.Id);
            // After a save, the list is reloaded and the editor is reset to a blank billable for
            // the same task.
            _billableEditModel = new BillableEditModel() {EmployeeTaskId = _taskModel.Id, Name = _taskModel.Name, ClientId = _taskModel.ClientId, ProjectId = _taskModel.ProjectId, IsPaid = false};
            MessengerService.AddInformation("Billable saved successfully");
        }
    }

    public async Task LoadEditBillable(string billableId)
    {
        // An existing billable is loaded into the same editor used for new ones, and the render
        // shows it at once.
        _billableEditModel = await BillablesService.GetBillableEditModelById(billableId);
        _newBillableExpandedItemId = "new";
        StateHasChanged();
    }

    public async Task CancelEditBillable()
    {
        // Discards the edit by replacing the model with a blank billable seeded from the task.
        _billableEditModel = new BillableEditModel() {EmployeeTaskId = _taskModel.Id, Name = _taskModel.Name, ClientId = _taskModel.ClientId, ProjectId = _taskModel.ProjectId, IsPaid = false};
        _newBillableExpandedItemId = null;
        StateHasChanged();
    }

    
}
