/*
 * Renders the applications page at /applications. It shows a card with a search box, a "Show
 * Inactive" checkbox, a client multi-select and a server-paged Telerik grid whose rows offer edit,
 * commit and release actions. All filter state lives in one ApplicationGridFilterModel, and the
 * SearchText, ClientIds and ShowInactive setters write into it and call OnFilter, which saves it
 * through ApplicationService and rebinds the grid. The grid's OnRead handler, ReadItems,
 * debounces, restores the saved filter on the first read, then fetches a page with GetGrid. The
 * offcanvas components are captured as references while rendering, and the two editing ones call
 * OnFilter when closed so the grid refreshes.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.Application
{
    #line hidden
    /// <summary>
    /// Placed inside MainLayout at the /applications route; the nested attribute class at the end
    /// sets interactive WebAssembly rendering with prerendering turned off.
    /// </summary>
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::QuareVex.Client.Layouts.MainLayout))]
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/applications")]
    [Index.__PrivateComponentRenderModeAttribute]
    public class Index : global::Microsoft.AspNetCore.Components.ComponentBase, global::System.IDisposable
    {
        /// <summary>
        /// Added as an empty attribute on each element rendered here, so that styles scoped to this
        /// component match them.
        /// </summary>
        private const string CssScope = "b-ziqmwk7u4j";

        /// <summary>
        /// Captured during render in RenderCardBody, so it is only set after the first render;
        /// OnFilter calls Rebind on it.
        /// </summary>
        private global::Telerik.Blazor.Components.TelerikGrid<ApplicationGridViewModel> _grid;
        /// <summary>
        /// Captured only when the user has Permissions.Applications.Edit; every control that calls
        /// AddApplication or EditApplication is rendered under that same check.
        /// </summary>
        private ApplicationEditOffcanvas _editOffcanvas;
        /// <summary>
        /// Captured only under Permissions.Releases.EditReleases, the same permission that guards
        /// the "Create Release" icon that calls AddRelease.
        /// </summary>
        private global::QuareVex.Client.Pages.ApplicationReleases.ReleaseEditOffcanvas _editReleaseOffcanvas;
        /// <summary>
        /// Rendered and captured for every authorized user; the commits icon only gets a click
        /// handler when the row has commits.
        /// </summary>
        private ApplicationCommitsOffcanvas _commitsOffcanvas;
        /// <summary>
        /// Options for the client multi-select; while this is null the multi-select shows its
        /// "Loading..." text.
        /// </summary>
        private IEnumerable<DropdownItem> _clients;
        /// <summary>
        /// Value shown by the multi-select, kept apart from Filter.ClientIds: it is restored from
        /// the saved filter on the first read, set on each selection and nulled when filters are
        /// cleared.
        /// </summary>
        private List<string> _clientIdsToDisplay;

        /// <summary>
        /// Loads only the client options; grid data arrives separately, through the grid's OnRead
        /// callback.
        /// </summary>
        protected override async global::System.Threading.Tasks.Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadSelectorData();
        }

        private async global::System.Threading.Tasks.Task LoadSelectorData()
        {
            await GetClientSelectors();
        }

        private async global::System.Threading.Tasks.Task GetClientSelectors()
        {
            // The as cast leaves _clients null if the returned sequence is not a
            // List<DropdownItem>, so the multi-select would keep showing "Loading...".
            var clients = await ClientService.GetSelector();
            _clients = clients as List<global::QuareVex.Shared.Models.Generic.DropdownItem>;
        }

        /// <summary>
        /// Opens the commits panel for this row's application Id.
        /// </summary>
        private async global::System.Threading.Tasks.Task ShowCommitsApplication(global::QuareVex.Shared.Models.Applications.ApplicationGridViewModel application)
        {
            await _commitsOffcanvas.ShowAsync(application.Id);
        }

        /// <summary>
        /// Passing the row's Id opens the edit panel for that existing application; AddApplication
        /// passes null instead to create one.
        /// </summary>
        private async global::System.Threading.Tasks.Task EditApplication(global::QuareVex.Shared.Models.Applications.ApplicationGridViewModel application)
        {
            await _editOffcanvas.AddEditAsync(application.Id);
        }

        private async global::System.Threading.Tasks.Task AddApplication()
        {
            await _editOffcanvas.AddEditAsync(null);
        }

        /// <summary>
        /// Opens the release editor pre-filled from the application Id; only reachable when the row
        /// has commits but no release.
        /// </summary>
        private async global::System.Threading.Tasks.Task AddRelease(global::QuareVex.Shared.Models.Applications.ApplicationGridViewModel application)
        {
            await _editReleaseOffcanvas.AddFromApplicationAsync(application.Id);
        }

        /// <summary>
        /// Updates the displayed selection first, then goes through the ClientIds setter, which
        /// stores the list in Filter, saves it and rebinds. Selecting two clients, for example,
        /// saves a two-id list and reloads the grid with it.
        /// </summary>
        private void SelectedClientsChanged(List<string> args)
        {
            _clientIdsToDisplay = args;
            ClientIds = args;
        }

        /// <summary>
        /// Runs on each grid read: first display, paging, sorting, grouping and every Rebind from
        /// OnFilter. It fills args through ToTelerikDataClientResult.
        /// </summary>
        private async global::System.Threading.Tasks.Task ReadItems(global::Telerik.Blazor.Components.GridReadEventArgs args)
        {
            // When this returns true, the method exits before ToTelerikDataClientResult, so that
            // read supplies the grid with no data.
            if (await DebounceHelper.DebounceAsync(SearchText, 0, 300))
            {
                // The event is debounced (in this case within 300 milliseconds), so we need to return.
                return;
            }

            // Grab the filter from storage if we're on initial load
            if (_initialLoad && ApplicationService != null)
            {
                // Grab the permanently stored filter
                var filter = await ApplicationService.GetApplicationFilter();
                // The saved model replaces Filter as a whole, so search text, client ids and the
                // inactive flag all come from storage together.
                if (filter != null)
                {
                    // Assigning Filter directly rather than through the property setters skips
                    // OnFilter, so restoring neither saves again nor starts another Rebind from
                    // inside a read.
                    Filter = filter;
                    _clientIdsToDisplay = Filter.ClientIds;
                }
                else
                {
                    // Clear all filters with default values
                    await SetDefaultFilters();
                }

            }
            //Get The Applications
            var applicationGridFilterModel = new global::QuareVex.Shared.Models.Applications.ApplicationGridFilterModel
            {
                // Built from the property getters, so a null search becomes "" and null client ids
                // become an empty list before reaching the service.
                SearchText = SearchText,
                DataSourceRequest = args.Request,
                ShowInactive = ShowInactive,
                ClientIds = ClientIds
            };

            // args.Request carries the grid's paging, sort, group and column-filter state into the
            // service call.
            var applications = await ApplicationService.GetGrid(applicationGridFilterModel);

            // Give Telerik the data
            applications.ToTelerikDataClientResult(args);

            // Cleared only after a read runs to the end, which hides the loader and stops later
            // reads from reloading the saved filter; a debounced or failing first read leaves it
            // true.
            _initialLoad = false;

        }

        public void Dispose()
        {

        }


        /// <summary>
        /// The setter writes through to Filter, then starts OnFilter without awaiting it, so saving
        /// and rebinding finish after the setter returns.
        /// </summary>
        private string SearchText { get { return Filter.SearchText ?? ""; } set { Filter.SearchText = value; OnFilter(); } }
        /// <summary>
        /// When Filter.ClientIds is null, each get returns a new empty list that is not stored back
        /// into Filter.
        /// </summary>
        private List<string> ClientIds { get { return Filter.ClientIds ?? new List<string>(); } set { Filter.ClientIds = value; OnFilter(); } }
        private bool ShowInactive { get { return Filter.ShowInactive; } set { Filter.ShowInactive = value; OnFilter(); } }

        /// <summary>
        /// Saves before rebinding, so the stored filter already matches what the next ReadItems
        /// will request. Also passed as OffcanvasClosed to both editing panels.
        /// </summary>
        private async global::System.Threading.Tasks.Task OnFilter()
        {
            await ApplicationService.SaveApplicationFilter(Filter);
            _grid.Rebind();
        }

        /// <summary>
        /// Resets to defaults and then saves them, so the next first load restores the empty filter
        /// instead of the old one.
        /// </summary>
        public async global::System.Threading.Tasks.Task ClearFilter()
        {
            await SetDefaultFilters();
            OnFilter();
        }

        /// <summary>
        /// A fresh model has null search text and client ids, which the getters turn into "" and an
        /// empty list. Nulling the displayed selection makes the multi-select show "-all clients-".
        /// </summary>
        private async global::System.Threading.Tasks.Task SetDefaultFilters()
        {
            Filter = new global::QuareVex.Shared.Models.Applications.ApplicationGridFilterModel();
            _clientIdsToDisplay = null;
        }

        /// <summary>
        /// Wraps the page in TelerikLayout and an AuthorizeView using the
        /// Permissions.Applications.View policy. The numeric arguments are fixed sequence numbers
        /// that Blazor's renderer uses to match frames between renders, so each must stay unique
        /// and unchanged.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<global::QuareVex.Client.Layouts.TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<AuthorizeView>(2);
                layout.AddComponentParameter(3, "Policy", "Permissions.Applications.View");
                // Authorized users get the full page; the authentication state is passed down so
                // nested fragments can check finer permissions.
                layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content => RenderAuthorized(content, authContext)));
                // Unauthorized users render only a redirect to the site root.
                layout.AddAttribute(196, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => content =>
                {
                    content.OpenComponent<global::QuareVex.Client.Components.Generic.RedirectTo>(197);
                    content.AddComponentParameter(198, "Url", "/");
                    content.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the styles, the page title, the card with header and body, then the offcanvas
        /// panels the user's permissions allow.
        /// </summary>
        private void RenderAuthorized(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            // Defines the single-line truncation class used by the name cells; the selectors also
            // cover grid cells and rows that carry the class.
            builder.AddMarkupContent(5,
                "<style b-ziqmwk7u4j>\r\n" +
                "    div.custom-ellipsis,\r\n" +
                "    /* OnCellRender */\r\n" +
                "    .k-grid td.custom-ellipsis,\r\n" +
                "    /* OnRowRender */\r\n" +
                "    .k-grid tr.custom-ellipsis .k-table-td {\r\n" +
                "        overflow: hidden;\r\n" +
                "        text-overflow: ellipsis;\r\n" +
                "        white-space: nowrap;\r\n" +
                "    }\r\n" +
                "</style>\r\n");

            // Produces the title "Applications - Spark" through the environment-aware title
            // component.
            builder.OpenComponent<global::QuareVex.Client.Components.Generic.Environment.EnvironmentPageTitle>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(title =>
            {
                title.AddMarkupContent(8, "Applications - ");
                title.AddContent(9, "Spark");
            }));
            builder.CloseComponent();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md");
            builder.AddAttribute(16, CssScope);
            builder.OpenComponent<HxCard>(17);
            builder.AddAttribute(18, "HeaderTemplate", (RenderFragment)(header => RenderCardHeader(header, authContext)));
            builder.AddAttribute(38, "BodyTemplate", (RenderFragment)(body => RenderCardBody(body, authContext)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The edit panel exists only for users who can edit, which matches every control that
            // opens it.
            if (UserExtensions.HasPermission(authContext.User, "Permissions.Applications.Edit"))
            {
                builder.OpenComponent<ApplicationEditOffcanvas>(188);
                // Closing the panel saves the filter and rebinds the grid, so added or changed
                // applications show up.
                builder.AddComponentParameter(189, "OffcanvasClosed", EventCallback.Factory.Create(this, OnFilter));
                builder.AddComponentReferenceCapture(190, component => _editOffcanvas = (ApplicationEditOffcanvas)component);
                builder.CloseComponent();
            }

            // Rendered for every authorized user, since the commits icon's only requirement is
            // that the row has commits.
            builder.OpenComponent<ApplicationCommitsOffcanvas>(191);
            builder.AddComponentReferenceCapture(192, component => _commitsOffcanvas = (ApplicationCommitsOffcanvas)component);
            builder.CloseComponent();

            // Same permission as the "Create Release" icon, so _editReleaseOffcanvas is present
            // whenever that icon is clickable.
            if (UserExtensions.HasPermission(authContext.User, "Permissions.Releases.EditReleases"))
            {
                builder.OpenComponent<global::QuareVex.Client.Pages.ApplicationReleases.ReleaseEditOffcanvas>(193);
                // Rebinding after a release is saved lets the row's HasRelease state, and so its
                // icon, refresh.
                builder.AddComponentParameter(194, "OffcanvasClosed", EventCallback.Factory.Create(this, OnFilter));
                builder.AddComponentReferenceCapture(195, component => _editReleaseOffcanvas = (global::QuareVex.Client.Pages.ApplicationReleases.ReleaseEditOffcanvas)component);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Heading plus either an active "New Application" button or a disabled one wrapped in a
        /// tooltip that explains the missing permission.
        /// </summary>
        private void RenderCardHeader(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "d-flex w-100 justify-content-between");
            builder.AddAttribute(21, CssScope);
            builder.AddMarkupContent(22, "<h5 b-ziqmwk7u4j>Applications</h5>");
            if (UserExtensions.HasPermission(authContext.User, "Permissions.Applications.Edit"))
            {
                builder.OpenComponent<HxButton>(23);
                builder.AddComponentParameter(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => AddApplication()));
                builder.AddComponentParameter(25, "Color", ThemeColor.Primary);
                builder.AddComponentParameter(26, "Size", ButtonSize.Small);
                builder.AddAttribute(27, "ChildContent", (RenderFragment)(content => content.AddContent(28, "New Application")));
                builder.CloseComponent();
            }
            else
            {
                // A disabled button is wrapped in the tooltip so hovering still explains why it
                // can't be used.
                builder.OpenComponent<HxTooltip>(29);
                builder.AddComponentParameter(30, "Text", "You don't have the required permission to create applications.");
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxButton>(32);
                    tooltip.AddComponentParameter(33, "Enabled", false);
                    tooltip.AddComponentParameter(34, "Color", ThemeColor.Primary);
                    tooltip.AddComponentParameter(35, "Size", ButtonSize.Small);
                    tooltip.AddAttribute(36, "ChildContent", (RenderFragment)(content => content.AddContent(37, "New Application")));
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// First row holds the search box, checkbox, Clear button and client multi-select; the
        /// second row holds the loader and the grid.
        /// </summary>
        private void RenderCardBody(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "row gy-2");
            builder.AddAttribute(41, CssScope);

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-8");
            builder.AddAttribute(44, CssScope);
            builder.OpenComponent<HxInputText>(45);
            builder.AddComponentParameter(46, "Placeholder", "Search");
            // OnChange commits the text when the input changes (on blur or Enter) rather than on
            // each keystroke, so each commit triggers one save and rebind.
            builder.AddComponentParameter(47, "BindEvent", BindEvent.OnChange);
            builder.AddComponentParameter(48, "Value", SearchText);
            // Assigning through the SearchText setter is what saves the filter and reloads the
            // grid.
            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
            builder.AddComponentParameter(50, "ValueExpression", (Expression<global::System.Func<string>>)(() => SearchText));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "col-md-4");
            builder.AddAttribute(54, CssScope);
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "d-inline-flex align-items-center");
            builder.AddAttribute(57, CssScope);
            builder.OpenComponent<HxCheckbox>(58);
            builder.AddComponentParameter(59, "CssClass", "me-4");
            builder.AddComponentParameter(60, "Text", "Show Inactive");
            builder.AddComponentParameter(61, "Value", ShowInactive);
            // Going through the ShowInactive setter saves and rebinds the same way the search box
            // does.
            builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInactive = value));
            builder.AddComponentParameter(63, "ValueExpression", (Expression<global::System.Func<bool>>)(() => ShowInactive));
            builder.CloseComponent();
            builder.AddMarkupContent(64, " ");
            builder.OpenComponent<HxButton>(65);
            builder.AddComponentParameter(66, "Text", "Clear");
            builder.AddComponentParameter(67, "Color", ThemeColor.Secondary);
            builder.AddComponentParameter(68, "Outline", true);
            // Clicking Clear resets all three filters, saves the defaults and reloads.
            builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "col-md-4");
            builder.AddAttribute(73, CssScope);
            // Value is bound to _clientIdsToDisplay while ValueExpression points at
            // Filter.ClientIds; changes flow through SelectedClientsChanged, which updates both.
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(74);
            builder.AddComponentParameter(75, "AllowFiltering", true);
            builder.AddComponentParameter(76, "Data", _clients);
            // With sorting off, options keep the order the client service returned them in.
            builder.AddComponentParameter(77, "AutoSort", false);
            builder.AddComponentParameter(78, "Value", _clientIdsToDisplay);
            builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedClientsChanged));
            builder.AddComponentParameter(80, "ValueExpression", (Expression<global::System.Func<List<string>>>)(() => Filter.ClientIds));
            builder.AddComponentParameter(81, "TextSelector", (global::System.Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(82, "ValueSelector", (global::System.Func<DropdownItem, string>)(p => p.Value));
            // Shown when nothing is selected, which is when an empty ClientIds list is sent.
            builder.AddComponentParameter(83, "EmptyText", "-all clients-");
            builder.AddComponentParameter(84, "NullDataText", "Loading...");
            builder.AddComponentParameter(85, "Label", "Clients");
            builder.CloseComponent();
            builder.CloseElement();
            // Empty column filling the rest of the row beside the multi-select.
            builder.AddMarkupContent(86, "<div class=\"col-md-8\" b-ziqmwk7u4j></div>");
            builder.CloseElement();

            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "row");
            builder.AddAttribute(90, "style", "margin-top: 20px");
            builder.AddAttribute(91, CssScope);
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "col-md");
            builder.AddAttribute(94, CssScope);
            builder.OpenComponent<global::Telerik.Blazor.Components.TelerikLoaderContainer>(95);
            // The loader shows only until the first read completes and clears _initialLoad.
            builder.AddComponentParameter(96, "Visible", _initialLoad);
            builder.AddComponentParameter(97, "Text", "Please wait...");
            builder.CloseComponent();
            // Server-driven grid: each page, sort or group change calls ReadItems rather than
            // working on local data.
            builder.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<ApplicationGridViewModel>>(99);
            builder.AddComponentParameter(100, "Height", "calc(100vh - 255px)");
            builder.AddComponentParameter(101, "Sortable", true);
            builder.AddComponentParameter(102, "Pageable", true);
            builder.AddComponentParameter(103, "Groupable", true);
            // Each read asks for at most 25 rows per page.
            builder.AddComponentParameter(104, "PageSize", 25);
            builder.AddComponentParameter(105, "OnRead", EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridReadEventArgs>(this, ReadItems));
            builder.AddComponentParameter(106, "SelectionMode", global::Telerik.Blazor.GridSelectionMode.None);
            builder.AddComponentParameter(107, "FilterMode", global::Telerik.Blazor.GridFilterMode.FilterMenu);
            builder.AddAttribute(108, "GridColumns", (RenderFragment)(columns => RenderGridColumns(columns, authContext)));
            // The captured reference is what OnFilter uses to rebind.
            builder.AddComponentReferenceCapture(187, component => _grid = (global::Telerik.Blazor.Components.TelerikGrid<ApplicationGridViewModel>)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Name and Client columns bind to view-model fields; the Actions column has no Field and
        /// is drawn only by its template.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(109);
            builder.AddComponentParameter(110, "Field", "Name");
            builder.AddComponentParameter(111, "Title", "Name");
            // The as cast yields null for any context that isn't an ApplicationGridViewModel, and
            // RenderNameCell then renders nothing.
            builder.AddAttribute(112, "Template", (RenderFragment<object>)(context => cell => RenderNameCell(cell, context as ApplicationGridViewModel, authContext)));
            builder.CloseComponent();

            builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(124);
            builder.AddComponentParameter(125, "Field", "ClientName");
            builder.AddComponentParameter(126, "Title", "Client");
            builder.CloseComponent();

            builder.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(128);
            builder.AddComponentParameter(129, "Title", "Actions");
            builder.AddComponentParameter(130, "Width", "140px");
            builder.AddAttribute(131, "Template", (RenderFragment<object>)(context => cell => RenderActionsCell(cell, context as ApplicationGridViewModel, authContext)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Editors get a clickable name that opens the edit panel; others get the same truncated
        /// text with no handler.
        /// </summary>
        private void RenderNameCell(RenderTreeBuilder builder, ApplicationGridViewModel model, AuthenticationState authContext)
        {
            if (model == null)
            {
                return;
            }

            if (UserExtensions.HasPermission(authContext.User, "Permissions.Applications.Edit"))
            {
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "custom-ellipsis hover-link");
                builder.AddAttribute(115, "style", "cursor: pointer;");
                builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditApplication(model)));
                builder.AddAttribute(117, CssScope);
                builder.AddContent(118, model.Name);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "custom-ellipsis hover-link");
                builder.AddAttribute(121, CssScope);
                builder.AddContent(122, model.Name);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws up to three icons in order: edit, commits and release. Each is either active with
        /// a handler or dimmed to 50% opacity when the permission or data is missing.
        /// </summary>
        private void RenderActionsCell(RenderTreeBuilder builder, ApplicationGridViewModel application, AuthenticationState authContext)
        {
            if (application == null)
            {
                return;
            }

            // Mirrors the name cell: editing is offered only with Permissions.Applications.Edit.
            if (UserExtensions.HasPermission(authContext.User, "Permissions.Applications.Edit"))
            {
                builder.OpenComponent<HxTooltip>(132);
                builder.AddComponentParameter(133, "Text", "Edit this application");
                builder.AddAttribute(134, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(135);
                    tooltip.AddComponentParameter(136, "Icon", BootstrapIcon.PencilFill);
                    tooltip.AddComponentParameter(137, "style", "cursor: pointer;margin-left: 10px;");
                    tooltip.AddComponentParameter(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditApplication(application)));
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<HxTooltip>(139);
                builder.AddComponentParameter(140, "Text", "You don't have the required permission to edit applications.");
                builder.AddAttribute(141, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(142);
                    tooltip.AddComponentParameter(143, "Icon", BootstrapIcon.PencilFill);
                    tooltip.AddComponentParameter(144, "style", "margin-left: 10px;opacity:50%;");
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // The commits icon needs no permission, only that the row has commits; without commits
            // a dimmed icon with no tooltip is shown.
            if (application.HasCommits)
            {
                builder.OpenComponent<HxTooltip>(145);
                builder.AddComponentParameter(146, "Text", "View commits in Dev, but not Production");
                builder.AddAttribute(147, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(148);
                    tooltip.AddComponentParameter(149, "Icon", BootstrapIcon.Git);
                    tooltip.AddComponentParameter(150, "style", "cursor: pointer;margin-left: 10px;color:#e84e31;");
                    tooltip.AddComponentParameter(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowCommitsApplication(application)));
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<HxIcon>(152);
                builder.AddComponentParameter(153, "Icon", BootstrapIcon.Git);
                builder.AddComponentParameter(154, "style", "margin-left: 10px;opacity:50%;");
                builder.AddComponentParameter(155, "CssClass", "text-body-tertiary");
                builder.CloseComponent();
            }

            // Release icon cases: with a release it links to the releases list; without one but
            // with commits it offers "Create Release"; otherwise it is dimmed. For example,
            // HasRelease false, HasCommits true and Permissions.Releases.EditReleases gives a
            // clickable icon that calls AddRelease.
            if (application.HasRelease)
            {
                if (UserExtensions.HasPermission(authContext.User, "Permissions.Releases.ViewReleases"))
                {
                    builder.OpenComponent<HxTooltip>(156);
                    builder.AddComponentParameter(157, "Text", "View Release");
                    builder.AddAttribute(158, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(159);
                        tooltip.AddComponentParameter(160, "Icon", BootstrapIcon.RocketTakeoffFill);
                        tooltip.AddComponentParameter(161, "CssClass", "text-success");
                        // Goes to the general /releases page, not to this application's release.
                        tooltip.AddComponentParameter(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/releases")));
                        tooltip.AddComponentParameter(163, "style", "cursor: pointer;margin-left: 10px;");
                        tooltip.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<HxTooltip>(164);
                    builder.AddComponentParameter(165, "Text", "You don't have the required permission to view releases.");
                    builder.AddAttribute(166, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(167);
                        tooltip.AddComponentParameter(168, "Icon", BootstrapIcon.RocketTakeoff);
                        tooltip.AddComponentParameter(169, "CssClass", "text-success");
                        tooltip.AddComponentParameter(170, "style", "margin-left: 10px;opacity:50%;");
                        tooltip.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
            else if (application.HasCommits)
            {
                // This check matches the one guarding ReleaseEditOffcanvas, so AddRelease always
                // finds the captured panel.
                if (UserExtensions.HasPermission(authContext.User, "Permissions.Releases.EditReleases"))
                {
                    builder.OpenComponent<HxTooltip>(171);
                    builder.AddComponentParameter(172, "Text", "Create Release");
                    builder.AddAttribute(173, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(174);
                        tooltip.AddComponentParameter(175, "Icon", BootstrapIcon.RocketTakeoff);
                        tooltip.AddComponentParameter(176, "style", "cursor: pointer;margin-left: 10px;");
                        tooltip.AddComponentParameter(177, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddRelease(application)));
                        tooltip.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<HxTooltip>(178);
                    builder.AddComponentParameter(179, "Text", "You don't have the required permission to create releases.");
                    builder.AddAttribute(180, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(181);
                        tooltip.AddComponentParameter(182, "Icon", BootstrapIcon.RocketTakeoff);
                        tooltip.AddComponentParameter(183, "style", "margin-left: 10px;opacity:50%;");
                        tooltip.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
            else
            {
                // Neither a release nor commits: nothing to act on, so only a dimmed icon is
                // drawn.
                builder.OpenComponent<HxIcon>(184);
                builder.AddComponentParameter(185, "Icon", BootstrapIcon.RocketTakeoff);
                builder.AddComponentParameter(186, "style", "margin-left: 10px;opacity:50%;");
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Provides the client options loaded for the multi-select.
        /// </summary>
        [Inject]
        private global::QuareVex.Client.Services.Api.Clients.ClientService ClientService { get; set; }

        /// <summary>
        /// Loads the grid, and saves and restores the filter.
        /// </summary>
        [Inject]
        private global::QuareVex.Client.Services.Api.Applications.ApplicationService ApplicationService { get; set; }

        /// <summary>
        /// Used by the "View Release" icon to go to /releases.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Created per component instance, so debounce timing is not shared with other pages.
        /// </summary>
        private global::QuareVex.Client.Helpers.DebounceHelper DebounceHelper { get; set; } = new global::QuareVex.Client.Helpers.DebounceHelper();

        /// <summary>
        /// True until the first read completes; drives the loader and the one-time restore of the
        /// saved filter in ReadItems.
        /// </summary>
        private bool _initialLoad = true;

        /// <summary>
        /// Replaced as a whole on restore and on clear, so code must read it through the property
        /// rather than keep a copy.
        /// </summary>
        private ApplicationGridFilterModel Filter { get; set; } = new ApplicationGridFilterModel();

        /// <summary>
        /// Supplies the render mode for the attribute on the class: interactive WebAssembly, with
        /// the false argument turning off prerendering.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
        {
            private static IComponentRenderMode ModeImpl => new InteractiveWebAssemblyRenderMode(false);

            public override IComponentRenderMode Mode => ModeImpl;
        }
    }
}
#pragma warning restore 1591
