/*
 * Shows a routed page that lists time-off requests in a Telerik grid inside an HxCard, with the
 * render tree built by hand in BuildRenderTree rather than in markup. The grid pulls each page
 * through ReadItems, which builds a filter model from the current search text and inactive flag
 * and asks PtoService for the rows. The filter setters and ClearFilter send the grid back to page
 * one and rebind it, which starts another read. A captured TimeOffEditOffcanvas opens for new or
 * existing requests and rebinds the grid after a save. Users outside the Company User policy are
 * redirected to the root, and an approval permission claim decides which columns and edit icons
 * appear.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Pto;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Pto;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace QuareVex.Client.Pages.Pto
{
    /// <summary>
    /// The page runs interactively in WebAssembly through the nested attribute at the bottom of the
    /// class, so it renders only in the browser and never on the server.
    /// </summary>
    [Layout(typeof(MainLayout))]
    [Route("/timeoff")]
    [TimeOff.InteractiveWebAssemblyNoPrerender]
    public class TimeOff: ComponentBase, IDisposable
    {
        #region Injections
        [Inject]
        PtoService PtoService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }
        #endregion

        #region Variables
        /// <summary>
        /// Set by the component reference capture during rendering, so it is null until the grid
        /// has rendered once; OnFilter and the save callback rely on it.
        /// </summary>
        private TelerikGrid<EmployeePtoRequestGridViewModel> _grid;
        /// <summary>
        /// Captured the same way as the grid; the New Request button and the edit icons dereference
        /// it only when they are clicked, after rendering has filled it in.
        /// </summary>
        private TimeOffEditOffcanvas _editOffcanvas;
        /// <summary>
        /// Controls the loader overlay; it stays true until the first ReadItems call finishes.
        /// </summary>
        private bool _initialLoad = true;
        /// <summary>
        /// Backing store for the SearchText and ShowInactive properties. ClearFilter replaces it as
        /// a whole rather than resetting each field.
        /// </summary>
        private EmployeePtoRequestGridFilterModel Filter { get; set; } = new();
        #endregion

        #region Init
        protected override async Task OnInitializedAsync()
        {

            await base.OnInitializedAsync();
        }
        #endregion

        #region Events
        /// <summary>
        /// Called by the grid for every page, sort, group or filter change; args.Request carries
        /// the grid's own paging and sorting state, and the page's search text and inactive flag
        /// are added to it.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            // A new model is built on each read instead of passing Filter, so the grid's current
            // DataSourceRequest travels with the page-level filters.
            var gridFilter = new EmployeePtoRequestGridFilterModel()
            {
                SearchText = SearchText,
                DataSourceRequest = args.Request,
                ShowInactive = ShowInactive
            };

            var gridModels = await PtoService.GetEmployeePtoRequestGridModels(gridFilter);

            // The service result is handed back through ToTelerikDataClientResult with the read
            // args, which is how the grid receives its rows for this request.
            gridModels.ToTelerikDataClientResult(args);
            // OnRead is an EventCallback bound to this component, so the component re-renders
            // after this handler and the loader is hidden from then on.
            _initialLoad = false;
        }

        /// <summary>
        /// Opens the offcanvas for an existing request by its Id; the New Request button passes
        /// null instead.
        /// </summary>
        private Task EditRequest(EmployeePtoRequestGridViewModel model) => _editOffcanvas.AddEditAsync(model.Id);

        #endregion

        #region Filtering
        /// <summary>
        /// Reads never return null, because a missing value becomes an empty string; every write
        /// starts a new grid read.
        /// </summary>
        private string SearchText
        {
            get { return Filter.SearchText ?? ""; }
            set
            {
                Filter.SearchText = value;
                OnFilter();
            }
        }

        /// <summary>
        /// Each assignment resets paging and rebinds, the same as SearchText.
        /// </summary>
        private bool ShowInactive
        {
            get { return Filter.ShowInactive; }
            set
            {
                Filter.ShowInactive = value;
                OnFilter();
            }
        }

        private void OnFilter()
        {
            // The page is reset to 1 first, so a narrowed result set is not shown from a page beyond
            // its end; Rebind then makes the grid call ReadItems with the current filter.
            _grid.CurrentPage = 1;
            _grid.Rebind();
        }

        /// <summary>
        /// Swapping in a fresh model makes SearchText and ShowInactive read back whatever a new
        /// model holds; OnFilter then reloads from page one.
        /// </summary>
        public async Task ClearFilter()
        {
            Filter = new EmployeePtoRequestGridFilterModel();
            OnFilter();
        }
        #endregion

        #region Render
        /// <summary>
        /// Passes the user's claims to HasClaimAnyValue with the Permission claim type and the
        /// single ApprovePto value. The result decides whether the Employee column is shown and
        /// whether settled requests keep their edit icon.
        /// </summary>
        private static bool CanApprovePto(AuthenticationState authContext)
        {
            return authContext.User.Claims.HasClaimAnyValue("Permission", new string[] { "Permissions.HumanResources.ApprovePto" });
        }

        /// <summary>
        /// Builds a cell template that formats one nullable date as two-digit month, two-digit day
        /// and four-digit year. A null date adds empty content, so the cell stays blank. Each
        /// caller passes its own sequence number, so each column's frame stays stable across
        /// renders.
        /// </summary>
        private static RenderFragment<object> DateTemplate(int sequence, Func<EmployeePtoRequestGridViewModel, DateTime?> selector)
        {
            return context => builder =>
            {
                var date = selector((EmployeePtoRequestGridViewModel)context);
                builder.AddContent(sequence, date?.ToString("MM/dd/yyyy"));
            };
        }

        /// <summary>
        /// Uses six consecutive sequence numbers, from sequence to sequence + 5, so callers space
        /// their calls six apart. With 66, 72 and 78 the badges take 66–71, 72–77 and 78–83, and
        /// none of them overlap.
        /// </summary>
        private static void AddStatusBadge(RenderTreeBuilder builder, int sequence, ThemeColor color, string text)
        {
            builder.OpenComponent<HxBadge>(sequence);
            // The nullable casts match the nullable parameter types on HxBadge; without them the
            // attribute values would not match those parameter types.
            builder.AddAttribute(sequence + 1, "Type", (BadgeType?)BadgeType.RoundedPill);
            builder.AddAttribute(sequence + 2, "CssClass", "w-100");
            builder.AddAttribute(sequence + 3, "Color", (ThemeColor?)color);
            builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 5, text)));
            builder.CloseComponent();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed literals per source position, which the Blazor diff
            // needs to match frames between renders; reusing or computing them would break that
            // matching.
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<AuthorizeView>(2);
                layout.AddAttribute(3, "Policy", "Company User");
                // The AuthenticationState passed in here is captured by the column templates
                // below, so permission checks use the state from this render.
                layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => page =>
                {
                    page.OpenElement(5, "div");
                    page.AddAttribute(6, "class", "row");
                    page.OpenElement(7, "div");
                    page.AddAttribute(8, "class", "col-md");
                    page.OpenComponent<HxCard>(9);
                    page.AddAttribute(10, "CssClass", "");
                    page.AddAttribute(11, "HeaderTemplate", (RenderFragment)(header =>
                    {
                        header.OpenElement(12, "div");
                        header.AddAttribute(13, "class", "d-flex w-100 justify-content-between");
                        header.AddMarkupContent(14, "<h5>Time Off Requests</h5>");
                        header.OpenComponent<HxButton>(15);
                        header.AddAttribute(16, "Color", (ThemeColor?)ThemeColor.Primary);
                        header.AddAttribute(17, "Size", (ButtonSize?)ButtonSize.Small);
                        header.AddAttribute(18, "Text", "New Request");
                        // The lambda reads _editOffcanvas only when clicked, so it sees the
                        // reference captured later in this render.
                        header.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editOffcanvas.AddEditAsync(null)));
                        header.CloseComponent();
                        header.CloseElement();
                    }));
                    page.AddAttribute(20, "BodyTemplate", (RenderFragment)(body =>
                    {
                        body.OpenComponent<TelerikLoaderContainer>(21);
                        // Bound to _initialLoad, so the overlay covers the grid only until the
                        // first read completes.
                        body.AddAttribute(22, "Visible", _initialLoad);
                        body.AddAttribute(23, "Text", "Please wait...");
                        body.CloseComponent();

                        body.OpenComponent<TelerikGrid<EmployeePtoRequestGridViewModel>>(25);
                        body.AddAttribute(26, "Height", "calc(100vh - 160px)");
                        body.AddAttribute(27, "Sortable", true);
                        body.AddAttribute(28, "Pageable", true);
                        body.AddAttribute(29, "Groupable", true);
                        body.AddAttribute(30, "PageSize", 25);
                        // Binding OnRead makes the grid call ReadItems for its data, so paging,
                        // sorting and grouping go through the service rather than through an
                        // in-memory list.
                        body.AddAttribute(31, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
                        body.AddAttribute(32, "OnRowRender", new Action<GridRowRenderEventArgs>(row => row.Class = "row-hover"));
                        body.AddAttribute(33, "SelectionMode", GridSelectionMode.None);
                        body.AddAttribute(34, "FilterMode", GridFilterMode.FilterMenu);
                        body.AddAttribute(35, "GridColumns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<GridColumn>(36);
                            columns.AddAttribute(37, "Field", "DateSubmitted");
                            columns.AddAttribute(38, "Title", "Submitted");
                            columns.AddAttribute(39, "Template", DateTemplate(40, model => model.DateSubmitted));
                            columns.CloseComponent();

                            // Only users who can approve see whose request each row is.
                            if (CanApprovePto(authContext))
                            {
                                columns.OpenComponent<GridColumn>(41);
                                columns.AddAttribute(42, "Field", "EmployeeName");
                                columns.AddAttribute(43, "Title", "Employee");
                                columns.CloseComponent();
                            }

                            columns.OpenComponent<GridColumn>(44);
                            columns.AddAttribute(45, "Field", "StartDate");
                            columns.AddAttribute(46, "Title", "Start");
                            columns.AddAttribute(47, "Template", DateTemplate(48, model => model.StartDate));
                            columns.CloseComponent();

                            // The sequence numbers in this column leave gaps after 48 and 54; they
                            // only need to be unique and constant, not contiguous.
                            columns.OpenComponent<GridColumn>(50);
                            columns.AddAttribute(51, "Field", "EndDate");
                            columns.AddAttribute(52, "Title", "End");
                            columns.AddAttribute(53, "Template", DateTemplate(54, model => model.EndDate));
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(56);
                            columns.AddAttribute(57, "Field", "ApprovedOrDeniedByName");
                            columns.AddAttribute(58, "Title", "By");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(60);
                            columns.AddAttribute(61, "Field", "Status");
                            columns.AddAttribute(62, "Title", "Status");
                            columns.AddAttribute(63, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                            columns.AddAttribute(64, "Width", "140px");
                            columns.AddAttribute(65, "Template", (RenderFragment<object>)(context => cell =>
                            {
                                // Exactly one badge is chosen. With neither flag set the request
                                // is Pending; if both flags were set, Approved would win because
                                // it is tested first.
                                if (context is EmployeePtoRequestGridViewModel model)
                                {
                                    if (!model.IsApproved && !model.IsDenied)
                                    {
                                        AddStatusBadge(cell, 66, ThemeColor.Primary, "Pending");
                                    }
                                    else if (model.IsApproved)
                                    {
                                        AddStatusBadge(cell, 72, ThemeColor.Success, "Approved");
                                    }
                                    else if (model.IsDenied)
                                    {
                                        AddStatusBadge(cell, 78, ThemeColor.Danger, "Denied");
                                    }
                                }
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(85);
                            columns.AddAttribute(86, "Title", "Actions");
                            columns.AddAttribute(87, "Template", (RenderFragment<object>)(context => cell =>
                            {
                                // The edit icon appears for users who can approve, or for anyone
                                // while the request is still pending (neither approved nor
                                // denied). Settled requests show an empty cell to everyone else.
                                if (context is EmployeePtoRequestGridViewModel request
                                    && (CanApprovePto(authContext) || (!request.IsApproved && !request.IsDenied)))
                                {
                                    cell.OpenElement(88, "div");
                                    cell.AddAttribute(89, "class", "hover-target");
                                    cell.OpenComponent<HxTooltip>(90);
                                    cell.AddAttribute(91, "Text", "Edit Request");
                                    cell.AddAttribute(92, "ChildContent", (RenderFragment)(tooltip =>
                                    {
                                        tooltip.OpenComponent<HxIcon>(93);
                                        tooltip.AddAttribute(94, "Icon", (IconBase)BootstrapIcon.PencilFill);
                                        tooltip.AddAttribute(95, "style", "cursor: pointer;margin-left: 10px;");
                                        // The request variable is captured per row, so each icon
                                        // edits its own request.
                                        tooltip.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRequest(request)));
                                        tooltip.CloseComponent();
                                    }));
                                    cell.CloseComponent();
                                    cell.CloseElement();
                                }
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the grid instance after it is created so that OnFilter and the
                        // save callback can call Rebind and set CurrentPage.
                        body.AddComponentReferenceCapture(97, value => _grid = (TelerikGrid<EmployeePtoRequestGridViewModel>)value);
                        body.CloseComponent();
                    }));
                    page.CloseComponent();
                    page.CloseElement();
                    page.CloseElement();

                    // The offcanvas sits outside the card but inside the authorized content, so it
                    // exists only for users who pass the policy.
                    page.OpenComponent<TimeOffEditOffcanvas>(99);
                    // After a save, the grid is rebound so it reads again from the service and
                    // shows the changed or new request; the current page is kept.
                    page.AddAttribute(100, "PtoRequestSaved", EventCallback.Factory.Create(this, () => _grid.Rebind()));
                    page.AddComponentReferenceCapture(101, value => _editOffcanvas = (TimeOffEditOffcanvas)value);
                    page.CloseComponent();
                }));
                // Users who fail the Company User policy are sent to the root URL instead of
                // seeing the grid.
                layout.AddAttribute(102, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => page =>
                {
                    page.OpenComponent<RedirectTo>(103);
                    page.AddAttribute(104, "Url", "/");
                    page.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion

        #region Dispose
        public void Dispose()
        {

        }
        #endregion

        /// <summary>
        /// Passing false to the WebAssembly render mode turns prerendering off, so the page and its
        /// reads run only on the client.
        /// </summary>
        private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
