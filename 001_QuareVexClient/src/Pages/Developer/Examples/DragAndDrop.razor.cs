/*
 * Renders an authorized task board page that loads tasks, users and statuses in parallel, shows
 * one drag-and-drop column per selected status, and keeps several browsers in step over a SignalR
 * hub. Creating, editing or dropping a task sends the change through TaskService, and on an OK
 * reply broadcasts the task id with "SendTaskUpdate". Incoming "TaskUpdateReceived" messages
 * refetch that task and replace it in the shared _taskModels list, which every column filters on
 * each render. The render tree is built by hand, and the two modal references are captured during
 * rendering, so ShowAsync and HideAsync only work once the first render has happened. DisposeAsync
 * closes the hub connection when the page goes away.
 */
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Plk.Blazor.DragDrop;
using QuareVex.Client.Components.Examples;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Examples;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Models.Examples;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Developer.Examples;

/// <summary>
/// Needs an authenticated user, and uses the nested render mode attribute below, so the page runs
/// only in the browser with no server prerender pass.
/// </summary>
[Authorize]
[DragAndDrop.InteractiveWebAssemblyNoPrerender]
[Layout(typeof(MainLayout))]
[Route("/developer/examples/draganddrop")]
public class DragAndDrop : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Used only to turn the hub path into an absolute URL against the app's base address.
    /// </summary>
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private Services.Api.Users.UserService UserService { get; set; } = default!;

    [Inject]
    private EX_TaskService TaskService { get; set; } = default!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = default!;

    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;

    /// <summary>
    /// The new-task form binds to this object; ShowNewTaskModal swaps in a fresh instance so values
    /// typed before don't carry over.
    /// </summary>
    private EX_TaskModel _newTaskModel = new();

    /// <summary>
    /// Null until LoadTasks returns, and the board shows a loader while it is null; create, edit
    /// and SignalR updates change this one list in place.
    /// </summary>
    private List<EX_TaskModel>? _taskModels { get; set; }
    /// <summary>
    /// Options for the "Assign To" selects; the `as` cast in LoadUserItems leaves it null if the
    /// selector result is not a List, and the selects then show their NullDataText.
    /// </summary>
    private List<DropdownItem>? _userItems;
    /// <summary>
    /// Drives both the board columns and the status selects, in the order given, since AutoSort is
    /// off in both.
    /// </summary>
    private List<DropdownItem>? _taskStatusItems;
    /// <summary>
    /// Values of the statuses picked in the toolbar multi-select; a column is drawn only for a
    /// status whose Value is in this list.
    /// </summary>
    private List<string>? _taskStatusIdsToDisplay;
    /// <summary>
    /// A separate copy of the task being edited, so typing in the form does not change the card on
    /// the board until the server answers.
    /// </summary>
    private EX_TaskEditModel? _editTaskModel;
    /// <summary>
    /// Filled by AddComponentReferenceCapture while the modals render; null before the first
    /// render.
    /// </summary>
    private HxModal newTaskModal = default!;
    private HxModal editTaskModal = default!;

    private async Task ShowNewTaskModal()
    {
        // A new instance also gives the EditForm a new Model, so it builds a fresh EditContext and
        // earlier validation messages disappear.
        _newTaskModel = new EX_TaskModel();
        await newTaskModal.ShowAsync();
    }

    private async Task CreateTask()
    {
        // Runs from the form's OnValidSubmit, so the DataAnnotations checks have already passed.
        var result = await TaskService.CreateTask(_newTaskModel);
        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Task created successfully");
            // The task read back from the reply is what goes on the board, not _newTaskModel, so
            // the list holds the server's values, such as the Id that later lookups match on.
            var updatedTask = result.Content.ReadFromJsonAsync<EX_TaskModel>().Result;

            if (updatedTask != null)
            {
                _taskModels?.Add(updatedTask);

                StateHasChanged();

                // Other clients are told only while the connection is up; when it is reconnecting
                // or down, no broadcast is sent and nothing retries it later.
                if (_hubConnection.State == HubConnectionState.Connected)
                {
                    await _hubConnection.SendAsync("SendTaskUpdate", updatedTask.Id);
                }
            }
        }
        else
        {
            MessengerService.AddError("Task creation failed");
        }

        // The modal closes on success and on failure; on failure the typed values stay in
        // _newTaskModel until ShowNewTaskModal resets them.
        await newTaskModal.HideAsync();
    }

    private async Task ShowEditTaskModal(EX_TaskModel model)
    {
        // Copies the displayed task field by field and always sets IsActive to true.
        _editTaskModel = new EX_TaskEditModel
        {
            StatusId = model.StatusId,
            Id = model.Id,
            IsActive = true,
            Name = model.Name,
            Description = model.Description,
            AssignedToId = model.AssignedToId,
            DueDate = model.DueDate,
        };

        await editTaskModal.ShowAsync();
    }

    private async Task EditTask()
    {
        // Guards against a submit before any task was chosen for editing.
        if (_editTaskModel == null) return;

        var result = await TaskService.EditTask(_editTaskModel);
        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Task edited successfully");

            var editedTask = result.Content.ReadFromJsonAsync<EX_TaskModel>().Result;

            if (editedTask != null)
            {
                // The old entry is removed and the reply is added at the end, so the task moves to
                // the bottom of its column; with A, B, C in a column and B edited, the column
                // reads A, C, B.
                var task = _taskModels?.FirstOrDefault(x => x.Id == editedTask.Id);

                // When the edited task is no longer in the local list, the reply is not added and
                // no broadcast goes out, though the view still re-renders.
                if (task != null)
                {
                    _taskModels?.Remove(task);
                    _taskModels?.Add(editedTask);

                    if (_hubConnection.State == HubConnectionState.Connected)
                    {
                        await _hubConnection.SendAsync("SendTaskUpdate", editedTask.Id);
                    }
                }

                StateHasChanged();
            }
        }
        else
        {
            MessengerService.AddError("Task edit failed");
        }

        await editTaskModal.HideAsync();
    }

    /// <summary>
    /// Assigned in BuildSignalRConnection during OnInitializedAsync; every send checks its State
    /// first.
    /// </summary>
    private HubConnection _hubConnection;

    protected override async Task OnInitializedAsync()
    {
        // The four loads run at the same time; while they are pending, the page renders with its
        // loaders and renders again once OnInitializedAsync completes. If any load throws, WhenAll
        // rethrows after all four have finished.
        await Task.WhenAll(
            LoadTasks(),
            LoadUserItems(),
            LoadTaskStatusItems(),
            BuildSignalRConnection()
        );

        await base.OnInitializedAsync();
    }

    private async Task BuildSignalRConnection()
    {
        // WithAutomaticReconnect uses the client's default retry delays and stops trying after the
        // last one.
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/examplehub"), options =>
            {
                options.HttpMessageHandlerFactory = innerHandler => new IncludeRequestCredentialsMessageHandler
                {
                    InnerHandler = innerHandler
                };
            })
            .WithAutomaticReconnect()
            .Build();

        // The handler is registered before StartAsync, so messages that arrive as soon as the
        // connection opens are not missed.
        _hubConnection.On<string>("TaskUpdateReceived", HandleSignalRUpdate);
        // The client pings the server every 10 seconds.
        _hubConnection.KeepAliveInterval = TimeSpan.FromSeconds(10);
        await _hubConnection.StartAsync();
    }
    // Method to handle updates to any specific data managed by TaskService
    private async Task HandleSignalRUpdate(string taskId)
    {
        // Only the id comes over the hub; the full task is fetched again from TaskService, and a
        // null result leaves the board as it was.
        Console.WriteLine("SignalR update received for task " + taskId);

        var task = await TaskService.GetTask(taskId);
        
        if (task != null)
        {
            // Replaces the existing entry or adds a task this client has not seen; either way the
            // task ends up last in its column.
            var existingTask = _taskModels?.FirstOrDefault(x => x.Id == task.Id);

            if (existingTask != null)
            {
                _taskModels?.Remove(existingTask);
            }
            // When _taskModels is still null, the null-conditional makes this a no-op, yet the
            // message below is still shown.
            _taskModels?.Add(task);
        
            StateHasChanged();
        
            MessengerService.AddInformation("Task " + task.Name + " updated by another user. Your view has been refreshed.");
        }
    }

    private async Task LoadTasks()
    {
        _taskModels = await TaskService.GetTasks();
    }

    private async Task LoadUserItems()
    {
        var items = await GetUserItems();
        // `as` gives null, not an exception, when the returned sequence is not a
        // List<DropdownItem>.
        _userItems = items as List<DropdownItem>;
    }

    private async Task LoadTaskStatusItems()
    {
        var items = await GetTaskStatusItems();
        _taskStatusItems = items as List<DropdownItem>;
        // Every status starts out visible; statuses with Values "1", "2" and "3" give ["1", "2",
        // "3"] and three columns.
        _taskStatusIdsToDisplay = new List<string>();
        _taskStatusItems?.ForEach(x => _taskStatusIdsToDisplay?.Add(x.Value!));
    }

    /// <summary>
    /// Builds a new list each time it is called, so the column shows a snapshot of _taskModels
    /// taken at render time.
    /// </summary>
    private List<EX_TaskModel> FilterItems(string taskStatusName)
    {
        if (_taskModels == null)
        {
            return new List<EX_TaskModel>();
        }
        // Case-insensitive containment, not equality: a column named "Review" also collects tasks
        // whose StatusName is "In Review".
        return _taskModels.Where(x => x.StatusName.ToLower().Contains(taskStatusName.ToLower())).ToList();
    }

    private async Task<IEnumerable<DropdownItem>> GetUserItems()
    {
        return await UserService.GetSelector();
    }

    private async Task<IEnumerable<DropdownItem>> GetTaskStatusItems()
    {
        return await TaskService.GetStatusSelectorAsync();
    }

    private async Task HandleTaskDrop(EX_TaskModel model, string status)
    {
        // Only the Id and the new StatusId are sent, not the whole task.
        EX_TaskUpdateModel updateModel = new(){Id = model.Id};
        // Changes the board's own task object before the request, so on the next render the card
        // is filtered into the target column; the reply does not change this object.
        model = UpdateModelStatus(status, model);
        updateModel.StatusId = model.StatusId;

        // When no status matched the column name, the request still goes out carrying the task's
        // unchanged StatusId.
        var result = await TaskService.UpdateTask(updateModel);
        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Task updated successfully");

            if (_hubConnection.State == HubConnectionState.Connected)
            {
                await _hubConnection.SendAsync("SendTaskUpdate", model.Id);
            }
        }
        else
        {
            MessengerService.AddError("Task update failed");
        }
    }

    /// <summary>
    /// Looks the status up by Name, because the drop handler passes the column's Name, then copies
    /// its Value and Name onto the passed object and returns that same object.
    /// </summary>
    private EX_TaskModel UpdateModelStatus(string status, EX_TaskModel model)
    {
        if (_taskStatusItems == null)
        {
            return model;
        }

        var newStatus = _taskStatusItems.FirstOrDefault(x => x.Name == status);

        // Leaves the task as it is when no status has that Name.
        if (newStatus.Value == null)
        {
            return model;
        }

        model.StatusId = newStatus.Value;
        model.StatusName = newStatus.Name;
        return model;
    }

    public async ValueTask DisposeAsync()
    {
        // The null check covers disposal before BuildSignalRConnection has assigned the
        // connection.
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer's diff can match frames between renders;
    /// the helpers below reuse their own ranges on every call. Both modals are rendered on every
    /// pass, which keeps their captured references set.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<EnvironmentPageTitle>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(4, "Drag and Drop - ");
                title.AddContent(5, "Spark");
            }));
            content.CloseComponent();

            RenderBreadcrumb(content);
            RenderToolbar(content);
            RenderBoard(content);
            RenderNewTaskModal(content);
            RenderEditTaskModal(content);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The last breadcrumb has no Href and is marked Active, so it is shown as the current page,
    /// not as a link.
    /// </summary>
    private void RenderBreadcrumb(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(14);
        builder.AddAttribute(15, "Divider", ">");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<HxBreadcrumbItem>(17);
            items.AddAttribute(18, "Href", "/developer");
            items.AddAttribute(19, "Text", "Developer");
            items.CloseComponent();
            items.OpenComponent<HxBreadcrumbItem>(20);
            items.AddAttribute(21, "Href", "/developer/examples");
            items.AddAttribute(22, "Text", "Examples");
            items.CloseComponent();
            items.OpenComponent<HxBreadcrumbItem>(23);
            items.AddAttribute(24, "Text", "Drag and Drop");
            items.AddAttribute(25, "Active", true);
            items.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A status multi-select on the left and a "New Task" button on the right, side by side in one
    /// row.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "row");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "col-md-4");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(34);
        builder.AddAttribute(35, "Data", (IEnumerable<DropdownItem>?)_taskStatusItems);
        builder.AddAttribute(36, "AutoSort", false);
        builder.AddAttribute(37, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(38, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value!));
        builder.AddAttribute(39, "EmptyText", "-view statuses-");
        builder.AddAttribute(40, "NullDataText", "Loading statuses...");
        // Value, ValueChanged and ValueExpression together do the job of @bind-Value in markup.
        builder.AddAttribute(41, "Value", _taskStatusIdsToDisplay);
        // The callback targets this component, so after it replaces the list the page re-renders
        // and columns appear or disappear.
        builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _taskStatusIdsToDisplay = value));
        builder.AddAttribute(43, "ValueExpression", (Expression<Func<List<string>>>)(() => _taskStatusIdsToDisplay!));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "col-md-8");
        builder.AddAttribute(46, "style", "text-align: right;");
        builder.OpenComponent<HxButton>(47);
        builder.AddAttribute(48, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowNewTaskModal));
        builder.AddAttribute(50, "Text", "New Task");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderBoard(RenderTreeBuilder builder)
    {
        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "row");
        builder.AddAttribute(57, "style", "overflow-x: auto; margin-top: 20px;");

        // All three lists must be loaded before the grid is built; until then a loader is shown.
        if (_taskModels != null && _taskStatusItems != null && _taskStatusIdsToDisplay != null)
        {
            builder.OpenComponent<TelerikGridLayout>(58);
            builder.AddAttribute(59, "RowSpacing", "6px");
            builder.AddAttribute(60, "ColumnSpacing", "10px");
            builder.AddAttribute(61, "Class", "grid-layout");
            builder.AddAttribute(62, "GridLayoutRows", (RenderFragment)(rows =>
            {
                rows.OpenComponent<GridLayoutRow>(63);
                rows.CloseComponent();
            }));
            builder.AddAttribute(64, "GridLayoutColumns", (RenderFragment)(columns =>
            {
                // Uses the same filter as the items below, so there is one 400px column for each
                // card.
                foreach (var status in _taskStatusItems.Where(x => _taskStatusIdsToDisplay.Contains(x.Value!)))
                {
                    columns.OpenComponent<GridLayoutColumn>(65);
                    columns.AddAttribute(66, "Width", "400px");
                    columns.CloseComponent();
                }
            }));
            builder.AddAttribute(67, "GridLayoutItems", (RenderFragment)(items =>
            {
                // The foreach variable is new on each pass, so each card's closures keep their own
                // status.
                foreach (var status in _taskStatusItems.Where(x => _taskStatusIdsToDisplay.Contains(x.Value!)))
                {
                    items.OpenComponent<GridLayoutItem>(68);
                    items.AddAttribute(69, "Row", (int?)0);
                    items.AddAttribute(70, "ChildContent", (RenderFragment)(item => RenderStatusCard(item, status)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<TelerikLoaderContainer>(71);
            builder.AddAttribute(72, "LoaderPosition", LoaderPosition.Top);
            builder.AddAttribute(73, "Text", "Loading Tasks...");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Card and body heights are set from the viewport height so every column scrolls on its own.
    /// </summary>
    private void RenderStatusCard(RenderTreeBuilder builder, DropdownItem status)
    {
        builder.OpenComponent<HxCard>(75);
        builder.AddAttribute(76, "style", "height: calc(100vh - 190px)");
        builder.AddAttribute(77, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(78, "h5");
            header.AddContent(79, status.Name);
            header.CloseElement();
        }));
        builder.AddAttribute(80, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(81, "div");
            body.AddAttribute(82, "style", "height: calc(100vh - 272px);overflow-y: auto;");
            body.OpenComponent<Dropzone<EX_TaskModel>>(83);
            // The Dropzone gets a fresh list from FilterItems, so after each render the column's
            // contents follow the StatusName of the tasks in _taskModels; a drop lasts because
            // HandleTaskDrop changes that StatusName.
            body.AddAttribute(84, "Items", (IList<EX_TaskModel>)FilterItems(status.Name));
            // The column's Name, not its Value, is passed, and UpdateModelStatus looks the status
            // up by it.
            body.AddAttribute(85, "OnItemDrop", EventCallback.Factory.Create<EX_TaskModel>(this, droppedTask => HandleTaskDrop(droppedTask, status.Name)));
            body.AddAttribute(86, "Class", "h-100");
            body.AddAttribute(87, "ChildContent", (RenderFragment<EX_TaskModel>)(context => task =>
            {
                task.OpenComponent<TaskComponent>(88);
                task.AddAttribute(89, "ExTaskModel", context);
                // Passes the task object rendered in this card, which ShowEditTaskModal copies.
                task.AddAttribute(90, "OnEditClick", EventCallback.Factory.Create(this, () => ShowEditTaskModal(context)));
                task.CloseComponent();
            }));
            body.CloseComponent();
            body.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderNewTaskModal(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxModal>(100);
        builder.AddAttribute(101, "Title", "New Task");
        builder.AddAttribute(102, "Centered", (bool?)true);
        builder.AddAttribute(103, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<EditForm>(104);
            // Reads the field at each render, so the instance ShowNewTaskModal set is the one the
            // form edits.
            body.AddAttribute(105, "Model", _newTaskModel);
            body.AddAttribute(106, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CreateTask));
            body.AddAttribute(107, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(108);
                form.CloseComponent();

                OpenRow(form);
                OpenColumn(form, "col-md");
                // The value, setter and expression all point at the same property, so validation
                // messages attach to that field.
                AddTextField<HxInputText>(form, "Task Name", _newTaskModel.Name, value => _newTaskModel.Name = value, () => _newTaskModel.Name);
                form.CloseElement();
                form.CloseElement();

                OpenRow(form);
                OpenColumn(form, "col-md");
                AddTextField<HxInputTextArea>(form, "Description", _newTaskModel.Description, value => _newTaskModel.Description = value, () => _newTaskModel.Description);
                form.CloseElement();
                form.CloseElement();

                OpenRow(form);
                OpenColumn(form, "col-md-4");
                AddDateField(form, "Due Date", _newTaskModel.DueDate, value => _newTaskModel.DueDate = value, () => _newTaskModel.DueDate);
                form.CloseElement();
                OpenColumn(form, "col-md-4");
                AddSelectField(form, "Assign To", _userItems, "Users...", "Loading users...", _newTaskModel.AssignedToId, value => _newTaskModel.AssignedToId = value, () => _newTaskModel.AssignedToId);
                form.CloseElement();
                OpenColumn(form, "col-md-4");
                AddSelectField(form, "Status", _taskStatusItems, "Status...", "Loading statuses...", _newTaskModel.StatusId, value => _newTaskModel.StatusId = value, () => _newTaskModel.StatusId);
                form.CloseElement();
                form.CloseElement();

                // Cancel only hides the modal; the model is reset the next time ShowNewTaskModal
                // runs.
                AddFormButtons(form, "Create Task", () => newTaskModal.HideAsync());
            }));
            body.CloseComponent();
        }));
        // Stores the modal instance so ShowNewTaskModal, CreateTask and Cancel can open and close
        // it.
        builder.AddComponentReferenceCapture(109, value => newTaskModal = (HxModal)value);
        builder.CloseComponent();
    }

    private void RenderEditTaskModal(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxModal>(110);
        builder.AddAttribute(111, "Title", "Edit Task");
        builder.AddAttribute(112, "Centered", (bool?)true);
        builder.AddAttribute(113, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenComponent<EditForm>(114);
            body.AddAttribute(115, "Model", _editTaskModel);
            body.AddAttribute(116, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, EditTask));
            body.AddAttribute(117, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(118);
                form.CloseComponent();

                OpenRow(form);
                OpenColumn(form, "col-md");
                // The ! operators assume the body is not built before ShowEditTaskModal has set
                // _editTaskModel, which it does before calling ShowAsync.
                AddTextField<HxInputText>(form, "Task Name", _editTaskModel!.Name, value => _editTaskModel!.Name = value, () => _editTaskModel!.Name);
                form.CloseElement();
                form.CloseElement();

                OpenRow(form);
                OpenColumn(form, "col-md");
                AddTextField<HxInputTextArea>(form, "Description", _editTaskModel!.Description, value => _editTaskModel!.Description = value, () => _editTaskModel!.Description);
                form.CloseElement();
                form.CloseElement();

                OpenRow(form);
                OpenColumn(form, "col-md-4");
                AddDateField(form, "Due Date", _editTaskModel!.DueDate, value => _editTaskModel!.DueDate = value, () => _editTaskModel!.DueDate);
                form.CloseElement();
                OpenColumn(form, "col-md-4");
                AddSelectField(form, "Assign To", _userItems, "Users...", "Loading users...", _editTaskModel!.AssignedToId, value => _editTaskModel!.AssignedToId = value, () => _editTaskModel!.AssignedToId);
                form.CloseElement();
                OpenColumn(form, "col-md-4");
                AddSelectField(form, "Status", _taskStatusItems, "Status...", "Loading statuses...", _editTaskModel!.StatusId, value => _editTaskModel!.StatusId = value, () => _editTaskModel!.StatusId);
                form.CloseElement();
                form.CloseElement();

                // Cancel throws away the edits by closing the modal; the board's task was never
                // changed.
                AddFormButtons(form, "Save Task", () => editTaskModal.HideAsync());
            }));
            body.CloseComponent();
        }));
        // Stores the modal instance used by ShowEditTaskModal, EditTask and Cancel.
        builder.AddComponentReferenceCapture(119, value => editTaskModal = (HxModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens an element and leaves it open; the caller must call CloseElement once for each OpenRow
    /// or OpenColumn.
    /// </summary>
    private static void OpenRow(RenderTreeBuilder builder)
    {
        builder.OpenElement(130, "div");
        builder.AddAttribute(131, "class", "row");
    }

    private static void OpenColumn(RenderTreeBuilder builder, string cssClass)
    {
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", cssClass);
    }

    /// <summary>
    /// TComponent must accept Label, Value, ValueChanged and ValueExpression parameters of type
    /// string, or setting its parameters throws during rendering.
    /// </summary>
    private void AddTextField<TComponent>(RenderTreeBuilder builder, string label, string? value, Action<string> onChange, Expression<Func<string>> valueExpression)
        where TComponent : IComponent
    {
        builder.OpenComponent<TComponent>(140);
        builder.AddAttribute(141, "Label", label);
        builder.AddAttribute(142, "Value", value);
        builder.AddAttribute(143, "ValueChanged", EventCallback.Factory.Create(this, onChange));
        builder.AddAttribute(144, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// The field is bound as a nullable DateTime, so it can be left empty.
    /// </summary>
    private void AddDateField(RenderTreeBuilder builder, string label, DateTime? value, Action<DateTime?> onChange, Expression<Func<DateTime?>> valueExpression)
    {
        builder.OpenComponent<HxInputDate<DateTime?>>(150);
        builder.AddAttribute(151, "Label", label);
        builder.AddAttribute(152, "Value", value);
        builder.AddAttribute(153, "ValueChanged", EventCallback.Factory.Create(this, onChange));
        builder.AddAttribute(154, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Nullable adds an empty choice labelled nullText, and nullDataText is shown while data is
    /// still null.
    /// </summary>
    private void AddSelectField(RenderTreeBuilder builder, string label, List<DropdownItem>? data, string nullText, string nullDataText,
        string? value, Action<string> onChange, Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<HxSelect<string, DropdownItem>>(160);
        builder.AddAttribute(161, "Label", label);
        builder.AddAttribute(162, "Data", (IEnumerable<DropdownItem>?)data);
        builder.AddAttribute(163, "AutoSort", false);
        builder.AddAttribute(164, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(165, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value!));
        builder.AddAttribute(166, "Nullable", (bool?)true);
        builder.AddAttribute(167, "NullText", nullText);
        builder.AddAttribute(168, "NullDataText", nullDataText);
        builder.AddAttribute(169, "Value", value);
        builder.AddAttribute(170, "ValueChanged", EventCallback.Factory.Create(this, onChange));
        builder.AddAttribute(171, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Cancel is a plain button that calls onCancel; HxSubmit submits the enclosing EditForm, so
    /// OnValidSubmit runs only when validation passes.
    /// </summary>
    private void AddFormButtons(RenderTreeBuilder builder, string submitText, Func<Task> onCancel)
    {
        builder.OpenElement(180, "div");
        builder.AddAttribute(181, "class", "row");
        builder.OpenElement(182, "div");
        builder.AddAttribute(183, "class", "col-md");
        builder.AddAttribute(184, "style", "text-align: right;");

        builder.OpenComponent<HxButton>(185);
        builder.AddAttribute(186, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(187, "Text", "Cancel");
        builder.AddAttribute(188, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onCancel));
        builder.CloseComponent();

        // Adds the same whitespace between the two buttons that markup with a line break would
        // give.
        builder.AddMarkupContent(189, "\r\n");

        builder.OpenComponent<HxSubmit>(190);
        builder.AddAttribute(191, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(192, "Text", submitText);
        builder.AddAttribute(193, "style", "margin-left=6px;");
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Used as [DragAndDrop.InteractiveWebAssemblyNoPrerender] on the page: interactive WebAssembly
    /// with prerender switched off, so OnInitializedAsync and the hub connection run only once, in
    /// the browser.
    /// </summary>
    private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
