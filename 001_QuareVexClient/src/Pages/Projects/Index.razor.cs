/*
 * Builds the projects list page by hand in BuildRenderTree: a page shown only to users who pass
 * the "Company User" policy, with a search box, an inactive toggle, client and type multi-selects,
 * and a server-backed Telerik grid whose rows carry navigation icons. All filter state lives in
 * one ProjectGridFilterModel held in Filter. The SearchText, ClientIds, TypeIds and ShowInactive
 * setters write into it, save it through ProjectService.SaveProjectFilter and call Rebind on the
 * grid. Rebind makes the grid raise OnRead, which runs ReadItems. On the first read, ReadItems
 * restores a saved filter or resets to defaults, then sends the filter and the grid's paging and
 * sorting request to ProjectService. The selector lists for the two multi-selects are loaded in
 * parallel during initialization.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using Environment = QuareVex.Client.Components.Generic.Environment.EnvironmentPageTitle;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Extensions;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Helpers;
using QuareVex.Client.Components.Generic;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Client.Services.Api.Dashboard;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using ThemeColor = Havit.Blazor.Components.Web.Bootstrap.ThemeColor;
using ButtonSize = Havit.Blazor.Components.Web.Bootstrap.ButtonSize;
using BadgeType = Havit.Blazor.Components.Web.Bootstrap.BadgeType;

namespace QuareVex.Client.Pages.Projects;

[Route("/projects")]
[Layout(typeof(MainLayout))]
[Index.WebAssemblyWithoutPrerendering]
public class Index : ComponentBase, IDisposable
{
    /// <summary>
    /// These services are set by dependency injection before initialization; the null! initializers
    /// only silence nullable warnings until then.
    /// </summary>
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    /// <summary>
    /// Gates ReadItems: when DebounceAsync returns true for the current search text, the grid read
    /// is abandoned; the delay is in milliseconds.
    /// </summary>
    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    private int _debounceDelay = 300;

    /// <summary>
    /// Holds all filter state that is persisted and sent with each grid read; it is replaced as a
    /// whole when a saved filter is restored or the filter is cleared.
    /// </summary>
    private ProjectGridFilterModel Filter { get; set; } = new ProjectGridFilterModel();
    private string _searchText = null!;
    /// <summary>
    /// Passed to DebounceAsync as the minimum character count; it is not assigned in this class, so
    /// it stays at zero.
    /// </summary>
    private int _minimumChars;

    /// <summary>
    /// Set by the reference capture in RenderBody; OnFilter calls Rebind on it, so a filter change
    /// made before the grid has rendered would find it unset.
    /// </summary>
    private TelerikGrid<ProjectGridViewModel> _grid = null!;
    /// <summary>
    /// True until the first ReadItems finishes: it makes that first read restore the saved filter,
    /// and it keeps the loader overlay visible.
    /// </summary>
    private bool _initialLoad = true;

    /// <summary>
    /// Option lists for the client multi-select; while it is null the multi-select shows its
    /// "Loading..." text.
    /// </summary>
    private IEnumerable<DropdownItem> _clients = null!;
    /// <summary>
    /// Selection shown by the client multi-select, kept separate from Filter.ClientIds so a restore
    /// or reset can update what the control displays.
    /// </summary>
    private List<string> _clientIdsToDisplay = null!;

    private IEnumerable<DropdownItem> _types = null!;
    private List<string> _typeIdsToDisplay = null!;

    /// <summary>
    /// Shared by the clickable action icons; the dimmed edit icon uses its own style without the
    /// pointer cursor.
    /// </summary>
    private const string ClickableIconStyle = "cursor: pointer;margin-left: 10px;";

    /// <summary>
    /// Emitted as raw markup at the top of the page: custom-ellipsis truncates the grid's name
    /// cells to one line, and the offcanvas rule sets panel height to 90% of the viewport.
    /// </summary>
    private const string PageStyles = """
        <style>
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
                    </style>
        """;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Blazor renders once before this await completes, so the multi-selects first appear with
        // null data and fill in when the selectors arrive.
        await LoadSelectorData();
    }
    private async Task LoadSelectorData()
    {
        // Starts both selector requests before awaiting either one, so they run concurrently; the
        // task completes when both are done, and it faults if either one throws.
        await Task.WhenAll(
            GetClientSelectors(),
            GetTypeSelectors()
        );
    }
    private async Task GetClientSelectors()
    {
        var clients = await ClientService.GetSelector();
        _clients = clients as List<DropdownItem>;
    }
    private async Task GetTypeSelectors()
    {
        _types = await ProjectService.GetTypeSelector();
    }
    private async Task EditProject(ProjectGridViewModel project)
    {
        // The first false is forceLoad and the second is replace, so this is client-side routing
        // that adds a browser history entry; the other navigation helpers use the same arguments.
        NavigationManager.NavigateTo($"/projects/edit/{project.Id}", false, false);
    }
    private async Task AddProject()
    {
        NavigationManager.NavigateTo($"/projects/edit", false, false);
    }
    private async Task LoadProjectPlanner(string projectId)
    {
        NavigationManager.NavigateTo($"/projects/projectplanner/{projectId}", false, false);
    }
    private async Task LoadPowerTable(string projectId)
    {
        NavigationManager.NavigateTo($"/projects/powertable/{projectId}", false, false);
    }
    private async Task ViewProjectDiscussion(string projectId)
    {
        NavigationManager.NavigateTo($"/projects/{projectId}/posts", false, false);
    }
    /// <summary>
    /// Updates the displayed selection first, then the ClientIds setter stores the list in Filter,
    /// saves the filter and rebinds the grid.
    /// </summary>
    private void SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        ClientIds = args;
    }
    /// <summary>
    /// Same flow as SelectedClientsChanged, applied to the project type and status selection.
    /// </summary>
    private void SelectedTypesChanged(List<string> args)
    {
        _typeIdsToDisplay = args;
        TypeIds = args;
    }
    /// <summary>
    /// Handles every grid OnRead, whether it comes from paging, sorting or grouping, or from Rebind
    /// after a filter change; the grid receives its data through args.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        // Returning early leaves args without data, so the grid is not given a new result for this
        // read.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay)) return;

        // Runs only on the first read, so the saved filter is restored once rather than on every
        // page change.
        if (_initialLoad && ProjectService != null)
        {
            var projectFilter = await ProjectService.GetProjectFilter();
            if (projectFilter != null)
            {
                // The restored model replaces Filter wholesale, and its client and type lists are
                // copied into the display fields so the multi-selects show the restored selection.
                Filter = projectFilter;
                _clientIdsToDisplay = Filter.ClientIds;
                _typeIdsToDisplay = Filter.TypeIds;
            }
            else
            {
                // No saved filter exists, so the page starts from an empty model with nothing
                // selected.
                await SetDefaultFilters();
            }
        }

        // The request model is built through the property getters, so a null search text goes out
        // as "" and null id lists go out as empty lists; args.Request carries the grid's paging,
        // sorting and grouping. The next statement writes the service result back into args for
        // the grid.
        var model = new ProjectGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive,
            ClientIds = ClientIds,
            TypeIds = TypeIds
        };

        (await ProjectService.GetProjectGridModels(model)).ToTelerikDataClientResult(args);

        // Cleared only after a completed read, so a debounced early return keeps the first-load
        // restore pending.
        _initialLoad = false;
    }
    public void Dispose()
    {
    }
    /// <summary>
    /// Backs the search box; setting it stores the text, then starts OnFilter without awaiting it,
    /// so saving and rebinding run in the background.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            _ = OnFilter();
        }
    }
    /// <summary>
    /// Reads as an empty list when the filter has none; the setter persists the new list and
    /// triggers a grid reload the same way SearchText does.
    /// </summary>
    private List<string> ClientIds
    {
        get => Filter.ClientIds ?? [];
        set
        {
            Filter.ClientIds = value;
            _ = OnFilter();
        }
    }
    private List<string> TypeIds
    {
        get => Filter.TypeIds ?? [];
        set
        {
            Filter.TypeIds = value;
            _ = OnFilter();
        }
    }
    /// <summary>
    /// Bound to the "Show Inactive" checkbox; toggling it saves the filter and rebinds, like the
    /// other filter setters.
    /// </summary>
    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            _ = OnFilter();
        }
    }
    /// <summary>
    /// Saves the filter before calling Rebind, so the stored filter matches the one the next
    /// ReadItems sends.
    /// </summary>
    private async Task OnFilter()
    {
        await ProjectService.SaveProjectFilter(Filter);
        _grid.Rebind();
    }
    /// <summary>
    /// Resets the filter to a fresh model and clears both displayed selections, then saves that
    /// default filter and reloads the grid through OnFilter.
    /// </summary>
    public async Task ClearFilter()
    {
        await SetDefaultFilters();
        OnFilter();
    }
    private async Task SetDefaultFilters()
    {
        // A new model has null search text and null id lists, which the property getters turn into
        // "" and empty lists.
        Filter = new ProjectGridFilterModel();
        _clientIdsToDisplay = null!;
        _typeIdsToDisplay = null!;
    }

    /// <summary>
    /// Wraps the whole page in a TelerikLayout and an AuthorizeView with the "Company User" policy;
    /// users who fail the policy get a RedirectTo component pointing at "/" instead of the page.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Company User");
            // The authentication state is not used; the RenderPage method group is converted to
            // the RenderFragment that is returned.
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderPage));
            layout.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(6);
                redirect.AddComponentParameter(7, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits the page styles, the environment page title, and one full-width HxCard whose header
    /// and body come from RenderHeader and RenderBody.
    /// </summary>
    private void RenderPage(RenderTreeBuilder page)
    {
        page.AddMarkupContent(0, PageStyles);
        page.OpenComponent<Environment>(1);
        page.AddAttribute(2, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(3, "Projects - ");
            title.AddContent(4, "Spark");
        }));
        page.CloseComponent();
        page.OpenElement(5, "div");
        page.AddAttribute(6, "class", "row");
        page.OpenElement(7, "div");
        page.AddAttribute(8, "class", "col-md");
        page.OpenComponent<HxCard>(9);
        page.AddAttribute(10, "HeaderTemplate", (RenderFragment)RenderHeader);
        page.AddAttribute(11, "BodyTemplate", (RenderFragment)RenderBody);
        page.CloseComponent();
        page.CloseElement();
        page.CloseElement();
    }

    /// <summary>
    /// Places the "Projects" heading opposite the New Project button. Users who pass
    /// "Permissions.Project.Edit" get an active button; others get a disabled button inside a
    /// tooltip that explains why.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder header)
    {
        header.OpenElement(0, "div");
        header.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        header.AddMarkupContent(2, "<h5>Projects</h5>");
        header.OpenComponent<AuthorizeView>(3);
        header.AddComponentParameter(4, "Policy", "Permissions.Project.Edit");
        header.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => button =>
        {
            button.OpenComponent<HxButton>(0);
            button.AddComponentParameter(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await AddProject()));
            button.AddComponentParameter(2, "Color", (ThemeColor?)ThemeColor.Primary);
            button.AddComponentParameter(3, "Size", (ButtonSize?)ButtonSize.Small);
            button.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, "New Project")));
            button.CloseComponent();
        }));
        header.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => tooltip =>
        {
            tooltip.OpenComponent<HxTooltip>(0);
            tooltip.AddComponentParameter(1, "Text", "You don't have the required permission to edit projects.");
            tooltip.AddAttribute(2, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<HxButton>(3);
                // Passed as a nullable bool because that is the parameter type the component
                // declares; the casts on Color and Size follow the same pattern.
                button.AddComponentParameter(4, "Enabled", (bool?)false);
                button.AddComponentParameter(5, "Color", (ThemeColor?)ThemeColor.Primary);
                button.AddComponentParameter(6, "Size", (ButtonSize?)ButtonSize.Small);
                button.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "New Project")));
                button.CloseComponent();
            }));
            tooltip.CloseComponent();
        }));
        header.CloseComponent();
        header.CloseElement();
    }

    /// <summary>
    /// Lays out two rows: the filter controls (search, inactive toggle, Clear, and the two
    /// multi-selects), then the loader and the grid.
    /// </summary>
    private void RenderBody(RenderTreeBuilder body)
    {
        body.OpenElement(0, "div");
        body.AddAttribute(1, "class", "row gy-2");

        body.OpenElement(2, "div");
        body.AddAttribute(3, "class", "col-md-8");
        body.OpenComponent<HxInputText>(4);
        body.AddComponentParameter(5, "Placeholder", "Search");
        // Commits the value on change instead of on every keystroke, so each save and grid reload
        // happens once per edit.
        body.AddComponentParameter(6, "BindEvent", BindEvent.OnChange);
        body.AddComponentParameter(7, "Value", SearchText);
        // Assigning through the SearchText setter is what saves the filter and rebinds the grid.
        body.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        body.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        body.CloseComponent();
        body.CloseElement();

        body.OpenElement(10, "div");
        body.AddAttribute(11, "class", "col-md-4");
        body.OpenElement(12, "div");
        body.AddAttribute(13, "class", "d-inline-flex align-items-center");
        body.OpenComponent<HxCheckbox>(14);
        body.AddComponentParameter(15, "CssClass", "me-4");
        body.AddComponentParameter(16, "Text", "Show Inactive");
        body.AddComponentParameter(17, "Value", ShowInactive);
        body.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
        body.AddComponentParameter(19, "ValueExpression", (Expression<Func<bool>>)(() => ShowInactive));
        body.CloseComponent();
        body.OpenComponent<HxButton>(20);
        body.AddComponentParameter(21, "Text", "Clear");
        body.AddComponentParameter(22, "Color", (ThemeColor?)ThemeColor.Secondary);
        body.AddComponentParameter(23, "Outline", (bool?)true);
        // ClearFilter matches the EventCallback factory's Func<Task> overload, so the component
        // re-renders after the reset.
        body.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        body.CloseComponent();
        body.CloseElement();
        body.CloseElement();

        body.OpenElement(25, "div");
        body.AddAttribute(26, "class", "col-md-4");
        // The client list allows typing to filter it. Value is bound to the display list, while
        // ValueExpression points at Filter.ClientIds.
        body.AddContent(27, RenderMultiSelect(_clients, _clientIdsToDisplay, SelectedClientsChanged, () => Filter.ClientIds, "-all clients-", "Clients", true));
        body.CloseElement();

        body.OpenElement(28, "div");
        body.AddAttribute(29, "class", "col-md-4");
        // Same control for project types and statuses, but without text filtering.
        body.AddContent(30, RenderMultiSelect(_types, _typeIdsToDisplay, SelectedTypesChanged, () => Filter.TypeIds, "-all project types-", "Project Types / Status", false));
        body.CloseElement();

        // Adds two empty spacer columns after the multi-selects.
        body.AddMarkupContent(31, "<div class=\"col-md-2\"></div>\r\n<div class=\"col-md-2\"></div>");
        body.CloseElement();

        body.OpenElement(32, "div");
        body.AddAttribute(33, "class", "row");
        body.AddAttribute(34, "style", "margin-top: 20px");
        body.OpenElement(35, "div");
        body.AddAttribute(36, "class", "col-md");
        body.OpenComponent<TelerikLoaderContainer>(37);
        // Shows the overlay until the first read finishes and a later render sees _initialLoad as
        // false.
        body.AddComponentParameter(38, "Visible", _initialLoad);
        body.AddComponentParameter(39, "Text", "Please wait...");
        body.CloseComponent();
        body.OpenComponent<TelerikGrid<ProjectGridViewModel>>(40);
        body.AddComponentParameter(41, "Height", "calc(100vh - 270px)");
        body.AddComponentParameter(42, "Sortable", true);
        body.AddComponentParameter(43, "Pageable", true);
        body.AddComponentParameter(44, "Groupable", true);
        // Paging, sorting and grouping are not done in memory; each page of 25 rows is requested
        // through OnRead and ReadItems.
        body.AddComponentParameter(45, "PageSize", 25);
        body.AddComponentParameter(46, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
        body.AddComponentParameter(47, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        body.AddComponentParameter(48, "SelectionMode", GridSelectionMode.None);
        body.AddComponentParameter(49, "FilterMode", GridFilterMode.FilterMenu);
        body.AddAttribute(50, "GridColumns", (RenderFragment)RenderGridColumns);
        // Captures the grid instance so OnFilter can call Rebind on it.
        body.AddComponentReferenceCapture(51, grid => _grid = (TelerikGrid<ProjectGridViewModel>)grid);
        body.CloseComponent();
        body.CloseElement();
        body.CloseElement();
    }

    /// <summary>
    /// Shared builder for both multi-selects. AllowFiltering is added only when it is requested, so
    /// otherwise the component default applies. The Action is wrapped in an EventCallback, so the
    /// page re-renders after each selection. AutoSort false keeps the order the service returned.
    /// </summary>
    private RenderFragment RenderMultiSelect(IEnumerable<DropdownItem> data, List<string> value, Action<List<string>> valueChanged, Expression<Func<List<string>>> valueExpression, string emptyText, string label, bool allowFiltering) => select =>
    {
        select.OpenComponent<HxMultiSelect<string, DropdownItem>>(0);
        if (allowFiltering)
        {
            select.AddComponentParameter(1, "AllowFiltering", (bool?)true);
        }
        select.AddComponentParameter(2, "Data", data);
        select.AddComponentParameter(3, "AutoSort", false);
        select.AddComponentParameter(4, "Value", value);
        select.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, valueChanged));
        select.AddComponentParameter(6, "ValueExpression", valueExpression);
        select.AddComponentParameter(7, "TextSelector", (Func<DropdownItem, string>)(item => item.Name));
        select.AddComponentParameter(8, "ValueSelector", (Func<DropdownItem, string>)(item => item.Value));
        select.AddComponentParameter(9, "EmptyText", emptyText);
        select.AddComponentParameter(10, "NullDataText", "Loading...");
        select.AddComponentParameter(11, "Label", label);
        select.CloseComponent();
    };

    /// <summary>
    /// Defines the grid columns: Name, Client, Product Owner, Lead Developer, Status, a locked
    /// Actions column, and a Tenant column that appears only for users who pass the "System Admin"
    /// policy.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<GridColumn>(0);
        columns.AddComponentParameter(1, "Field", "Name");
        columns.AddComponentParameter(2, "Title", "Name");
        columns.AddComponentParameter(3, "Width", "300px");
        // The grid passes the row as object; the as cast yields null for anything else, and
        // RenderNameCell then renders nothing.
        columns.AddAttribute(4, "Template", (RenderFragment<object>)(context => RenderNameCell(context as ProjectGridViewModel)));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(5);
        columns.AddComponentParameter(6, "Field", "ClientName");
        columns.AddComponentParameter(7, "Title", "Client");
        columns.AddComponentParameter(8, "Width", "300px");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(9);
        columns.AddComponentParameter(10, "Field", "ProductOwnerName");
        columns.AddComponentParameter(11, "Title", "Product Owner");
        columns.AddComponentParameter(12, "Width", "120px");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(13);
        columns.AddComponentParameter(14, "Field", "LeadDeveloperName");
        columns.AddComponentParameter(15, "Title", "Lead Developer");
        columns.AddComponentParameter(16, "Width", "120px");
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(17);
        columns.AddComponentParameter(18, "Field", "TypeName");
        columns.AddComponentParameter(19, "Title", "Status");
        columns.AddComponentParameter(20, "Width", "140px");
        // Nullable cast because the column's TextAlign parameter is nullable; the status badge is
        // centred in the cell.
        columns.AddComponentParameter(21, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
        columns.AddAttribute(22, "Template", (RenderFragment<object>)(context => RenderStatusCell(context as ProjectGridViewModel)));
        columns.CloseComponent();

        columns.OpenComponent<GridColumn>(23);
        columns.AddComponentParameter(24, "Title", "Actions");
        columns.AddComponentParameter(25, "Width", "180px");
        // A locked column stays in view while the grid scrolls horizontally, so the action icons
        // remain reachable.
        columns.AddComponentParameter(26, "Locked", true);
        columns.AddAttribute(27, "Template", (RenderFragment<object>)(context => RenderActionsCell(context as ProjectGridViewModel)));
        columns.CloseComponent();

        // The Tenant column is declared inside the AuthorizeView, so it exists only when the
        // "System Admin" policy passes.
        columns.OpenComponent<AuthorizeView>(28);
        columns.AddComponentParameter(29, "Policy", "System Admin");
        columns.AddAttribute(30, "ChildContent", (RenderFragment<AuthenticationState>)(context => tenant =>
        {
            tenant.OpenComponent<GridColumn>(0);
            tenant.AddComponentParameter(1, "Field", "TenantName");
            tenant.AddComponentParameter(2, "Title", "Tenant");
            tenant.AddComponentParameter(3, "Width", "180px");
            tenant.CloseComponent();
        }));
        columns.CloseComponent();
    }

    /// <summary>
    /// With edit permission the project name is a clickable link that opens the edit page; without
    /// it the name is plain text. Both forms use custom-ellipsis, so long names are cut to one
    /// line.
    /// </summary>
    private RenderFragment RenderNameCell(ProjectGridViewModel? model) => cell =>
    {
        if (model == null) return;

        cell.OpenComponent<AuthorizeView>(0);
        cell.AddComponentParameter(1, "Policy", "Permissions.Project.Edit");
        cell.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(saveContext => link =>
        {
            link.OpenElement(0, "div");
            link.AddAttribute(1, "class", "custom-ellipsis hover-link");
            link.AddAttribute(2, "style", "cursor: pointer;");
            link.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditProject(model)));
            link.AddContent(4, model.Name);
            link.CloseElement();
        }));
        cell.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext => text =>
        {
            text.OpenElement(0, "div");
            text.AddAttribute(1, "class", "custom-ellipsis");
            text.AddContent(2, model.Name);
            text.CloseElement();
        }));
        cell.CloseComponent();
    };

    /// <summary>
    /// Maps the row's TypeId to a badge colour through a fixed set of ids, three of which share
    /// Secondary. If the id is not listed, or the row is null, color is null and the type name is
    /// written as plain text. For example, an unlisted TypeId whose TypeName is "Paused" renders
    /// the word Paused with no badge.
    /// </summary>
    private static RenderFragment RenderStatusCell(ProjectGridViewModel? project) => cell =>
    {
        ThemeColor? color = project?.TypeId switch
        {
            "4da1368a-75f0-46b9-b4bb-81941015efdc" => ThemeColor.Warning,
            "5a4355a6-e41a-4a33-b2c7-5fa11be79376" => ThemeColor.Success,
            "a3df39a0-9ab0-4fc4-8a8b-b3a1fa9d06c0" => ThemeColor.Primary,
            "c072b2f2-c65f-4402-951e-310c0fa66728" => ThemeColor.Secondary,
            "6cff3624-9f17-4f30-bd2f-8f75c08ef82b" => ThemeColor.Secondary,
            "946b057b-2cbe-4bdf-a1df-e32d2239c2d4" => ThemeColor.Secondary,
            _ => null
        };

        if (color == null)
        {
            cell.AddContent(0, project?.TypeName);
            return;
        }

        // w-100 stretches the pill across the 140px column, so every badge in the column has the
        // same width.
        cell.OpenComponent<HxBadge>(1);
        cell.AddComponentParameter(2, "Type", (BadgeType?)BadgeType.RoundedPill);
        cell.AddComponentParameter(3, "CssClass", "w-100");
        cell.AddComponentParameter(4, "Color", color);
        cell.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, project?.TypeName)));
        cell.CloseComponent();
    };

    /// <summary>
    /// Shows a row of icons: edit (active only with "Permissions.Project.Edit", otherwise dimmed
    /// and unclickable), Project Planner, Discussion, Power Table, Sprint Reviews, and a Google
    /// Drive icon when the project has a folder id. They are wrapped in a hover-target div.
    /// </summary>
    private RenderFragment RenderActionsCell(ProjectGridViewModel? project) => cell =>
    {
        if (project == null) return;

        cell.OpenElement(0, "div");
        cell.AddAttribute(1, "class", "hover-target");
        cell.OpenComponent<AuthorizeView>(2);
        cell.AddComponentParameter(3, "Policy", "Permissions.Project.Edit");
        cell.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(saveContext =>
            IconWithTooltip("Edit this project", BootstrapIcon.PencilFill, ClickableIconStyle,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => EditProject(project)))));
        cell.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(saveContext =>
            IconWithTooltip("You don't have the required permission to edit projects.", BootstrapIcon.PencilFill, "margin-left: 10px;opacity:50%;", null)));
        cell.CloseComponent();

        cell.AddContent(6, IconWithTooltip("Project Planner", BootstrapIcon.Columns, ClickableIconStyle,
            EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadProjectPlanner(project.Id))));
        cell.AddContent(7, IconWithTooltip("Project Discussion", BootstrapIcon.Chat, ClickableIconStyle,
            EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewProjectDiscussion(project.Id))));
        cell.AddContent(8, IconWithTooltip("Power Table", BootstrapIcon.Lightning, ClickableIconStyle,
            EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadPowerTable(project.Id))));
        cell.AddContent(9, IconWithTooltip("Sprint Reviews", BootstrapIcon.PersonWalking, ClickableIconStyle,
            EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo($"/projects/client/{project.ClientId}/project/{project.Id}/sprintreviews", false, false))));

        // The Drive icon is emitted only when a folder id exists, so rows without one show one
        // icon fewer.
        if (project.GoogleDriveFolderId != null)
        {
            cell.AddContent(10, IconWithTooltip("Google Drive Items", BootstrapIcon.Google, ClickableIconStyle,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo($"/projects/{project.Id}/google", false, false))));
        }
        cell.CloseElement();
    };

    /// <summary>
    /// Wraps an HxIcon in an HxTooltip. The onclick parameter is added only when a callback is
    /// given, so icons built with null are inert.
    /// </summary>
    private static RenderFragment IconWithTooltip(string text, IconBase icon, string style, EventCallback<MouseEventArgs>? onClick) => tooltip =>
    {
        tooltip.OpenComponent<HxTooltip>(0);
        tooltip.AddComponentParameter(1, "Text", text);
        tooltip.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxIcon>(3);
            content.AddComponentParameter(4, "Icon", icon);
            content.AddComponentParameter(5, "style", style);
            if (onClick.HasValue)
            {
                content.AddComponentParameter(6, "onclick", onClick.Value);
            }
            content.CloseComponent();
        }));
        tooltip.CloseComponent();
    };

    /// <summary>
    /// Supplies the render mode named on Index; passing false to InteractiveWebAssemblyRenderMode
    /// turns prerendering off.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
