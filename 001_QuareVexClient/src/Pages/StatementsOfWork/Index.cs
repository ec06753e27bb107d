/*
 * Shows a statement-of-work list page where signed-in users who pass the "Company User" policy
 * filter rows by search text, client, projects, statuses and an inactive flag. Every change to one
 * filter value passes through a property wrapper that writes into the shared Filter model, saves
 * it through SowService and rebinds the grid. The grid loads its rows only through ReadItems. On
 * the first read, ReadItems restores the saved filter, and on each read it reloads the per-status
 * counts shown on the status buttons. The rendering is built by hand with RenderTreeBuilder, and
 * grid rows link to the edit page or open a copy panel.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Components.StatementsOfWork;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.StatementsOfWork;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork;

/// <summary>
/// Serves the page at /statementsofwork inside MainLayout. The nested
/// WebAssemblyRenderModeAttribute at the end of the class supplies the render mode.
/// </summary>
[Route("/statementsofwork")]
[Layout(typeof(MainLayout))]
[WebAssemblyRenderMode]
public class Index : ComponentBase, IDisposable
{
    /// <summary>
    /// The same id strings drive both the status filter buttons and the badge colours in
    /// GetStatusColor, so editing one here changes both places.
    /// </summary>
    private const string InDevelopmentStatusId = "ec62f0e3-28e9-46c1-ab3b-3128eeec90ab";
    private const string ExecutedStatusId = "88111015-77ab-4e63-976f-47321c23340d";
    private const string SubmittedStatusId = "f41f5523-06cd-4027-869e-89bb62c00a9d";
    private const string DraftStatusId = "88c188b7-6fca-481e-9498-d18cafc50c9d";
    private const string DeniedStatusId = "b85ea1dd-c38b-4a92-bd6b-25aff6440f76";

    /// <summary>
    /// Holds every filter value the page uses. The wrapper properties in the Filter region read and
    /// write it. ReadItems replaces it wholesale with the saved filter, and SetDefaultFilters
    /// replaces it with a fresh one.
    /// </summary>
    private SowGridFilterModel Filter { get; set; } = new();
    private DebounceHelper DebounceHelper { get; set; } = new();
    /// <summary>
    /// Passed with the search text to DebounceHelper.DebounceAsync on every grid read.
    /// _minimumChars is never assigned in this class, so it stays at zero.
    /// </summary>
    private int _debounceDelay = 300;
    private int _minimumChars;
    /// <summary>
    /// True until the first ReadItems finishes. While it is true, the loader stays visible and the
    /// saved filter is restored once.
    /// </summary>
    private bool _initialLoad = true;

    #region Services

    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private SowService SowService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    #endregion

    #region Initialize

    /// <summary>
    /// Clients and statuses load concurrently. Projects are left empty because they depend on the
    /// chosen client, and the grid rows arrive later through its OnRead callback.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Task.WhenAll(new[]
        {
            LoadClients(),
            LoadSowStatuses()
        });
    }

    #endregion

    #region Dropdown Loaders

    private async Task LoadClients()
    {
        // The as cast yields null when the service returns a sequence that is not a List, and a
        // null _clients makes the client select show its "Loading..." text.
        _clients = await ClientService.GetSelector() as List<DropdownItem>;
    }

    private async Task LoadProjects(string clientId)
    {
        // A null client leaves _projects as it was. The project select then keeps either its
        // "Select a client..." text or the previous client's list.
        if (clientId == null)
            return;
        
        _projects = await ProjectService.GetSelectorByClientId(clientId) as List<DropdownItem>;
    }

    private async Task LoadSowStatuses()
    {
        _sowStatuses = await SowService.GetStatusSelectors() as List<DropdownItem>;
    }

    #endregion

    #region Dropdown Events

    /// <summary>
    /// Setting ClientId already saves the filter and rebinds the grid. The project list reloads
    /// after that, and the previous ProjectIds are cleared first, as they may belong to another
    /// client.
    /// </summary>
    private async Task SelectedClientChanged(string arg)
    {
        // This assigns the list directly instead of going through the ProjectIds setter, so no
        // extra save and rebind happen here. The ClientId setter on the next line then saves the
        // cleared list together with the new client.
        Filter.ProjectIds = new List<string>();
        ClientId = arg;
        await LoadProjects(arg);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Navigates to /statementsofwork/edit with no id, and to /statementsofwork/edit/{id}
    /// otherwise. For example, sowId "42" goes to /statementsofwork/edit/42.
    /// </summary>
    private async Task AddEditSow(string? sowId = null)
    {
        NavigationManager.NavigateTo(sowId == null ? "/statementsofwork/edit" : $"/statementsofwork/edit/{sowId}");
    }

    private async Task CopySow(string sowId)
    {
        // Opens the copy panel for the row. When the copy completes, the panel raises its
        // SowCopied callback, which BuildPage wires to SowCopied below.
        await _copyOffcanvas.AddEditAsync(sowId);

    }

    private async Task SowCopied(string sowId)
    {
        // Receives the id of the new copy from the copy panel and opens that copy in the edit
        // page.
        NavigationManager.NavigateTo($"/statementsofwork/edit/{sowId}");
    }

    private async Task SelectedProjectsChanged(List<string> args)
    {
        // The ProjectIds setter saves the filter and rebinds the grid.
        ProjectIds = args;
    }

    private async Task SelectedStatusesChanged(List<string> args)
    {
        // The statuses multiselect shows _statusIdsToDisplay, not Filter.StatusIds, so both are
        // set to keep the visible selection and the saved filter the same.
        _statusIdsToDisplay = args;
        StatusIds = args;
    }

    /// <summary>
    /// Handles the grid's OnRead event, which fires on first render, on every _grid.Rebind and on
    /// paging, sorting or grouping. The order is: debounce, a one-time restore of the saved filter,
    /// building the request, fetching rows, then refreshing the status counts.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        // When DebounceAsync returns true, this read stops here and none of the steps below run.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay)) 
            return;
        
        // Restores the saved filter only on the first read, so later reads use whatever the user
        // has changed since.
        if (_initialLoad && SowService != null)
        {
            var filter = await SowService.GetSowFilter();
            if (filter != null)
            {
                // Assigning Filter directly skips the setters, so restoring does not save or
                // rebind again. The saved client's projects are reloaded so the project select can
                // show the saved ProjectIds, and the saved statuses are copied into the
                // multiselect's display list.
                Filter = filter;
                await LoadProjects(Filter.ClientId);
                _statusIdsToDisplay = Filter.StatusIds;
            }
            else
            {
                // With no saved filter, the page starts from an empty filter and no visible status
                // selection.
                await SetDefaultFilters();
            }
        }

        // The wrapper getters turn null text into "" and null lists into empty lists, so the
        // request never carries nulls for these fields. args.Request brings the grid's paging,
        // sorting and grouping.
        var request = new SowGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive,
            ClientId = ClientId,
            ProjectIds = ProjectIds,
            StatusIds = StatusIds
        };

        // The counts reload after every read, so the badge numbers follow the same search, client,
        // project and inactive filters as the grid. Clearing _initialLoad afterwards hides the
        // loader and stops later restores.
        var response = (await SowService.GetSowGridModels(request)).ToTelerikDataClientResult(args);
        await LoadStatusCounts();
        _initialLoad = false;
    }

    private async Task LoadStatusCounts()
    {
        // StatusIds and DataSourceRequest are left out on purpose. The counts then cover every
        // status under the other filters, not only the selected statuses or the current page.
        var request = new SowGridFilterModel
        {
            SearchText = SearchText,
            ShowInactive = ShowInactive,
            ClientId = ClientId,
            ProjectIds = ProjectIds
        };

        _sowCountModel = await SowService.GetSowStatusCount(request);
    }

    private async Task FilterSowsByStatus(string statusId)
    {
        // Marks the clicked button as solid, replaces any multiselect choice with just this
        // status, and sets the filter. For example, clicking Draft sets StatusIds to
        // [DraftStatusId], and that setter saves and rebinds before the explicit Rebind below.
        _selectedSowStatusId = statusId;
        _statusIdsToDisplay = [statusId];
        StatusIds = [statusId];
        _grid.Rebind();
    }

    public void Dispose()
    {
    }

    #endregion

    #region Filter

    /// <summary>
    /// Each wrapper in this region follows the same pattern: the getter hides nulls, and the setter
    /// stores into Filter and then calls OnFilter to save and rebind.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private string ClientId
    {
        get => Filter.ClientId ?? string.Empty;
        set
        {
            Filter.ClientId = value;
            OnFilter();
        }
    }

    private List<string> ProjectIds
    {
        // When Filter.ProjectIds is null, the getter hands back a new empty list each time, so
        // adding to that list does not change Filter.
        get => Filter.ProjectIds ?? new List<string>();
        set
        {
            Filter.ProjectIds = value;
            OnFilter();
        }
    }
    private List<string> StatusIds
    {
        get => Filter.StatusIds ?? new List<string>();
        set
        {
            Filter.StatusIds = value;
            OnFilter();
        }
    }

    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }

    /// <summary>
    /// The filter is saved first and then the grid is rebound. The rebind triggers ReadItems, which
    /// reads the updated Filter through the wrappers.
    /// </summary>
    private async Task OnFilter()
    {
        await SowService.SaveSowFilter(Filter);
        _grid.Rebind();
    }

    /// <summary>
    /// Resets to an empty filter and then saves that empty filter and rebinds, so the cleared state
    /// is also what a later first read restores.
    /// </summary>
    public async Task ClearFilter()
    {
        await SetDefaultFilters();
        OnFilter();
    }

    private async Task SetDefaultFilters()
    {
        // A null display list makes the statuses multiselect show its "-all statuses-" text.
        Filter = new SowGridFilterModel();
        _statusIdsToDisplay = null;
    }

    #endregion

    #region Elements

    /// <summary>
    /// Set by the reference capture in BuildCardBody, so it is usable only after the grid has
    /// rendered once.
    /// </summary>
    private TelerikGrid<SowGridViewModel> _grid = null!;

    private IEnumerable<DropdownItem>? _clients;
    private IEnumerable<DropdownItem>? _projects;
    private IEnumerable<DropdownItem>? _sowStatuses;
    /// <summary>
    /// Holds what the statuses multiselect shows. It is kept apart from Filter.StatusIds and is set
    /// alongside it in every path that changes statuses.
    /// </summary>
    private List<string>? _statusIdsToDisplay = null;

    private StatementOfWorkCopyOffcanvas _copyOffcanvas = null!;
    /// <summary>
    /// The status button whose id equals this value is drawn without outline. The others stay
    /// outlined.
    /// </summary>
    private string? _selectedSowStatusId = null;
    /// <summary>
    /// Null until LoadStatusCounts first completes. Until then each count passed to StatusButton is
    /// null and its badge shows no number.
    /// </summary>
    private SowCountModel? _sowCountModel;

    #endregion

    #region Render

    /// <summary>
    /// Users who pass the "Company User" policy get BuildPage. Everyone else renders RedirectTo
    /// with Url "/". The integer arguments are render-tree sequence numbers Blazor uses to match
    /// frames between renders, so keep each literal fixed when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Company User");
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(_ => BuildPage));
            layout.AddAttribute(266, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(267);
                redirect.AddComponentParameter(268, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPage(RenderTreeBuilder builder)
    {
        // Defines custom-ellipsis, which the Name, Client and Project column templates use to cut
        // long text to one line.
        builder.AddMarkupContent(5, "<style>\r\n                .custom-ellipsis {\r\n                    overflow: hidden;\r\n                    text-overflow: ellipsis;\r\n                    white-space: nowrap;\r\n                }\r\n\r\n                div.custom-ellipsis,\r\n                /* OnCellRender */\r\n                .k-grid td.custom-ellipsis,\r\n                /* OnRowRender */\r\n                .k-grid tr.custom-ellipsis .k-table-td {\r\n                    overflow: hidden;\r\n                    text-overflow: ellipsis;\r\n                    white-space: nowrap;\r\n                }\r\n            </style>\r\n            ");

        builder.OpenComponent<EnvironmentPageTitle>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(8, "Projects - ");
            title.AddContent(9, "Spark");
        }));
        builder.CloseComponent();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-md");
        builder.OpenComponent<HxCard>(15);
        builder.AddAttribute(16, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(17, "<h5>Statements Of Work</h5>")));
        builder.AddAttribute(18, "BodyTemplate", (RenderFragment)BuildCardBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The copy panel sits outside the card. Its captured reference is what CopySow calls
        // AddEditAsync on, and its SowCopied callback leads to SowCopied.
        builder.OpenComponent<StatementOfWorkCopyOffcanvas>(263);
        builder.AddComponentParameter(264, "SowCopied", EventCallback.Factory.Create<string>(this, SowCopied));
        builder.AddComponentReferenceCapture(265, value => _copyOffcanvas = (StatementOfWorkCopyOffcanvas)value);
        builder.CloseComponent();
    }

    private void BuildCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row gy-2");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-md-8");
        // With BindEvent.OnChange, the search text updates on the input's change event, not on
        // each keystroke. Each update goes through the SearchText setter, which saves and rebinds.
        builder.OpenComponent<HxInputText>(23);
        builder.AddComponentParameter(24, "Placeholder", "Search");
        builder.AddComponentParameter(25, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(26, "Value", SearchText);
        builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col-md-4");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxCheckbox>(34);
        builder.AddComponentParameter(35, "CssClass", "me-4");
        builder.AddComponentParameter(36, "Text", "Show Inactive");
        builder.AddComponentParameter(37, "Value", ShowInactive);
        builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
        builder.AddComponentParameter(39, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        builder.CloseComponent();
        builder.OpenComponent<HxButton>(41);
        builder.AddComponentParameter(42, "Text", "Clear");
        builder.AddComponentParameter(43, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(44, "Outline", (bool?)true);
        builder.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "col-md-3");
        // The value shown comes straight from Filter.ClientId, while changes go through
        // SelectedClientChanged so the project list is cleared and reloaded. No client selected
        // shows "-all clients-".
        builder.OpenComponent<HxSelect<string, DropdownItem>>(49);
        builder.AddComponentParameter(50, "Data", _clients);
        builder.AddComponentParameter(51, "AutoSort", false);
        builder.AddComponentParameter(52, "Value", Filter.ClientId);
        builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, SelectedClientChanged));
        builder.AddComponentParameter(54, "ValueExpression", (Expression<Func<string>>)(() => Filter.ClientId));
        builder.AddComponentParameter(55, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(56, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(57, "NullDataText", "Loading...");
        builder.AddComponentParameter(58, "NullText", "-all clients-");
        builder.AddComponentParameter(59, "Label", "Clients");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "col-md-3");
        // "Select a client..." shows while _projects is still null, that is, before any client has
        // loaded its projects.
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(63);
        builder.AddComponentParameter(64, "Data", _projects);
        builder.AddComponentParameter(65, "AutoSort", false);
        builder.AddComponentParameter(66, "Value", Filter.ProjectIds);
        builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedProjectsChanged));
        builder.AddComponentParameter(68, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.ProjectIds));
        builder.AddComponentParameter(69, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(70, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(71, "EmptyText", "-all projects-");
        builder.AddComponentParameter(72, "NullDataText", "Select a client...");
        builder.AddComponentParameter(73, "Label", "Projects");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "col-md-3");
        // The shown value comes from _statusIdsToDisplay, and changes go through
        // SelectedStatusesChanged, which sets both that list and the filter.
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(77);
        builder.AddComponentParameter(78, "Data", _sowStatuses);
        builder.AddComponentParameter(79, "AutoSort", false);
        builder.AddComponentParameter(80, "Value", _statusIdsToDisplay);
        builder.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedStatusesChanged));
        builder.AddComponentParameter(82, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.StatusIds));
        builder.AddComponentParameter(83, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(84, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(85, "EmptyText", "-all statuses-");
        builder.AddComponentParameter(86, "NullDataText", "Select a status...");
        builder.AddComponentParameter(87, "Label", "Statuses");
        builder.CloseComponent();
        builder.CloseElement();

        // An empty column keeps this row at four col-md-3 cells.
        builder.AddMarkupContent(88, "<div class=\"col-md-3\"></div>");
        builder.CloseElement();

        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "row");
        builder.AddAttribute(92, "style", "margin-top: 20px;");
        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "col-md");
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "d-grid gap-2");
        // Draws one button per status, each with its count from _sowCountModel. Clicking a button
        // filters the grid to that single status.
        builder.OpenComponent<HxButtonGroup>(97);
        builder.AddAttribute(98, "ChildContent", (RenderFragment)(group =>
        {
            group.AddContent(99, StatusButton(InDevelopmentStatusId, "In Development", _sowCountModel?.InDevelopment));
            group.AddContent(110, StatusButton(ExecutedStatusId, "Executed", _sowCountModel?.Executed));
            group.AddContent(122, StatusButton(SubmittedStatusId, "Submitted", _sowCountModel?.Submitted));
            group.AddContent(134, StatusButton(DraftStatusId, "Draft", _sowCountModel?.Draft));
            group.AddContent(146, StatusButton(DeniedStatusId, "Denied", _sowCountModel?.Denied));
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(159, "div");
        builder.AddAttribute(160, "class", "row");
        builder.AddAttribute(161, "style", "margin-top: 20px");
        builder.OpenElement(162, "div");
        builder.AddAttribute(163, "class", "col-md");
        // Visible only while _initialLoad is true, which covers everything up to the end of the
        // first ReadItems.
        builder.OpenComponent<TelerikLoaderContainer>(164);
        builder.AddComponentParameter(165, "Visible", _initialLoad);
        builder.AddComponentParameter(166, "Text", "Please wait...");
        builder.CloseComponent();
        // Because OnRead is set, the grid gets rows only from ReadItems, 25 per page. Sorting,
        // paging and grouping are sent to the service in args.Request.
        builder.OpenComponent<TelerikGrid<SowGridViewModel>>(168);
        builder.AddComponentParameter(169, "Height", "calc(100vh - 320px)");
        builder.AddComponentParameter(170, "Sortable", true);
        builder.AddComponentParameter(171, "Pageable", true);
        builder.AddComponentParameter(172, "Groupable", true);
        builder.AddComponentParameter(173, "PageSize", 25);
        builder.AddComponentParameter(174, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
        builder.AddComponentParameter(175, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        builder.AddComponentParameter(176, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(177, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(178, "GridColumns", (RenderFragment)BuildGridColumns);
        builder.AddComponentReferenceCapture(261, value => _grid = (TelerikGrid<SowGridViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds one status button as a fragment. Its sequence numbers start at 0 inside each
    /// fragment, so the same numbers can be reused for every status. The button is outlined unless
    /// its id is the selected one.
    /// </summary>
    private RenderFragment StatusButton(string statusId, string text, object? count) => builder =>
    {
        builder.OpenComponent<HxButton>(0);
        builder.AddComponentParameter(1, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.AddComponentParameter(2, "Outline", (bool?)(_selectedSowStatusId != statusId));
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FilterSowsByStatus(statusId)));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(5, text + " ");
            content.OpenComponent<HxBadge>(6);
            content.AddComponentParameter(7, "Color", (ThemeColor?)ThemeColor.Light);
            content.AddComponentParameter(8, "TextColor", (ThemeColor?)ThemeColor.Dark);
            content.AddAttribute(9, "ChildContent", (RenderFragment)(badge => badge.AddContent(10, count)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(179);
        builder.AddComponentParameter(180, "Field", "SowNumber");
        builder.AddComponentParameter(181, "Title", "#");
        builder.AddComponentParameter(182, "Width", "120px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(184);
        builder.AddComponentParameter(185, "Field", "SowName");
        builder.AddComponentParameter(186, "Title", "Name");
        builder.AddComponentParameter(187, "Width", "300px");
        // The name cell is clickable and opens the edit page for that row's SowId, the same as the
        // pencil icon in the Actions column.
        builder.AddAttribute(188, "Template", (RenderFragment<object>)(context => cell =>
        {
            if (context is SowGridViewModel model)
            {
                cell.OpenElement(189, "div");
                cell.AddAttribute(190, "class", "custom-ellipsis hover-link");
                cell.AddAttribute(191, "style", "cursor: pointer;");
                cell.AddAttribute(192, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditSow(model.SowId)));
                cell.AddContent(193, model.SowName);
                cell.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(195);
        builder.AddComponentParameter(196, "Field", "DateCreatedUtc");
        builder.AddComponentParameter(197, "Title", "Created");
        builder.AddComponentParameter(198, "Width", "120px");
        builder.AddAttribute(199, "Template", (RenderFragment<object>)(context => cell =>
        {
            if (context is SowGridViewModel model)
            {
                cell.OpenElement(200, "span");
                // Shows the UTC creation date in the browser's local time as a short date. A null
                // date renders an empty span.
                cell.AddContent(201, model.DateCreatedUtc?.ToLocalTime().ToString("d"));
                cell.CloseElement();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(203);
        builder.AddComponentParameter(204, "Field", "ClientName");
        builder.AddComponentParameter(205, "Title", "Client");
        builder.AddComponentParameter(206, "Width", "180px");
        // The as cast means a context that is not a SowGridViewModel renders an empty div instead
        // of throwing.
        builder.AddAttribute(207, "Template", (RenderFragment<object>)(sowContext => cell =>
        {
            cell.OpenElement(208, "div");
            cell.AddAttribute(209, "class", "custom-ellipsis");
            cell.AddContent(210, (sowContext as SowGridViewModel)?.ClientName);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(212);
        builder.AddComponentParameter(213, "Field", "ProjectName");
        builder.AddComponentParameter(214, "Title", "Project");
        builder.AddComponentParameter(215, "Width", "180px");
        builder.AddAttribute(216, "Template", (RenderFragment<object>)(sowContext => cell =>
        {
            cell.OpenElement(217, "div");
            cell.AddAttribute(218, "class", "custom-ellipsis");
            cell.AddContent(219, (sowContext as SowGridViewModel)?.ProjectName);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(221);
        // Shows the row's InvoicedView text as given, aligned right.
        builder.AddComponentParameter(222, "Field", "InvoicedView");
        builder.AddComponentParameter(223, "Title", "Invoiced");
        builder.AddComponentParameter(224, "Width", "120px");
        builder.AddComponentParameter(225, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(227);
        builder.AddComponentParameter(228, "Field", "StatusName");
        builder.AddComponentParameter(229, "Title", "Status");
        builder.AddComponentParameter(230, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
        builder.AddComponentParameter(231, "Width", "140px");
        // The badge colour comes from GetStatusColor for the row's StatusId, and the badge text is
        // the row's StatusName.
        builder.AddAttribute(232, "Template", (RenderFragment<object>)(context => cell =>
        {
            if (context is SowGridViewModel sow)
            {
                cell.OpenComponent<HxBadge>(233);
                cell.AddComponentParameter(234, "Type", (BadgeType?)BadgeType.RoundedPill);
                cell.AddComponentParameter(235, "CssClass", "w-100");
                cell.AddComponentParameter(236, "Color", (ThemeColor?)GetStatusColor(sow.StatusId));
                cell.AddAttribute(237, "ChildContent", (RenderFragment)(badge => badge.AddContent(238, sow.StatusName)));
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // Each row gets a pencil icon that opens the edit page and a copy icon that opens the copy
        // panel, both for that row's SowId.
        builder.OpenComponent<GridColumn>(240);
        builder.AddComponentParameter(241, "Title", "Actions");
        builder.AddComponentParameter(242, "Width", "120px");
        builder.AddAttribute(243, "Template", (RenderFragment<object>)(context => cell =>
        {
            if (context is SowGridViewModel sow)
            {
                cell.OpenElement(244, "div");
                cell.AddAttribute(245, "class", "hover-target");

                cell.OpenComponent<HxTooltip>(246);
                cell.AddComponentParameter(247, "Text", "Edit this SOW");
                cell.AddAttribute(248, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(249);
                    tooltip.AddComponentParameter(250, "Icon", (IconBase)BootstrapIcon.PencilFill);
                    tooltip.AddComponentParameter(251, "style", "cursor: pointer;margin-left: 10px;");
                    tooltip.AddComponentParameter(252, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditSow(sow.SowId)));
                    tooltip.CloseComponent();
                }));
                cell.CloseComponent();

                cell.OpenComponent<HxTooltip>(254);
                cell.AddComponentParameter(255, "Text", "Copy this SOW");
                cell.AddAttribute(256, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(257);
                    tooltip.AddComponentParameter(258, "Icon", (IconBase)BootstrapIcon.Copy);
                    tooltip.AddComponentParameter(259, "style", "cursor: pointer;margin-left: 10px;");
                    tooltip.AddComponentParameter(260, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => CopySow(sow.SowId)));
                    tooltip.CloseComponent();
                }));
                cell.CloseComponent();

                cell.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Maps a status id to a badge colour, for example DraftStatusId to Warning. Any id not listed,
    /// including null, falls through to Dark.
    /// </summary>
    private static ThemeColor GetStatusColor(string statusId) => statusId switch
    {
        DraftStatusId => ThemeColor.Warning,
        DeniedStatusId => ThemeColor.Danger,
        SubmittedStatusId => ThemeColor.Primary,
        ExecutedStatusId => ThemeColor.Success,
        InDevelopmentStatusId => ThemeColor.Info,
        "2ac943a9-bcf0-4b2c-a44a-ff4ff425c8b4" => ThemeColor.Secondary,
        _ => ThemeColor.Dark
    };

    #endregion

    /// <summary>
    /// Supplies interactive WebAssembly rendering with prerendering turned off, since false is
    /// passed as the prerender argument.
    /// </summary>
    internal sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
