/*
 * Shows a filterable, pageable grid of employee tasks, with a card header button for new tasks,
 * and only to users who meet the "Company User" policy. On init it loads client, status and
 * open-sprint options for three multi-selects at the same time. The grid fetches its rows through
 * ReadItems. On the first read, ReadItems takes the saved filter from EmployeeTaskService, or the
 * default statuses if none is saved. Changing search text, clients, statuses or sprints goes
 * through a filter property setter. That setter writes into the shared Filter model, saves it and
 * rebinds the grid, which calls ReadItems again. Editing and deleting go through an offcanvas and
 * a modal captured at render time, and both rebind the grid when they finish.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.EmployeeTasks;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Tasks
{
    /// <summary>
    /// Routed page at /tasks inside MainLayout. It renders interactively in WebAssembly with
    /// prerendering off, so OnInitializedAsync and the service calls run only in the browser.
    /// </summary>
    [Layout(typeof(MainLayout))]
    [Route("/tasks")]
    [RenderModeInteractiveWebAssembly(prerender: false)]
    public class Index : ComponentBase
    {
        // Task status ids
        private const string ToDoStatusId = "df822650-abe2-44ba-bed2-73fdcd520047";
        private const string InProgressStatusId = "bd62e751-50a3-40d1-96cb-5c79cce5a5a3";
        private const string StuckStatusId = "cc634bb4-be1a-4646-a492-833a1ea5db5c";
        private const string CodeReviewStatusId = "30622049-c77b-4c27-80d7-53bb6f6c0a68";
        /// <summary>
        /// DoneStatusId is the only status left out of SetDefaultFilters. It is also the status
        /// that keeps a past due date from turning red in BuildDueDate.
        /// </summary>
        private const string DoneStatusId = "00de5e9d-fee7-4df8-bc84-29c0ab2b22b8";

        /// <summary>
        /// Injected as raw markup at the top of the authorized content. custom-ellipsis truncates
        /// one-line cells, and the Name column's div uses it. The three sc-grid-row classes give
        /// rows a success, late or impediment background with !important so it wins over the grid's
        /// own row styling.
        /// </summary>
        private const string GridStyles = @"<style>
                div.custom-ellipsis,
                /* OnCellRender */
                .k-grid td.custom-ellipsis,
                /* OnRowRender */
                .k-grid tr.custom-ellipsis .k-table-td {
                    overflow: hidden;
                    text-overflow: ellipsis;
                    white-space: nowrap;
                }
                .sc-grid-row-success {
                    background-color: #d1e7dd !important;
                    --bs-bg-opacity: 1
                }

                .sc-grid-row-late {
                    background-color: #f8d7da !important;
                    --bs-bg-opacity: 1
                }

                .sc-grid-row-impediment {
                    background-color: #fecba1 !important;
                    --bs-bg-opacity: 1
                }
            </style>";

        /// <summary>
        /// SprintService, EmployeeTaskService and ClientService supply the filter options and the
        /// grid rows. EmployeeTaskService also saves and restores the user's filter.
        /// </summary>
        [Inject]
        private SprintService SprintService { get; set; }

        [Inject]
        private EmployeeTaskService EmployeeTaskService { get; set; }

        [Inject]
        private ClientService ClientService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// These three are set by the reference captures in BuildAuthorizedContent and
        /// BuildCardBody, so they stay null until that content has rendered once.
        /// </summary>
        private TelerikGrid<EmployeeTaskViewModel> _grid;
        private EmployeeTaskEditOffcanvas _editOffcanvas;
        private DeleteEmployeeTaskModal _deleteModal;

        // Parameters for DebounceHelper
        private int _minimumChars;
        /// <summary>
        /// Passed with _minimumChars and the current search text to DebounceAsync at the start of
        /// each grid read.
        /// </summary>
        private int _debounceDelay = 300;

        private string _searchText;

        // Filters data
        private List<DropdownItem> _clients;
        /// <summary>
        /// The lists the multi-selects show as selected. They are kept apart from the Filter lists
        /// so that the display can be set or cleared without going through the setters that save
        /// and rebind.
        /// </summary>
        private List<string> _clientIdsToDisplay;

        private List<DropdownItem> _taskStatuses;
        private List<string> _taskStatusIdsToDisplay;

        private List<DropdownItem> _sprints;
        private List<string> _sprintIdsToDisplay;

        private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
        /// <summary>
        /// True until the first read runs to the end. While true, the loader overlay is shown and
        /// ReadItems restores or defaults the filter before querying.
        /// </summary>
        private bool _initialLoad = true;

        /// <summary>
        /// The one filter state the page keeps. The setters below write into it, OnFilter saves it,
        /// and ReadItems copies it into the request model. It is replaced wholesale by a restored
        /// or default filter.
        /// </summary>
        private EmployeeTaskGridFilterModel Filter { get; set; } = new EmployeeTaskGridFilterModel();

        /// <summary>
        /// Load the clients, statuses, and sprints for the filters
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Only the selector options load here. The saved filter is restored later, on the
            // grid's first read, because that is where the grid's data request is at hand.
            await LoadSelectorData();
        }

        /// <summary>
        /// Load data for the selectors
        /// </summary>
        /// <returns></returns>
        private async Task LoadSelectorData()
        {
            // Execute all tasks concurrently
            var clientTask = GetClientSelectors();
            // All three requests are started before any await, so they run at the same time.
            // WhenAll then waits for the slowest, and it throws if any one of them fails.
            var statusSelectorsTask = GetStatusSelectors();
            var sprintSelectorsTask = GetSprintSelectors();

            // Await all tasks to complete
            await Task.WhenAll(clientTask, statusSelectorsTask, sprintSelectorsTask);
        }

        /// <summary>
        /// Get client selectors
        /// </summary>
        /// <returns></returns>
        private async Task GetClientSelectors()
        {
            var result = await ClientService.GetSelector();
            // The result is cast with as, so a collection of any other type leaves _clients null
            // and the client select keeps its null-data text.
            _clients = result as List<DropdownItem>;
        }

        /// <summary>
        /// Get status selectors
        /// </summary>
        /// <returns></returns>
        private async Task GetStatusSelectors()
        {
            // Stays null until the call returns, so the status select shows "Loading..." until
            // then.
            _taskStatuses = await EmployeeTaskService.GetTaskStatusSelectors();
        }

        /// <summary>
        /// Get sprint selectors
        /// </summary>
        /// <returns></returns>
        private async Task GetSprintSelectors()
        {
            // Only open sprints are requested, so the sprint select offers only those.
            _sprints = await SprintService.GetOpenSprintSelectors();
        }

        /// <summary>
        /// Handles the event when the selected clients are changed.
        /// </summary>
        /// <param name="args">The list of new selected client IDs.</param>
        private void SelectedClientsChanged(List<string> args)
        {
            // The display list and Filter.ClientIds end up as the same list instance. Assigning
            // ClientIds also saves the filter and rebinds the grid.
            _clientIdsToDisplay = args;
            ClientIds = args;
        }

        /// <summary>
        /// Handles the event when the selected statuses are changed.
        /// </summary>
        /// <param name="args">The list of new selected status IDs.</param>
        private void SelectedStatusesChanged(List<string> args)
        {
            // Same pattern as clients: the display list is updated, then the StatusIds setter
            // saves the filter and rebinds.
            _taskStatusIdsToDisplay = args;
            StatusIds = args;
        }

        /// <summary>
        /// Handles the event when the selected sprints are changed.
        /// </summary>
        /// <param name="args">The list of new selected sprint IDs.</param>
        private void SelectedSprintsChanged(List<string> args)
        {
            // Same pattern again, for sprints through the SprintIds setter.
            _sprintIdsToDisplay = args;
            SprintIds = args;
        }

        /// <summary>
        /// Read items from the service
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private async Task ReadItems(GridReadEventArgs args)
        {
            // Debounce
            if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
            {
                // When DebounceAsync returns true, this read stops without handing any data to the
                // grid and without clearing _initialLoad, so the loader stays visible until a
                // later read completes.
                return;
            }

            // We only need to load the filters on the first load
            if (_initialLoad && EmployeeTaskService != null)
            {
                // A saved filter is only looked for on the first read. Later reads use the
                // in-memory Filter, which the setters keep saved.
                var filter = await EmployeeTaskService.GetEmployeeTasksFilter();
                if (filter != null)
                {
                    // The restored filter is assigned to the backing model directly rather than
                    // through the property setters. Going through the setters would save the
                    // filter straight back and rebind the grid in the middle of this read.
                    this.Filter = filter;
                    _clientIdsToDisplay = this.Filter.ClientIds;
                    _taskStatusIdsToDisplay = this.Filter.StatusIds;
                    _sprintIdsToDisplay = this.Filter.SprintIds;
                }
                else
                {
                    // No saved filter means a first visit. SetDefaultFilters selects every status
                    // except Done and, like the branch above, bypasses the setters.
                    await SetDefaultFilters();
                }
            }

            // Create the model
            var model = new EmployeeTaskGridFilterModel
            {
                SearchText = SearchText,
                ShowInactive = ShowInactive,
                ClientIds = ClientIds,
                StatusIds = StatusIds,
                SprintIds = SprintIds,
                DataSourceRequest = args.Request
            };

            // Get data
            var result = await EmployeeTaskService.GetEmployeeTasksGridModels(model);

            // Tell telerik the result
            result.ToTelerikDataClientResult(args);

            // Set only after the grid has its data, which hides the loader overlay on the next
            // render.
            _initialLoad = false;
        }

        /// <summary>
        /// Edit the specified task
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private async Task EditTask(EmployeeTaskViewModel task)
        {
            // A click can arrive before the offcanvas reference has been captured, and the cell
            // template may pass a null model, so both are checked.
            if (_editOffcanvas == null || task == null) return;
            await _editOffcanvas.AddEditAsync(task.Id);
        }

        /// <summary>
        /// Delete the specified task
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private async Task DeleteTask(string taskId)
        {
            if (_deleteModal == null) return;
            // The modal only shows a confirmation. The grid refreshes later, through
            // HandleTaskDeleted, when the modal raises TaskDeleted.
            await _deleteModal.Show(taskId);
        }

        /// <summary>
        /// Handles task deleted
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        private async Task HandleTaskDeleted(string taskId)
        {
            // Rebind makes the grid call ReadItems again with the current filter and paging, so
            // the deleted row disappears.
            _grid.Rebind();
        }

        /// <summary>
        /// Handles task saved
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private async Task HandleTaskSaved(EmployeeTask task)
        {
            // Rebind rereads the rows so that a new or edited task shows with its current values.
            _grid.Rebind();
        }

        /// <summary>
        /// When the user clicks add new task
        /// </summary>
        /// <returns></returns>
        private async Task AddTask()
        {
            // Opens the same offcanvas as EditTask, but passes null in place of an id.
            await _editOffcanvas.AddEditAsync(null);
        }

        #region Filtering

        /// <summary>
        /// Search text
        /// </summary>
        private string SearchText
        {
            // Never returns null, so the search input and the debounce check always get a string.
            get => Filter.SearchText ?? "";
            set
            {
                // Every assignment saves the filter and rebinds the grid. This includes the search
                // box, which raises the change only on its change event.
                Filter.SearchText = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Filtering: based on selected clients
        /// </summary>
        private List<string> ClientIds
        {
            // Falls back to a new empty list when nothing is selected, which is what ReadItems
            // sends in that case.
            get => Filter.ClientIds ?? new List<string>();
            set
            {
                Filter.ClientIds = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Filtering: based on selected statuses
        /// </summary>
        private List<string> StatusIds
        {
            // An empty result covers both "no statuses chosen" and a restored filter with no
            // status list.
            get => Filter.StatusIds ?? new List<string>();
            set
            {
                Filter.StatusIds = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Filtering: based on selected sprints
        /// </summary>
        private List<string> SprintIds
        {
            // Same empty-list fallback for sprints.
            get => Filter.SprintIds ?? new List<string>();
            set
            {
                Filter.SprintIds = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Filtering: based on showing inactive
        /// </summary>
        private bool ShowInactive
        {
            // Read by ReadItems into the request model. The setter follows the same
            // save-and-rebind path as the other filters.
            get => Filter.ShowInactive;
            set
            {
                Filter.ShowInactive = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Load data when filtered
        /// </summary>
        /// <returns></returns>
        private async Task OnFilter()
        {
            // The filter is saved before the grid rebinds, so the stored filter matches what the
            // next read sends.
            await EmployeeTaskService.SaveEmployeeTasksFilter(Filter);

            // Apply filtering on the grid
            _grid.Rebind();
        }

        /// <summary>
        /// Clear the filters
        /// </summary>
        public async Task ClearFilter()
        {
            // Clearing the display lists empties the multi-selects. SetDefaultFilters then puts
            // the default statuses back into the status select.
            _clientIdsToDisplay = null;
            _taskStatusIdsToDisplay = null;
            _sprintIdsToDisplay = null;
            await SetDefaultFilters();
            // The new default Filter is saved and the grid reread. The search text also resets,
            // because the new model has no SearchText.
            OnFilter();
        }

        /// <summary>
        /// Default filters
        /// </summary>
        /// <returns></returns>
        private async Task SetDefaultFilters()
        {
            // Default filters for the first load
            Filter = new EmployeeTaskGridFilterModel
            {
                StatusIds = new List<string>
                {
                    ToDoStatusId,
                    InProgressStatusId,
                    StuckStatusId,
                    CodeReviewStatusId
                }
            };

            // The status select shows the default selection, and shares one list instance with
            // Filter.StatusIds.
            _taskStatusIdsToDisplay = Filter.StatusIds;
        }

        #endregion Filtering

        #region Rendering

        /// <summary>
        /// Builds the page inside the layout, for authorized company users only
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Everything is wrapped in AuthorizeView with the "Company User" policy. Users who
            // pass get BuildAuthorizedContent, and everyone else is sent to "/" through
            // RedirectTo.
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                layoutBuilder.AddComponentParameter(3, "Policy", "Company User");
                // The authentication state goes unused, because the authorized content does not
                // depend on it.
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => BuildAuthorizedContent));
                layoutBuilder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
                {
                    redirectBuilder.OpenComponent<RedirectTo>(6);
                    redirectBuilder.AddComponentParameter(7, "Url", "/");
                    redirectBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The card with filters and grid, plus the edit and delete dialogs
        /// </summary>
        /// <param name="builder"></param>
        private void BuildAuthorizedContent(RenderTreeBuilder builder)
        {
            // The style block has to be in the rendered output for the ellipsis class used by the
            // Name column to apply.
            builder.AddMarkupContent(0, GridStyles);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");
            builder.OpenComponent<HxCard>(5);
            builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)BuildCardHeader);
            builder.AddAttribute(7, "BodyTemplate", (RenderFragment)BuildCardBody);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The offcanvas and the modal render next to the card rather than inside it. Their
            // TaskSaved and TaskDeleted callbacks rebind the grid.
            builder.OpenComponent<EmployeeTaskEditOffcanvas>(8);
            builder.AddComponentParameter(9, "TaskSaved", EventCallback.Factory.Create<EmployeeTask>(this, HandleTaskSaved));
            // The captured references are what EditTask, AddTask and DeleteTask call into.
            builder.AddComponentReferenceCapture(10, value => _editOffcanvas = (EmployeeTaskEditOffcanvas)value);
            builder.CloseComponent();

            builder.OpenComponent<DeleteEmployeeTaskModal>(11);
            builder.AddComponentParameter(12, "TaskDeleted", EventCallback.Factory.Create<string>(this, HandleTaskDeleted));
            builder.AddComponentReferenceCapture(13, value => _deleteModal = (DeleteEmployeeTaskModal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Card header with the title and the add button
        /// </summary>
        /// <param name="builder"></param>
        private void BuildCardHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
            builder.AddMarkupContent(2, "<h5>To Dos</h5>");
            builder.OpenComponent<HxButton>(3);
            // Wires the button's click to AddTask, which opens the offcanvas with no task id.
            builder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddTask));
            builder.AddComponentParameter(5, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(6, "Size", (ButtonSize?)ButtonSize.Small);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(8, "New To Do")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Card body with the filters and the grid
        /// </summary>
        /// <param name="builder"></param>
        private void BuildCardBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row gy-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-8");
            builder.OpenComponent<HxInputText>(4);
            builder.AddComponentParameter(5, "Placeholder", "Search");
            // With OnChange binding, the value reaches ValueChanged on change, not on each
            // keystroke.
            builder.AddComponentParameter(6, "BindEvent", BindEvent.OnChange);
            builder.AddComponentParameter(7, "Value", SearchText);
            // Assigns through the SearchText setter, so each committed search saves the filter and
            // rebinds.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SearchText = value; }));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md-4");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-inline-flex align-items-center");
            builder.OpenComponent<HxButton>(14);
            builder.AddComponentParameter(15, "Text", "Clear");
            builder.AddComponentParameter(16, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddComponentParameter(17, "Outline", (bool?)true);
            // Resets to the default filter rather than to an empty one, so Done tasks are hidden
            // again.
            builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Each call gets its own outer sequence number, 19, 20 and 21. BuildMultiSelect opens
            // a region there, so the sequence numbers inside each select can repeat.
            BuildMultiSelect(builder, 19, "col-md-4", _clients, _clientIdsToDisplay, SelectedClientsChanged, () => Filter.ClientIds, "-all clients-", "Clients", true);
            BuildMultiSelect(builder, 20, "col-md-4", _taskStatuses, _taskStatusIdsToDisplay, SelectedStatusesChanged, () => Filter.StatusIds, "-all statuses-", "Status");
            BuildMultiSelect(builder, 21, "col-md-2", _sprints, _sprintIdsToDisplay, SelectedSprintsChanged, () => Filter.SprintIds, "-all sprints-", "Sprint");

            builder.AddMarkupContent(22, "<div class=\"col-md-2\"></div>");
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row");
            builder.AddAttribute(25, "style", "margin-top: 8px");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-md small");

            builder.OpenComponent<TelerikLoaderContainer>(28);
            // Bound to _initialLoad, so the overlay shows only until the first read has completed.
            builder.AddComponentParameter(29, "Visible", _initialLoad);
            builder.AddComponentParameter(30, "Text", "Please wait...");
            builder.CloseComponent();

            builder.OpenComponent<TelerikGrid<EmployeeTaskViewModel>>(31);
            builder.AddComponentParameter(32, "Height", "calc(100vh - 250px)");
            builder.AddComponentParameter(33, "Sortable", true);
            builder.AddComponentParameter(34, "Pageable", true);
            builder.AddComponentParameter(35, "Groupable", true);
            builder.AddComponentParameter(36, "PageSize", 25);
            // The grid gets no Data. It calls ReadItems for each page, sort, group or filter
            // change and for each Rebind.
            builder.AddComponentParameter(37, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
            builder.AddComponentParameter(38, "SelectionMode", GridSelectionMode.None);
            builder.AddComponentParameter(39, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(40, "GridColumns", (RenderFragment)BuildGridColumns);
            // Captured so that the handlers and OnFilter can call Rebind.
            builder.AddComponentReferenceCapture(41, value => _grid = (TelerikGrid<EmployeeTaskViewModel>)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A multi select filter in its own column
        /// </summary>
        private void BuildMultiSelect(RenderTreeBuilder builder, int sequence, string cssClass, List<DropdownItem> data, List<string> value,
            Action<List<string>> valueChanged, Expression<Func<List<string>>> valueExpression, string emptyText, string label, bool allowFiltering = false)
        {
            // Inside the region, sequence numbers start again from 0. That lets three calls from
            // one builder use the same numbers 0 to 13 without clashing in the diff.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(2);
            // The attribute keeps sequence 3 whether or not it is emitted, so the diff stays
            // stable when it is left out.
            if (allowFiltering)
            {
                builder.AddComponentParameter(3, "AllowFiltering", (bool?)true);
            }
            builder.AddComponentParameter(4, "Data", (IEnumerable<DropdownItem>)data);
            builder.AddComponentParameter(5, "AutoSort", false);
            builder.AddComponentParameter(6, "Value", value);
            // The Action is wrapped in an EventCallback bound to this component, so a selection
            // change also triggers a rerender here.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, valueChanged));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            // Options show DropdownItem.Name, and selections are the items' Value strings. Those
            // strings are the ids that go into Filter.
            builder.AddComponentParameter(9, "TextSelector", new Func<DropdownItem, string>(p => p.Name));
            builder.AddComponentParameter(10, "ValueSelector", new Func<DropdownItem, string>(p => p.Value));
            builder.AddComponentParameter(11, "EmptyText", emptyText);
            // Shown while the data list is still null, before its selector request has returned.
            builder.AddComponentParameter(12, "NullDataText", "Loading...");
            builder.AddComponentParameter(13, "Label", label);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The columns of the tasks grid
        /// </summary>
        /// <param name="builder"></param>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", "Name");
            builder.AddComponentParameter(2, "Title", "Name");
            builder.AddComponentParameter(3, "Width", "400px");
            // The template receives each row as object, so it matches EmployeeTaskViewModel before
            // using it. Any other value renders an empty cell.
            builder.AddAttribute(4, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeTaskViewModel model)
                {
                    cellBuilder.OpenElement(5, "div");
                    cellBuilder.AddAttribute(6, "class", "custom-ellipsis hover-link");
                    cellBuilder.AddAttribute(7, "style", "cursor: pointer;");
                    // Clicking the name opens the edit offcanvas for that row, the same as the
                    // pencil icon in Actions.
                    cellBuilder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditTask(model)));
                    cellBuilder.AddContent(9, model.Name);
                    cellBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(10);
            builder.AddComponentParameter(11, "Field", "DueDateUtc");
            builder.AddComponentParameter(12, "Title", "Due");
            builder.AddComponentParameter(13, "Width", "120px");
            // Due-date cells are built by BuildDueDate, which renders nothing for a task with no
            // due date.
            builder.AddAttribute(14, "Template", (RenderFragment<object>)(context => cellBuilder => BuildDueDate(cellBuilder, context as EmployeeTaskViewModel)));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(15);
            builder.AddComponentParameter(16, "Field", "ClientName");
            builder.AddComponentParameter(17, "Title", "Client");
            builder.AddComponentParameter(18, "Width", "140px");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(19);
            builder.AddComponentParameter(20, "Field", "ProjectName");
            builder.AddComponentParameter(21, "Title", "Project");
            builder.AddComponentParameter(22, "Width", "140px");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(23);
            builder.AddComponentParameter(24, "Field", "SprintName");
            builder.AddComponentParameter(25, "Title", "Sprint");
            builder.AddComponentParameter(26, "Width", "120px");
            builder.CloseComponent();

            // This column has no Field, so its cells come only from the template.
            builder.OpenComponent<GridColumn>(27);
            builder.AddComponentParameter(28, "Title", "Visibility");
            builder.AddComponentParameter(29, "Width", "100px");
            builder.AddComponentParameter(30, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
            builder.AddAttribute(31, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeTaskViewModel model)
                {
                    cellBuilder.OpenComponent<HxTooltip>(32);
                    cellBuilder.AddComponentParameter(33, "Text", model.IsPrivate
                        ? "This Todo is marked as private and will not be displayed on items such as sprint reviews."
                        : "This Todo is NOT marked as private and can be displayed on items such as sprint reviews.");
                    cellBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxIcon>(35);
                        // Private tasks show a red eye-slash icon, and all other tasks show a
                        // plain eye.
                        tooltipBuilder.AddComponentParameter(36, "Icon", (IconBase)(model.IsPrivate ? BootstrapIcon.EyeSlash : BootstrapIcon.Eye));
                        tooltipBuilder.AddComponentParameter(37, "CssClass", model.IsPrivate ? "text-danger" : "");
                        tooltipBuilder.CloseComponent();
                    }));
                    cellBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(38);
            builder.AddComponentParameter(39, "Title", "Status");
            builder.AddComponentParameter(40, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
            builder.AddComponentParameter(41, "Width", "140px");
            builder.AddAttribute(42, "Template", (RenderFragment<object>)(context => cellBuilder => BuildStatusBadge(cellBuilder, context as EmployeeTaskViewModel)));
            builder.CloseComponent();

            // Holds one pencil icon per row. Its click goes to EditTask with that row's model.
            builder.OpenComponent<GridColumn>(43);
            builder.AddComponentParameter(44, "Title", "Actions");
            builder.AddComponentParameter(45, "Width", "120px");
            builder.AddAttribute(46, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                if (context is EmployeeTaskViewModel task)
                {
                    cellBuilder.OpenComponent<HxTooltip>(47);
                    cellBuilder.AddComponentParameter(48, "Text", "Edit this task");
                    cellBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxIcon>(50);
                        tooltipBuilder.AddComponentParameter(51, "Icon", (IconBase)BootstrapIcon.PencilFill);
                        tooltipBuilder.AddComponentParameter(52, "style", "cursor: pointer;margin-left: 10px;");
                        tooltipBuilder.AddComponentParameter(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditTask(task)));
                        tooltipBuilder.CloseComponent();
                    }));
                    cellBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Due date, in red when overdue and not done
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        private static void BuildDueDate(RenderTreeBuilder builder, EmployeeTaskViewModel task)
        {
            // A null task or a missing due date leaves the cell empty.
            if (task?.DueDateUtc == null) return;

            var dueDate = task.DueDateUtc.Value;
            builder.OpenElement(0, "div");
            // A task is overdue when its due date is before the start of the current UTC day and
            // it is not Done. A date anywhere within today counts as not overdue, while one from
            // yesterday turns red unless the task is Done.
            if (dueDate < DateTime.UtcNow.Date && task.TaskStatusId != DoneStatusId)
            {
                builder.AddAttribute(1, "class", "text-danger");
            }
            // The slashes in the format are the current culture's date separator, so they can
            // render as another character under some cultures.
            builder.AddContent(2, dueDate.ToString("MM/dd/yyyy"));
            builder.CloseElement();
        }

        /// <summary>
        /// Status badge coloured by status, plain text for other statuses
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="task"></param>
        private static void BuildStatusBadge(RenderTreeBuilder builder, EmployeeTaskViewModel task)
        {
            // Each of the five known status ids maps to its own badge colour. Any other id, or a
            // null task, gives null.
            ThemeColor? color = task?.TaskStatusId switch
            {
                DoneStatusId => ThemeColor.Success,
                ToDoStatusId => ThemeColor.Danger,
                CodeReviewStatusId => ThemeColor.Primary,
                InProgressStatusId => ThemeColor.Secondary,
                StuckStatusId => ThemeColor.Warning,
                _ => null
            };

            // With no colour, the status name is written as plain text. For a null task this adds
            // nothing.
            if (color == null)
            {
                builder.AddContent(0, task?.TaskStatusName);
                return;
            }

            // A rounded pill badge that fills the column width and shows the status name in the
            // chosen colour.
            builder.OpenComponent<HxBadge>(1);
            builder.AddComponentParameter(2, "Type", (BadgeType?)BadgeType.RoundedPill);
            builder.AddComponentParameter(3, "CssClass", "w-100");
            builder.AddComponentParameter(4, "Color", color);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(6, task.TaskStatusName)));
            builder.CloseComponent();
        }

        #endregion Rendering
    }
}
