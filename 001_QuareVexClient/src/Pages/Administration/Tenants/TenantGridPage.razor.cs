/*
 * Renders an administration page that lists tenants in a server-paged Telerik grid, with a search
 * box, an inactive toggle and an editor panel. BuildRenderTree builds the render tree by hand and
 * wraps everything in an AuthorizeView. Users who pass the "System Admin" policy see the page;
 * everyone else is redirected to the root. The search box and checkbox write into the shared
 * Filter object through the SearchText and ShowInactive setters, which reset paging and call
 * Rebind on the captured grid. The grid then raises OnRead, and ReadItems sends the filter
 * together with the grid's own request in one TenantService.GetGrid call. Clicking a tenant name
 * or the pencil icon opens TenantEditModal, and closing it runs the same reload path.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Tenants;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using BadgeType = Havit.Blazor.Components.Web.Bootstrap.BadgeType;
using BindEvent = Havit.Blazor.Components.Web.Bootstrap.BindEvent;
using ButtonSize = Havit.Blazor.Components.Web.Bootstrap.ButtonSize;
using ThemeColor = Havit.Blazor.Components.Web.Bootstrap.ThemeColor;

namespace QuareVex.Client.Pages.Administration.Tenants
{
    /// <summary>
    ///     The tenant main management page
    /// </summary>
    [Route("/administration/tenants")]
    [Authorize]
    [Layout(typeof(MainLayout))]
    [NoPrerenderRenderMode]
    public class TenantGridPage : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to every plain element so that component-scoped CSS
        /// selectors match them.
        /// </summary>
        private const string CssScope = "b-0liwku0bqv";
        /// <summary>
        /// Inline style shared by both action icons in the Actions column.
        /// </summary>
        private const string IconStyle = "cursor: pointer; margin-left: 10px;";

        /// <summary>
        /// Assigned by the reference capture when the grid renders; OnFilter calls Rebind on it, so
        /// it must be set before any filter change reaches OnFilter.
        /// </summary>
        private TelerikGrid<TenantGridModel> _grid = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private StateContainer StateContainer { get; set; } = null!;
        [Inject] private TenantService TenantService { get; set; } = null!;

        [Inject] private IAuthorizationService AuthService { get; set; } = null!;
        /// <summary>
        /// Null until the modal's reference capture runs; AddEditAsync checks for that before using
        /// it.
        /// </summary>
        private TenantEditModal? TenantEditModal { get; set; }
        /// <summary>
        /// The single filter object read by the input bindings and by ReadItems; ClearFilter
        /// replaces it rather than mutating it.
        /// </summary>
        private TenantGridFilterModel Filter { get; set; } = new();
        /// <summary>
        /// Keeps the overlay loader visible until the first read returns; nothing sets it back to
        /// true, so later reloads show only the grid's own loader container.
        /// </summary>
        private bool _initialLoad = true;

        /// <summary>
        /// Called by the grid whenever it needs data: on first render, on paging, sorting, grouping
        /// or column filtering, and after Rebind.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            var filter = Filter ?? new TenantGridFilterModel();
            // SearchText reads back as an empty string when unset, so the request carries ""
            // rather than null search text.
            filter.SearchText = SearchText;
            filter.ShowInactive = ShowInactive;
            // The grid's DataSourceRequest carries page, page size, sort, group and column-filter
            // state, so all of these are applied by the service, not in the browser.
            filter.DataSourceRequest = args.Request;
            var data = await TenantService.GetGrid(filter);
            // Passes the service result back to the grid through args, which is how an OnRead
            // handler supplies rows and totals.
            data.ToTelerikDataClientResult(args);
            // Cleared only after GetGrid returns; if that call throws, this line is skipped.
            _initialLoad = false;
        }

        /// <summary>
        /// The Add Tenant button passes null; the grid cells pass the row's Id. Returns without
        /// doing anything if the modal reference has not been captured yet.
        /// </summary>
        private async Task AddEditAsync(string? tenantId = null)
        {
            if (TenantEditModal == null)
            {
                return;
            }

            await TenantEditModal.AddEditAsync(tenantId);
        }

        #region Filter Logic

        /// <summary>
        /// Two-way bound to the grid's Page parameter through PageChanged, so setting it to 1 moves
        /// the grid back to the first page on the next render.
        /// </summary>
        private int CurrentPage { get; set; } = 1;

        /// <summary>
        /// Its setter is the target of the search input's ValueChanged, so each committed search
        /// resets paging and reloads. A null search text reads back as "".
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

        /// <summary>
        /// Its setter is the target of the checkbox's ValueChanged, so toggling it reloads the grid
        /// from page 1.
        /// </summary>
        private bool ShowInactive
        {
            get => Filter.ShowInactive;
            set
            {
                Filter.ShowInactive = value;
                OnFilter();
            }
        }

        private void OnFilter()
        {
            // Resetting the page matters: with 25-row pages, a user on page 3 whose search leaves
            // 10 matches would otherwise ask for rows 51 to 75 and see an empty grid.
            CurrentPage = 1;
            // Rebind makes the grid raise OnRead again, which reaches ReadItems with the updated
            // filter.
            _grid.Rebind();
        }

        public void ClearFilter()
        {
            // A fresh instance returns the search text and inactive flag to the model's defaults
            // before reloading from page 1.
            Filter = new TenantGridFilterModel();
            OnFilter();
        }

        #endregion

        #region Rendering

        /// <summary>
        /// The numbers passed to the builder are sequence numbers that identify each frame for
        /// Blazor's diffing. They must stay fixed for each call site; gaps between them are
        /// harmless. The policy check here comes on top of the route-level [Authorize] attribute.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                layoutBuilder.AddComponentParameter(3, "Policy", "System Admin");
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
                layoutBuilder.AddAttribute(153, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Signed-in users who fail the "System Admin" policy are sent to the site root by the
        /// RedirectTo component.
        /// </summary>
        private void RenderNotAuthorized(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RedirectTo>(154);
            builder.AddComponentParameter(155, "Url", "/");
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the page title, then a Bootstrap row and column holding one card whose header
        /// and body come from the two methods below.
        /// </summary>
        private void RenderAuthorized(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EnvironmentPageTitle>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(7, "Manage Tenants - ");
                titleBuilder.AddContent(8, "Spark");
            }));
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md");
            builder.AddAttribute(15, CssScope);

            builder.OpenComponent<HxCard>(16);
            builder.AddAttribute(17, "HeaderTemplate", (RenderFragment)RenderCardHeader);
            builder.AddAttribute(27, "BodyTemplate", (RenderFragment)RenderCardBody);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderCardHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex w-100 justify-content-between");
            builder.AddAttribute(20, CssScope);
            // CssScope is placed inside the markup string as well, so the heading matches the
            // scoped styles like the built elements.
            builder.AddMarkupContent(21, $"<h5 {CssScope}>Tenant Management</h5>\r\n                                ");

            builder.OpenComponent<HxButton>(22);
            builder.AddComponentParameter(23, "Size", (ButtonSize?)ButtonSize.Small);
            builder.AddComponentParameter(24, "Color", (ThemeColor?)ThemeColor.Primary);
            // Passing null opens the editor for a new tenant.
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await AddEditAsync(null)));
            builder.AddComponentParameter(26, "Text", "Add Tenant");
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderCardBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "row");
            builder.AddAttribute(30, CssScope);

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-md-8");
            builder.AddAttribute(33, CssScope);
            builder.OpenComponent<HxInputText>(34);
            // OnChange binding updates SearchText only when the input commits its value, not on
            // every keystroke, so each committed search costs one reload.
            builder.AddComponentParameter(35, "BindEvent", BindEvent.OnChange);
            builder.AddComponentParameter(36, "Placeholder", "Search Name, Admin Name");
            builder.AddComponentParameter(37, "Value", SearchText);
            // Assigning through the property, not the Filter field, is what triggers the page
            // reset and rebind.
            builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
            builder.AddComponentParameter(39, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => SearchText));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "col-md-4");
            builder.AddAttribute(43, CssScope);
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "d-inline-flex align-items-center");
            builder.AddAttribute(46, CssScope);

            builder.OpenComponent<HxCheckbox>(47);
            builder.AddComponentParameter(48, "CssClass", "me-4");
            builder.AddComponentParameter(49, "Text", "Show Inactive");
            builder.AddComponentParameter(50, "Value", ShowInactive);
            // Assigning through ShowInactive triggers the same reset and reload as a search.
            builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
            builder.AddComponentParameter(52, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => ShowInactive));
            builder.CloseComponent();

            builder.OpenComponent<HxButton>(54);
            builder.AddComponentParameter(55, "Text", "Clear");
            builder.AddComponentParameter(56, "Color", (ThemeColor?)ThemeColor.Dark);
            builder.AddComponentParameter(57, "Outline", (bool?)true);
            // Clears both the search text and the inactive toggle in one step.
            builder.AddComponentParameter(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "mt-3");
            builder.AddAttribute(62, CssScope);
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "position-relative");
            builder.AddAttribute(65, CssScope);

            builder.OpenComponent<TelerikLoaderContainer>(66);
            // Shows the "Please wait..." overlay only until the first read has completed.
            builder.AddComponentParameter(67, "Visible", _initialLoad);
            builder.AddComponentParameter(68, "Text", "Please wait...");
            builder.CloseComponent();

            builder.OpenComponent<TelerikGrid<TenantGridModel>>(70);
            builder.AddComponentParameter(71, "Height", "calc(100vh - 135px)");
            builder.AddComponentParameter(72, "Class", "grid-selectable");
            builder.AddComponentParameter(73, "Sortable", true);
            builder.AddComponentParameter(74, "Pageable", true);
            builder.AddComponentParameter(75, "Groupable", true);
            builder.AddComponentParameter(76, "PageSize", 25);
            // Supplying OnRead instead of a Data collection makes the grid request every page from
            // ReadItems.
            builder.AddComponentParameter(77, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
            // Every row gets the row-hover class, which pairs with the hover-target markup in the
            // Actions column.
            builder.AddComponentParameter(78, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
            builder.AddComponentParameter(79, "EnableLoaderContainer", true);
            builder.AddComponentParameter(80, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddComponentParameter(81, "Page", CurrentPage);
            // Keeps CurrentPage in step with user paging so that OnFilter's reset to page 1 is the
            // value the grid sees.
            builder.AddComponentParameter(82, "PageChanged", EventCallback.Factory.Create<int>(this, value => CurrentPage = value));
            builder.AddAttribute(83, "GridColumns", (RenderFragment)RenderGridColumns);
            // Stores the grid instance so that OnFilter can call Rebind on it.
            builder.AddComponentReferenceCapture(148, value => _grid = (TelerikGrid<TenantGridModel>)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<TenantEditModal>(150);
            // Closing the editor reloads the grid from page 1 so that added or edited tenants
            // appear.
            builder.AddComponentParameter(151, "OffCanvasClosed", EventCallback.Factory.Create(this, OnFilter));
            builder.AddComponentReferenceCapture(152, value => TenantEditModal = (TenantEditModal)value);
            builder.CloseComponent();
        }

        private void RenderGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(84);
            builder.AddComponentParameter(85, "Field", "Name");
            builder.AddComponentParameter(86, "Title", "Name");
            builder.AddAttribute(87, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                // The name is clickable and opens the editor for that tenant; the type check skips
                // rendering for any context that is not a tenant row.
                if (context is TenantGridModel model)
                {
                    cellBuilder.OpenElement(88, "div");
                    cellBuilder.AddAttribute(89, "class", "custom-ellipsis hover-link");
                    cellBuilder.AddAttribute(90, "style", "cursor: pointer;");
                    cellBuilder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditAsync(model.Id)));
                    cellBuilder.AddAttribute(92, CssScope);
                    cellBuilder.AddContent(93, model.Name);
                    cellBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(95);
            builder.AddComponentParameter(96, "Field", "NumActiveAccounts");
            builder.AddComponentParameter(97, "Title", "Active Accounts");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(99);
            builder.AddComponentParameter(100, "Field", "DateCreatedUtc");
            builder.AddComponentParameter(101, "Title", "Creation Date");
            builder.AddAttribute(102, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                // This column casts directly, unlike the Name column's type check.
                var tenant = (TenantGridModel)context;
                cellBuilder.OpenElement(103, "span");
                cellBuilder.AddAttribute(104, CssScope);
                // The stored UTC value is shown in the browser's local time zone as
                // month/day/four-digit year. A timestamp near midnight UTC can therefore show a
                // different calendar day than the stored one.
                cellBuilder.AddContent(105, tenant.DateCreatedUtc.ToLocalTime().ToString("MM/dd/yyyy"));
                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(107);
            builder.AddComponentParameter(108, "Field", "IsActive");
            builder.AddComponentParameter(109, "Title", "Active");
            builder.AddComponentParameter(110, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
            builder.AddComponentParameter(111, "Width", "140px");
            builder.AddAttribute(112, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                // Active tenants get a green "Active" pill; the early return stops the red
                // "Inactive" pill below from also rendering.
                if (((TenantGridModel)context).IsActive)
                {
                    cellBuilder.OpenComponent<HxBadge>(113);
                    cellBuilder.AddComponentParameter(114, "Type", (BadgeType?)BadgeType.RoundedPill);
                    cellBuilder.AddComponentParameter(115, "CssClass", "w-100");
                    cellBuilder.AddComponentParameter(116, "Color", (ThemeColor?)ThemeColor.Success);
                    cellBuilder.AddAttribute(117, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(118, "Active")));
                    cellBuilder.CloseComponent();
                    return;
                }

                cellBuilder.OpenComponent<HxBadge>(119);
                cellBuilder.AddComponentParameter(120, "Type", (BadgeType?)BadgeType.RoundedPill);
                cellBuilder.AddComponentParameter(121, "CssClass", "w-100");
                cellBuilder.AddComponentParameter(122, "Color", (ThemeColor?)ThemeColor.Danger);
                cellBuilder.AddAttribute(123, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(124, "Inactive")));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(126);
            builder.AddComponentParameter(127, "Title", "Actions");
            builder.AddComponentParameter(128, "Width", "100px");
            builder.AddAttribute(129, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                // Rows that are not tenant models render an empty Actions cell.
                if (context is not TenantGridModel model)
                {
                    return;
                }

                cellBuilder.OpenElement(130, "div");
                cellBuilder.AddAttribute(131, "class", "hover-target");
                cellBuilder.AddAttribute(132, CssScope);

                cellBuilder.OpenComponent<HxTooltip>(133);
                cellBuilder.AddComponentParameter(134, "Text", "Edit Tenant");
                cellBuilder.AddAttribute(135, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(136);
                    tooltipBuilder.AddComponentParameter(137, "Icon", (IconBase)BootstrapIcon.PencilFill);
                    tooltipBuilder.AddComponentParameter(138, "style", IconStyle);
                    // The pencil icon opens the same editor as clicking the name.
                    tooltipBuilder.AddComponentParameter(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddEditAsync(model.Id)));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();

                cellBuilder.OpenComponent<HxTooltip>(141);
                cellBuilder.AddComponentParameter(142, "Text", "Edit Accounts");
                cellBuilder.AddAttribute(143, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(144);
                    tooltipBuilder.AddComponentParameter(145, "Icon", (IconBase)BootstrapIcon.PeopleFill);
                    tooltipBuilder.AddComponentParameter(146, "style", IconStyle);
                    // NavigateTo with forceLoad false stays inside the client app, and replace
                    // false adds a history entry, so Back returns to this grid.
                    tooltipBuilder.AddComponentParameter(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ =>
                        NavigationManager.NavigateTo("/administration/tenant/" + model.Id + "/users", false, false)));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();

                cellBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        #endregion

        /// <summary>
        /// Applied to the page class. It asks for interactive WebAssembly rendering with
        /// prerendering turned off, so the page is rendered only in the browser and never on the
        /// server first.
        /// </summary>
        private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
