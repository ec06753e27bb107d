/*
 * Shows an offcanvas form for creating or editing one billable that belongs to the statement of
 * work passed in SowModel. A parent calls AddEditAsync, which clears old errors, loads or creates
 * the model, and copies the SOW, client and project ids onto it. It then fills the sprint, epic
 * and QuickBooks dropdowns, re-renders and opens the panel. The markup is built by hand inside a
 * policy-checked AuthorizeView, and unauthorized users are redirected to the root. Submitting runs
 * Save, which creates or updates depending on IsNew. A 200 response closes the panel and raises
 * BillableSaved; any other response turns the body into error lines shown under the fields.
 */
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Quickbooks;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.StatementsOfWork;
using QuareVex.Shared.Models.Tickets;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork;

/// <summary>
/// The nested attribute at the end of the class sets this component to interactive WebAssembly with
/// prerendering off.
/// </summary>
[NoPrerenderWebAssembly]
public class SowBillableEditOffcanvas : ComponentBase
{
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private QuickbooksService QuickbooksService { get; set; }
    [Inject]
    private EmployeeTaskService EmployeeTaskService { get; set; }
    [Inject]
    private TicketService TicketService { get; set; }
    [Inject]
    private ProjectService ProjectService { get; set; }
    [Inject]
    private ClientService ClientService { get; set; }
    [Inject]
    private SprintService SprintService { get; set; }
    [Inject]
    private BillablesService BillablesService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    
    // Models
    BillableEditModel _billableModel;
    /// <summary>
    /// Must be set before AddEditAsync runs, because every load copies its Id, ClientId and
    /// ProjectId onto the billable. Its ProjectId also decides whether epics are fetched.
    /// </summary>
    [Parameter]
    public SowEditModel SowModel { get; set; }
    
    // Form stuff
    List<string> _additionalErrors = new();
    
    // Offcanvas
    private HxOffcanvas _offcanvas;
    /// <summary>
    /// IsNew is set in LoadDataAsync from whether an id was supplied.
    /// </summary>
    private string Title => !IsNew ? "Edit Billable" : "New Billable";

    // Dropdowns
    IEnumerable<DropdownItem> _sprints;
    IEnumerable<DropdownItem> _epics;
    IEnumerable<DropdownItem> _qbTerms;
    IEnumerable<DropdownItem> _qbItems;
    /// <summary>
    /// Feeds the Telerik sprint dropdown, whose item template shows each sprint's name and date
    /// range.
    /// </summary>
    List<SprintEnhancedDropdownModel> _enhancedSprints;
    
    // Dropdowns enabled booleans
    bool _epicSelectEnabled = false;
    bool _qbTermSelectEnabled = false;
    bool _qbItemSelectEnabled = false;
    
    /// <summary>
    /// True when no billable id was passed. It chooses between create and update in Save and sets
    /// the header title. The footer button label is chosen separately, from BillableId.
    /// </summary>
    bool IsNew;
    
    /// <summary>
    /// Raised only after a 200 response, after the panel has been hidden and before the success
    /// message is added.
    /// </summary>
    [Parameter]
    public EventCallback BillableSaved { get; set; }

    /// <summary>
    /// Written as raw markup at the top of the layout on every render. The .sc-sprint-dd rule
    /// applies to the sprint dropdown's Class.
    /// </summary>
    private const string PageStyles = @"<style>
        .sc-tab {
            height: calc(100vh - 230px);
            overflow-y: auto;
            overflow-x: hidden;
        }

        .SowBillableEditOffcanvas div.k-editor-content div.k-content {
            font-family: 'Figtree', sans-serif !important;
        }

        .sc-sprint-dd {
            margin-top: 8px;
        }

    </style>";
    
    protected override async Task OnInitializedAsync()
    { }

    
    //
    // ON SHOW
    //
    public async Task AddEditAsync(string billableId = null)
    {
        _additionalErrors.Clear();
        _billableModel = null;

        await LoadDataAsync(billableId);
        await _offcanvas.ShowAsync();
    }

    //
    // Load data.
    //
    protected async Task LoadDataAsync(string billableId = null)
    {
        // Clears the epics from a previous open so they cannot show while the new data loads.
        _epics = null;
        _epicSelectEnabled = false;
        
        IsNew = billableId == null;
        _billableModel = (billableId != null)
            ? await BillablesService.GetBillableEditModelById(billableId) ?? new BillableEditModel()
            : new BillableEditModel();
        
        // These ids always come from SowModel and overwrite whatever the fetched billable carried.
        _billableModel.SowId = SowModel.Id;
        _billableModel.ClientId = SowModel.ClientId;
        _billableModel.ProjectId = SowModel.ProjectId;
        
        await LoadSelectors();
        
        // If this is for editing an existing billable.
        if (billableId != null)
        {
            // Fetches the epics again using the model's ProjectId, which was just copied from
            // SowModel.ProjectId.
            await LoadExistingBillableDropdowns();
        }

        // Re-renders so the form binds to the new model and lists before the panel is shown.
        StateHasChanged();
    }
    
    
    //
    // Load the selector apis.
    //
    private async Task LoadSelectors()
    {
        // These are independent of anything selected.
        var sprintsTask = LoadSprints();
        // All four loads start before any is awaited, so they run concurrently. Each writes only
        // its own fields. The QuickBooks loads pass false here, while the refresh buttons pass
        // true.
        var enhancedSprintsTask = LoadEnhancedSprints();
        var items = LoadQbItems(false);
        var terms = LoadQbTerms(false);

        // If any load throws, the exception leaves AddEditAsync and the panel is not shown.
        await Task.WhenAll(sprintsTask, enhancedSprintsTask, items, terms);

        // Without a project on the SOW, _epics stays null and the epic select stays disabled.
        if (SowModel.ProjectId != null)
        {
            _epics = await ProjectService.GetProjectEpicSelectors(SowModel.ProjectId, null);
            _epicSelectEnabled = _epics is not null && _epics.Any();
        }
    }
    
    private async Task LoadSprints()
    {
        // The results go to _sprints. The rendered sprint dropdown reads _enhancedSprints instead.
        _sprints = await SprintService.GetOpenSprintSelectors(null, 0);
    }
    
    private async Task LoadEnhancedSprints()
    {
        _enhancedSprints = await SprintService.GetOpenEnhancedSprintSelectors();
    }

    //
    // Validate the form and save.
    //
    private async Task Save()
    {
        // Guards against a submit that arrives before any model has been loaded.
        if (_billableModel == null)
            return;
        
        // IsNew picks the endpoint, so a model loaded by id is always sent as an update.
        var result = IsNew
            ? await BillablesService.CreateBillable(_billableModel)
            : await BillablesService.UpdateBillable(_billableModel);
        
        // Only exactly 200 counts as success. Any other status, 201 included, goes to the error
        // branch.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            // The panel is hidden before the parent is notified, so the parent's refresh happens
            // with the panel already closed.
            await _offcanvas.HideAsync();
            await BillableSaved.InvokeAsync();
            
            // Notification.
            MessengerService.AddInformation(IsNew 
                ? $"Billable added successfully" 
                : $"Billable updated successfully");
        }
        else
        {
            // A failed response body is expected to be a JSON object that maps each field name to
            // a list of messages. A body that isn't JSON yields a single general message.
            _additionalErrors.Clear();
            Dictionary<string, List<string>> dict = null;
            try
            {
                // A JSON body of null leaves dict null, so no message is shown. A body that is
                // valid JSON but has a different shape also throws JsonException and ends in the
                // status message.
                dict = await result.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (JsonException)
            {
                // For example, a 500 response with an HTML body shows "Save failed:
                // InternalServerError", since the enum prints by name.
                _additionalErrors.Add($"Save failed: {result.StatusCode}");
            }
            if (dict is not null)
            {
                // For example, {"Name":["Required"],"Rate":["Too high","Must be positive"]}
                // produces three separate error lines.
                foreach (var item in dict)
                {
                    // Messages from all fields are flattened into one list and the field names are
                    // dropped. The list is cleared before each failed response is read.
                    _additionalErrors.AddRange(item.Value);
                }
            }
        }
    }
    
    //
    // When displaying a billable, load the dropdowns.
    //
    private async Task LoadExistingBillableDropdowns()
    {
        // Without a model there is no ProjectId to look epics up by.
        if (_billableModel == null)
            return;
        
        // Reset first, so a failed or skipped lookup leaves the select empty and disabled.
        _epics = null;
        _epicSelectEnabled = false;
        
        // Billables with no project keep the epic select disabled.
        if (_billableModel.ProjectId != null)
        {
            _epics = await ProjectService.GetProjectEpicSelectors(_billableModel.ProjectId, null);
            _epicSelectEnabled = _epics is not null && _epics.Any();
        }
    }

    //
    // Load the terms API.
    //
    private async Task LoadQbTerms(bool forceRefresh)
    {
        // Disabled during the fetch so no choice is made from a list that is being replaced. If
        // the call throws, the select stays disabled. A null result re-enables it with the
        // "Loading..." NullDataText.
        _qbTermSelectEnabled = false;
        _qbTerms = await QuickbooksService.GetTermsSelectors(forceRefresh);
        
        _qbTermSelectEnabled = true;
    }
    
    //
    // Load the items API.
    //
    private async Task LoadQbItems(bool forceRefresh)
    {
        // Same pattern as the terms: disabled while fetching, enabled once the call returns.
        _qbItemSelectEnabled = false;
        _qbItems = await QuickbooksService.GetItemsSelectors(forceRefresh);
        
        _qbItemSelectEnabled = true;
    }

    //
    // Epic changed.
    //
    private async Task OnEpicChanged(string arg)
    {
        // Only stores the chosen id. The select reads it back from the model on the next render.
        _billableModel.ProjectEpicId = arg;
    }

    //
    // Markup.
    //
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals. Blazor diffs by them, so each must stay the same
        // for its position across renders.
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.AddMarkupContent(2, PageStyles);
            layout.OpenComponent<AuthorizeView>(3);
            // Content is gated on the "Company User" authorization policy. Users who fail it get
            // RenderRedirect instead of the form.
            layout.AddAttribute(4, "Policy", "Company User");
            // The authentication state argument is ignored; the method group itself is the
            // fragment.
            layout.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderOffcanvas));
            layout.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderRedirect));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderOffcanvas(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxOffcanvas>(0);
        builder.AddAttribute(1, "Size", (OffcanvasSize?)OffcanvasSize.Large);
        // A static backdrop keeps outside clicks from closing the panel. It closes only through
        // Cancel or a successful save.
        builder.AddAttribute(2, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
        builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)RenderHeader);
        builder.AddAttribute(4, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(5, "FooterTemplate", (RenderFragment)RenderFooter);
        // Keeps the instance so code can call ShowAsync and HideAsync on it.
        builder.AddComponentReferenceCapture(6, component => _offcanvas = (HxOffcanvas)component);
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h5");
        builder.AddAttribute(1, "class", "mb-0");
        builder.AddContent(2, Title);
        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxCard>(0);
        builder.AddAttribute(1, "CssClass", "");
        // The card body is the form, which is empty while no model is loaded.
        builder.AddAttribute(2, "BodyTemplate", (RenderFragment)RenderForm);
        builder.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        // Nothing is drawn before the first AddEditAsync has supplied a model.
        if (_billableModel == null)
            return;

        // The id "edit-form" lets the footer's HxSubmit, which sits outside this form, submit it
        // through FormId.
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", _billableModel);
        // Save runs only after the validator below finds no data-annotation errors on the model.
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
        builder.AddAttribute(3, "id", "edit-form");
        builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(_ => RenderFormFields));
        builder.CloseComponent();
    }

    private void RenderFormFields(RenderTreeBuilder builder)
    {
        // Validation uses the data annotations on BillableEditModel and shows its messages beside
        // the bound inputs.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        // Memo
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row mb-2");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md");
        builder.OpenComponent<HxInputText>(5);
        builder.AddAttribute(6, "Label", "Memo");
        builder.AddAttribute(7, "LabelCssClass", "small text-muted");
        // The field labelled "Memo" is bound to the model's Name.
        builder.AddAttribute(8, "Value", _billableModel.Name);
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _billableModel.Name = value));
        builder.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.Name));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Hours, rate and total
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row mb-2");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-md");
        // Hours are bound to Quantity and shown with one decimal. Rate and Total use two.
        builder.OpenComponent<HxInputNumber<decimal?>>(15);
        builder.AddAttribute(16, "LabelCssClass", "small text-muted");
        builder.AddAttribute(17, "Decimals", (int?)1);
        builder.AddAttribute(18, "Label", "Hours");
        builder.AddAttribute(19, "Value", _billableModel.Quantity);
        builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _billableModel.Quantity = value));
        builder.AddAttribute(21, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Quantity));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "col-md");
        builder.OpenComponent<HxInputNumber<decimal?>>(24);
        builder.AddAttribute(25, "LabelCssClass", "small text-muted");
        builder.AddAttribute(26, "Decimals", (int?)2);
        builder.AddAttribute(27, "Label", "Rate");
        builder.AddAttribute(28, "Value", _billableModel.Rate);
        builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _billableModel.Rate = value));
        builder.AddAttribute(30, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Rate));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "col-md");
        // Read-only: it has no ValueChanged, so it only shows the model's Total as it stands at
        // each render.
        builder.OpenComponent<HxInputNumber<decimal?>>(33);
        builder.AddAttribute(34, "Enabled", (bool?)false);
        builder.AddAttribute(35, "Decimals", (int?)2);
        builder.AddAttribute(36, "Label", "Total");
        builder.AddAttribute(37, "Value", _billableModel.Total);
        builder.AddAttribute(38, "LabelCssClass", "small text-muted");
        builder.AddAttribute(39, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Total));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Epic
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "row mb-2");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "col-md");
        // AutoSort is off so epics keep the order the service returned. Nullable with NullText
        // lets the user clear the choice.
        builder.OpenComponent<HxSelect<string, DropdownItem>>(44);
        builder.AddAttribute(45, "Label", "Epic");
        builder.AddAttribute(46, "Data", _epics);
        builder.AddAttribute(47, "AutoSort", false);
        builder.AddAttribute(48, "Value", _billableModel.ProjectEpicId);
        builder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.ProjectEpicId));
        builder.AddAttribute(50, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(51, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddAttribute(52, "Nullable", (bool?)true);
        builder.AddAttribute(53, "NullText", "Select an epic...");
        // Changes go through OnEpicChanged rather than an inline setter.
        builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<string>(this, OnEpicChanged));
        builder.AddAttribute(55, "Enabled", (bool?)_epicSelectEnabled);
        builder.AddAttribute(56, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Sprint and QB term
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "row mb-2");

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "col-md");
        builder.AddMarkupContent(61, "<label class=\"small text-muted\">Sprint</label>");
        // ValueField and TextField name SprintEnhancedDropdownModel properties by string, so
        // renaming Id or Name there would break the binding silently.
        builder.OpenComponent<TelerikDropDownList<SprintEnhancedDropdownModel, string>>(62);
        builder.AddAttribute(63, "Data", _enhancedSprints);
        builder.AddAttribute(64, "ValueField", "Id");
        builder.AddAttribute(65, "TextField", "Name");
        builder.AddAttribute(66, "Filterable", false);
        builder.AddAttribute(67, "Id", "product");
        builder.AddAttribute(68, "Width", "100%");
        builder.AddAttribute(69, "FillMode", "outline");
        builder.AddAttribute(70, "Class", "sc-sprint-dd");
        builder.AddAttribute(71, "Value", _billableModel.SprintId);
        builder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _billableModel.SprintId = value));
        builder.AddAttribute(73, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.SprintId));
        // Each option is drawn by RenderSprintItem instead of plain text.
        builder.AddAttribute(74, "ItemTemplate", (RenderFragment<SprintEnhancedDropdownModel>)RenderSprintItem);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "col-md");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(77);
        builder.AddAttribute(78, "Label", "QB Term");
        builder.AddAttribute(79, "Data", _qbTerms);
        builder.AddAttribute(80, "AutoSort", false);
        builder.AddAttribute(81, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(82, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddAttribute(83, "Nullable", (bool?)true);
        builder.AddAttribute(84, "NullText", "Select a term...");
        builder.AddAttribute(85, "NullDataText", "Loading...");
        builder.AddAttribute(86, "LabelCssClass", "small text-muted");
        builder.AddAttribute(87, "Enabled", (bool?)_qbTermSelectEnabled);
        builder.AddAttribute(88, "Value", _billableModel.QbTermId);
        builder.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _billableModel.QbTermId = value));
        builder.AddAttribute(90, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.QbTermId));
        // The end button reloads the terms with forceRefresh true, and the select stays disabled
        // until they arrive.
        builder.AddAttribute(91, "InputGroupEndTemplate", RenderRefreshButton("Update QB Terms", () => LoadQbTerms(true)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // QB item
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "row mb-2");
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "col-md");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(96);
        builder.AddAttribute(97, "Label", "QB Item");
        builder.AddAttribute(98, "Data", _qbItems);
        builder.AddAttribute(99, "AutoSort", false);
        builder.AddAttribute(100, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(101, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddAttribute(102, "Nullable", (bool?)true);
        builder.AddAttribute(103, "NullText", "Select an item...");
        builder.AddAttribute(104, "NullDataText", "Loading...");
        builder.AddAttribute(105, "LabelCssClass", "small text-muted");
        builder.AddAttribute(106, "Enabled", (bool?)_qbItemSelectEnabled);
        builder.AddAttribute(107, "Value", _billableModel.QbItemId);
        builder.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _billableModel.QbItemId = value));
        builder.AddAttribute(109, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.QbItemId));
        // Same refresh pattern as the terms, for QuickBooks items.
        builder.AddAttribute(110, "InputGroupEndTemplate", RenderRefreshButton("Update QB Items", () => LoadQbItems(true)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Server-side errors
        foreach (var error in _additionalErrors)
        {
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "text-danger small");
            builder.AddContent(113, error);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Static because it uses only its argument. It draws a two-row table: the sprint name, then
    /// its date range in smaller muted text.
    /// </summary>
    private static RenderFragment RenderSprintItem(SprintEnhancedDropdownModel sprint) => builder =>
    {
        builder.OpenElement(0, "table");
        builder.OpenElement(1, "tr");
        builder.OpenElement(2, "td");
        builder.AddContent(3, sprint.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(4, "tr");
        builder.OpenElement(5, "td");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "text-muted");
        builder.AddAttribute(8, "style", "font-size: .8em");
        builder.AddContent(9, sprint.SprintDateRange);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Wraps an icon button in a tooltip. The EventCallback is created against this component, so
    /// it re-renders after the refresh task finishes and the re-enabled select is shown.
    /// </summary>
    private RenderFragment RenderRefreshButton(string tooltip, Func<Task> refresh) => builder =>
    {
        builder.OpenComponent<HxTooltip>(0);
        builder.AddAttribute(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxButton>(0);
            content.AddAttribute(1, "Icon", (IconBase)BootstrapIcon.CloudDownload);
            content.AddAttribute(2, "Color", (ThemeColor?)ThemeColor.Secondary);
            content.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, refresh));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-100");
        // An empty left-floated block sits opposite the right-floated buttons.
        builder.AddMarkupContent(2, "<div style=\"float: left;\"></div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "float: right;");
        builder.OpenComponent<HxSubmit>(5);
        builder.AddAttribute(6, "FormId", "edit-form");
        builder.AddAttribute(7, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, _billableModel.BillableId == null ? "Add" : "Save")));
        builder.CloseComponent();
        builder.OpenComponent<HxButton>(9);
        builder.AddAttribute(10, "style", "margin-left: 8px;");
        builder.AddAttribute(11, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddAttribute(12, "Text", "Cancel");
        // Only hides the panel. The model and its edits stay until the next AddEditAsync replaces
        // them.
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderRedirect(RenderTreeBuilder builder)
    {
        // Sends users who fail the policy to the site root.
        builder.OpenComponent<RedirectTo>(0);
        builder.AddAttribute(1, "Url", "/");
        builder.CloseComponent();
    }

    /// <summary>
    /// A render-mode attribute private to this component, applied at the top of the class.
    /// </summary>
    private sealed class NoPrerenderWebAssemblyAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns prerendering off. A new mode object is returned on every read.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
