/*
 * Builds the whole statement-of-work editor by hand with RenderTreeBuilder instead of markup,
 * inside a layout and an authorization check that sends users who fail it back to the root path.
 * Once the model and its lookup lists are loaded, it draws a floating totals header, a Details tab
 * with the form, epic and story grids and other items, and Discussion, Files and Billing tabs. It
 * also draws the hidden editor offcanvases and modals. Their captured references are what the
 * click handlers here and in the other partial files call. The tree mostly reads state set
 * elsewhere, such as _model, the header class and style, and the totals from UpdateComputation.
 * BuildEpics is the exception: it writes each epic's hour totals while rendering.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Content;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Components.StatementsOfWork;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;
using QuareVex.Shared.Models.StatementsOfWork;
using QuareVex.Shared.Models.Users;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using ButtonSize = Havit.Blazor.Components.Web.Bootstrap.ButtonSize;
using ThemeColor = Havit.Blazor.Components.Web.Bootstrap.ThemeColor;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    [Index.WebAssemblyRenderMode]
    public partial class Edit : ComponentBase, IDisposable
    {
        private bool _clientSelectorEnabled = false;
        private bool _isLoading = false;

        /// <summary>
        /// Every story on the statement of work across all epics; each epic's grid takes its rows
        /// from here, filtered by StatementOfWorkEpicId and ordered by SortOrder.
        /// </summary>
        private List<SowStoryViewModel> _sowStories = new List<SowStoryViewModel>();

        /// <summary>
        /// The subset of stories currently ticked in the epic grids. It drives the grids'
        /// SelectedItems, the per-epic and overall hour totals drawn here, and the comparison with
        /// the saved story ids in UpdateComputation.
        /// </summary>
        private List<SowStoryViewModel> _selectedSowStories = new List<SowStoryViewModel>();

        /// <summary>
        /// Epics offered by the "Add Epic From Project" dropdown; choosing one calls
        /// RetrieveEpicStoryModels.
        /// </summary>
        private List<DropdownItem> _projectEpics = new List<DropdownItem>();

        /// <summary>
        /// Filled by RetrieveEpicStoryModels with the chosen project epic's stories that no SOW
        /// epic already holds. It is set to null when no epic is chosen, and the multi-select then
        /// shows its null-data text.
        /// </summary>
        private List<DropdownItem> _projectEpicStories = new List<DropdownItem>();

        /// <summary>
        /// Ids ticked in the "Include Stories From Epic" multi-select. The Add button is only live
        /// while this holds at least one id, so null and empty both disable it.
        /// </summary>
        private List<string> _selectedProjectEpicStoryIds = new List<string>();

        /// <summary>
        /// Client choices for the Client dropdown. Like the other lookup lists checked in
        /// BuildAuthorizedContent, a null value keeps the whole page on the loading panel.
        /// </summary>
        private List<DropdownItem> _clients = new List<DropdownItem>();

        private string _selectedStartingSprintId;

        /// <summary>
        /// Project choices, shown in a dropdown whose enabled state comes from
        /// _projectSelectorEnabled rather than from whether this list has entries.
        /// </summary>
        private List<DropdownItem> _projects = new List<DropdownItem>();

        /// <summary>
        /// Not drawn by any dropdown here, but a null value still holds the page on the loader,
        /// because BuildAuthorizedContent requires it before rendering the body.
        /// </summary>
        private List<DropdownItem> _sprints = new List<DropdownItem>();

        private List<DropdownItem> _sowStatuses = new List<DropdownItem>();

        private List<DropdownItem> _sowTypes = new List<DropdownItem>();

        private List<DropdownItem> _sowBillingTypes = new List<DropdownItem>();

        /// <summary>
        /// Data for the Starting Sprint dropdown, whose item template shows each sprint's name
        /// above its date range.
        /// </summary>
        private List<SprintEnhancedDropdownModel> _enhancedSprints = new List<SprintEnhancedDropdownModel>();

        private bool _isInvoiced = false;

        private bool _showActivitySidebar = false;

        /// <summary>
        /// Top-level comments for the Discussion tab; each one carries its own Replies list, which
        /// is drawn one level deep beneath it.
        /// </summary>
        private List<SowCommentViewModel> _comments = new List<SowCommentViewModel>();

        /// <summary>
        /// Rows for the Files grid. The grid is drawn only when this has at least one entry, and
        /// LoadSowFiles replaces it after uploads and deletes.
        /// </summary>
        private List<SowFileGridViewModel> _sowFileGridViewModels = new List<SowFileGridViewModel>();

        /// <summary>
        /// Epics drawn as cards in the Details tab. They are also summed by UpdateComputation for
        /// epic-based totals, and scanned by RetrieveEpicStoryModels to exclude stories already
        /// held by an epic.
        /// </summary>
        private List<SowEpicViewModel> _epics = new List<SowEpicViewModel>();

        /// <summary>
        /// Extra line items listed under "Other Items", drawn in DisplayOrder order; when empty or
        /// null, an alert invites the user to add one.
        /// </summary>
        private List<SowItemViewModel> _sowItems = new List<SowItemViewModel>();

        /// <summary>
        /// Billing grid data, replaced by LoadBillableItems; it can become null if the service
        /// returns nothing, and the footer total then stays 0.
        /// </summary>
        private List<BillableViewModel> _billables = new List<BillableViewModel>();

        private bool _billablesLoaded = false;

        /// <summary>
        /// Shows the "Please wait..." loader over the billables grid until LoadBillableItems
        /// finishes its first run and clears it.
        /// </summary>
        private bool _initialLoad = true;

        /// <summary>
        /// The sum of Total over every loaded billable, shown in the Amount column footer. It is
        /// computed in LoadBillableItems rather than from the grid, so it ignores the grid's own
        /// filtering and grouping.
        /// </summary>
        private decimal? _billablesTotal = 0;

        /// <summary>
        /// Page-level CSS emitted as raw markup on every authorized render. It sets the editor
        /// font, the offcanvas height, and the look of the sow-header box that BuildTotalsHeader's
        /// class string refers to. It also defines the sticky class that StickyHeaderScript
        /// toggles.
        /// </summary>
        private const string StickyHeaderStyles = @"<style>

                .New div.k-editor-content div.k-content {
                    font-family: 'Figtree', sans-serif !important;
                }

                .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {
                    --bs-offcanvas-height: 96vh !important;
                }

                /* Style the header */
                .sow-header {
                    border-radius: 8px;
                    box-shadow: 0px 0px 10px 5px #e2e2e2;
                    height: 50px;
                    z-index: 999;
                    padding: 14px;
                    margin: 20px;
                }

                /* The sticky class is added to the header with JS when it reaches its scroll position */
                .sticky {
                    position: fixed;
                    top: 0;
                }

                    /* Add some top padding to the page content to prevent sudden quick movement (as the header gets a new position at the top of the page (position:fixed and top:0) */
                    .sticky + .content {
                        padding-top: 102px;
                    }
            </style>
            ";

        /// <summary>
        /// Defines window.getIpAddress, which returns a promise for the ip field of a JSON response
        /// fetched from an external service. Nothing in the shown code calls it, so any caller
        /// lives in script or other members.
        /// </summary>
        private const string IpAddressScript = @"<script suppress-error=""BL9992"">
                window.getIpAddress = () => {
                    return fetch('https://jsonip.com/')
                        .then((response) => response.json())
                        .then((data) => {
                            return data.ip
                        })
                }
            </script>

            ";

        /// <summary>
        /// Script placed after the header element it looks up by the id "sc-sticky". It reads that
        /// element's offsetTop once, then on every scroll adds or removes the sticky class
        /// depending on whether the page is scrolled past that offset. Assigning window.onscroll
        /// replaces any scroll handler set the same way earlier.
        /// </summary>
        private const string StickyHeaderScript = @"<script>
                // When the user scrolls the page, execute myFunction
                window.onscroll = function () { myFunction() };

                // Get the header
                var header = document.getElementById(""sc-sticky"");

                // Get the offset position of the navbar
                var sticky = header.offsetTop;

                // Add the sticky class to the header when you reach its scroll position. Remove ""sticky"" when you leave the scroll position
                function myFunction() {
                    if (window.pageYOffset > sticky) {
                        header.classList.add(""sticky"");
                    } else {
                        header.classList.remove(""sticky"");
                    }
                }
            </script>";

        /// <summary>
        /// Hand-written render tree: everything sits inside TelerikLayout, and AuthorizeView picks
        /// between the editor and a redirect. Sequence numbers must stay unique and fixed at each
        /// call site so the renderer can diff successive renders. Helper methods open their own
        /// regions so their inner numbering can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<QuareVex.Client.Layouts.TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutContent =>
            {
                // Only users meeting the "Company User" policy get the editor; the policy itself
                // is defined outside this file.
                layoutContent.OpenComponent<AuthorizeView>(2);
                layoutContent.AddAttribute(3, "Policy", "Company User");
                // The Authorized fragment receives the authentication state, which is passed down
                // so the tabs can check permissions and the comment and file lists can compare
                // item owners with the current user.
                layoutContent.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content => BuildAuthorizedContent(content, authContext)));
                // Users failing the policy get a RedirectTo component pointing at "/". Its high
                // sequence numbers keep this branch distinct from every frame in the authorized
                // tree.
                layoutContent.AddAttribute(1196, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => content =>
                {
                    content.OpenComponent<RedirectTo>(1197);
                    content.AddAttribute(1198, "Url", "/");
                    content.CloseComponent();
                }));
                layoutContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the styles and the IP helper script, then the totals header, then either the full
        /// editor or a loader, and finally the sticky-header script. The header is placed before
        /// the gate so it exists in the page even while data is loading.
        /// </summary>
        private void BuildAuthorizedContent(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.AddMarkupContent(5, StickyHeaderStyles);
            builder.AddMarkupContent(6, IpAddressScript);

            // Drawn outside the null check so the element with id sc-sticky is always present; its
            // visibility is controlled by _floatStyle, which UpdateComputation sets.
            BuildTotalsHeader(builder);

            // The body needs the model and these lookup lists to be non-null. If any is still
            // null, for example while loading, only the loader is shown. _projects and
            // _enhancedSprints are not part of this check.
            if (_model != null && _sowStories != null && _selectedSowStories != null && _clients != null && _sprints != null && _sowStatuses != null && _sowTypes != null)
            {
                BuildPageHeader(builder);
                builder.AddMarkupContent(122, " ");
                BuildTabs(builder, authContext);
                builder.AddMarkupContent(1143, " ");
                BuildEditors(builder);
            }
            else
            {
                // Fallback while the model or any checked list is null; the loader stays until a
                // later render finds all of them set.
                builder.OpenComponent<TelerikLoaderContainer>(1192);
                builder.AddAttribute(1193, "Visible", true);
                builder.AddAttribute(1194, "Text", "Loading SOW...");
                builder.CloseComponent();
            }

            // Placed last so the header element it looks up already precedes it in the markup.
            builder.AddMarkupContent(1195, StickyHeaderScript);
        }

        /// <summary>
        /// Draws the floating totals box, choosing which figures to show from the model's billing
        /// type. The branches mirror the cases in UpdateComputation, so each shows the totals that
        /// case fills in. A null model or an unmatched billing type leaves the inner div empty.
        /// </summary>
        private void BuildTotalsHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            // _floatClass switches between primary and danger colouring in UpdateComputation,
            // depending on whether the selected stories match the saved story ids.
            builder.AddAttribute(8, "class", _floatClass);
            builder.AddAttribute(9, "id", "sc-sticky");
            builder.AddAttribute(10, "style", _floatStyle);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "position-relative d-flex");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "align-middle");
            builder.AddAttribute(15, "style", "text-align right;");
            builder.OpenElement(16, "div");

            // With no model loaded, the four nested divs still render, but empty.
            if (_model != null)
            {
                // This billing type's totals come from story hours multiplied by the hourly rate
                // in UpdateComputation.
                if (_model.BillingTypeId == "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2")
                {
                    // The model's UseAdjustedHours switch, drawn in the details form for this
                    // billing type, picks between adjusted and estimated figures. Both pairs are
                    // computed either way.
                    if (_model.UseAdjustedHours)
                    {
                        // Costs are formatted with the current culture's currency pattern; under
                        // en-US, 1000 shows as $1,000.00. A null total makes the ?. yield null,
                        // which renders nothing.
                        AddHeaderTotal(builder, 17, "ADJUSTED # HOURS: ", $"{_totalAdjustedHours} - ");
                        builder.AddMarkupContent(24, " ");
                        AddHeaderTotal(builder, 25, "ADJUSTED COST: ", _totalAdjustedCost?.ToString("C"));
                    }
                    else
                    {
                        AddHeaderTotal(builder, 32, "ESTIMATED # HOURS: ", $"{_totalEstimatedHours} - ");
                        builder.AddMarkupContent(39, " ");
                        AddHeaderTotal(builder, 40, "ESTIMATED COST: ", _totalEstimatedCost?.ToString("C"));
                    }
                }
                else if (_model.BillingTypeId == "e62cd35f-bbf6-4968-a249-919c8133006e" || _model.BillingTypeId == "d28dd11b-9fdc-4c56-a435-32ec28362004")
                {
                    // These two billing types both fill the estimated sprint count and estimated
                    // cost: from the epics for one, and from the fixed amount and sprint count for
                    // the other.
                    AddHeaderTotal(builder, 47, "ESTIMATED # SPRINTS: ", $"{_totalNumberOfSprints} - ");
                    builder.AddMarkupContent(54, " ");
                    AddHeaderTotal(builder, 55, "ESTIMATED COST: ", _totalEstimatedCost?.ToString("C"));
                }
                else if (_model.BillingTypeId == "27f67375-f1da-4e2d-9fdd-b4179c8618a9")
                {
                    // Per-sprint billing shows sprint count, cost per sprint and their product.
                    // For example, 3000 per sprint over 4 sprints displays $3,000.00 and a total
                    // of $12,000.00.
                    AddHeaderTotal(builder, 62, "ESTIMATED # SPRINTS: ", $"{_totalNumberOfSprints} - ");
                    builder.AddMarkupContent(69, " ");
                    AddHeaderTotal(builder, 70, "COST PER SPRINT: ", _totalPerSprintCost?.ToString("C") + " - ");
                    builder.AddMarkupContent(77, " ");
                    AddHeaderTotal(builder, 78, "TOTAL ESTIMATED COST: ", _totalEstimatedCost?.ToString("C"));
                }
                else if (_model.BillingTypeId == "c20e9405-f60d-419a-985f-dec5e973c545")
                {
                    // Leased-hours billing only has per-sprint figures, because UpdateComputation
                    // leaves the estimated cost and sprint count at zero for it.
                    AddHeaderTotal(builder, 85, "HOURS PER SPRINT: ", $"{_totalPerSprintHours} - ");
                    builder.AddMarkupContent(92, " ");
                    AddHeaderTotal(builder, 93, "COST PER SPRINT: ", _totalPerSprintCost?.ToString("C"));
                }
            }

            // Closes the four divs opened above, innermost first; the count must match the
            // OpenElement calls for the tree to stay balanced.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sets the page title and the breadcrumb trail from home to the SOW list to this statement
        /// of work.
        /// </summary>
        private void BuildPageHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EnvironmentPageTitle>(100);
            builder.AddAttribute(101, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(102, "SOW Editor - ");
                title.AddContent(103, "Spark");
            }));
            builder.CloseComponent();

            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "row");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "col-md");
            builder.OpenComponent<HxBreadcrumb>(108);
            builder.AddAttribute(109, "Divider", ">");
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(crumbs =>
            {
                crumbs.OpenComponent<HxBreadcrumbItem>(111);
                crumbs.AddAttribute(112, "Href", "/");
                crumbs.AddAttribute(113, "Text", "Home");
                crumbs.CloseComponent();
                crumbs.OpenComponent<HxBreadcrumbItem>(115);
                crumbs.AddAttribute(116, "Href", "/statementsofwork");
                crumbs.AddAttribute(117, "Text", "SOWs");
                crumbs.CloseComponent();
                crumbs.OpenComponent<HxBreadcrumbItem>(119);
                // A null SowId shows "New"; otherwise the crumb reads "#" plus the SOW number,
                // then " - " and the title, for example "#42 - Website rebuild".
                crumbs.AddAttribute(120, "Text", SowId == null ? "New" : "#" + _model.SowNumber + " - " + _model.Title);
                crumbs.AddAttribute(121, "Active", true);
                crumbs.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the four pill tabs. Only Details works before the SOW is saved, because
        /// Discussion, Files and Billing need a model id. Billing also needs the billing view
        /// permission.
        /// </summary>
        private void BuildTabs(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "row");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "col-md");
            builder.OpenComponent<HxTabPanel>(127);
            builder.AddAttribute(128, "NavVariant", NavVariant.Pills);
            // initiallySelectedTabId only chooses the starting tab; later tab switches are handled
            // by HxTabPanel itself.
            builder.AddAttribute(129, "InitialActiveTabId", initiallySelectedTabId);
            builder.AddAttribute(130, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<HxTab>(131);
                tabs.AddAttribute(132, "Id", "details");
                tabs.AddAttribute(133, "Title", "Details");
                tabs.AddAttribute(134, "Content", (RenderFragment)BuildDetailsTab);
                tabs.CloseComponent();

                // Each tab content lambda captures authContext so the inner builders can read the
                // current user's claims without another lookup.
                tabs.OpenComponent<HxTab>(786);
                tabs.AddAttribute(787, "Title", "Discussion");
                tabs.AddAttribute(788, "Enabled", _model.Id != null);
                tabs.AddAttribute(789, "Content", (RenderFragment)(content => BuildDiscussionTab(content, authContext)));
                tabs.CloseComponent();

                tabs.OpenComponent<HxTab>(897);
                tabs.AddAttribute(898, "Title", "Files");
                tabs.AddAttribute(899, "Enabled", _model.Id != null);
                tabs.AddAttribute(900, "Content", (RenderFragment)(content => BuildFilesTab(content, authContext)));
                tabs.CloseComponent();

                tabs.OpenComponent<HxTab>(989);
                tabs.AddAttribute(990, "Title", "Billing");
                // Billing requires both a saved SOW and the "Permissions.Billing.View" permission,
                // checked through the HasPermission extension on the user principal.
                tabs.AddAttribute(991, "Enabled", _model.Id != null && authContext.User.HasPermission("Permissions.Billing.View"));
                tabs.AddAttribute(992, "Content", (RenderFragment)BuildBillingTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Only the header and body card sit inside the EditForm. The epic picker, epic cards,
        /// totals and other items follow outside it, so they are neither validated nor submitted
        /// with the form.
        /// </summary>
        private void BuildDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(135);
            builder.AddAttribute(136, "Model", _model);
            // The Save button in the header is an HxSubmit, so clicking it runs validation and
            // calls Save only when the model passes.
            builder.AddAttribute(137, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            builder.AddAttribute(138, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<HxCard>(139);
                form.AddAttribute(140, "HeaderTemplate", (RenderFragment)BuildDetailsHeader);
                form.AddAttribute(194, "BodyTemplate", (RenderFragment)BuildDetailsBody);
                form.CloseComponent();
            }));
            builder.CloseComponent();

            // These four sections are added after the form closes, in this order, so the epic
            // picker appears above the epic cards and the totals below them.
            BuildProjectEpicPicker(builder);
            BuildEpics(builder);
            BuildEpicTotals(builder);
            BuildOtherItems(builder);
        }

        /// <summary>
        /// Draws the card header: a "New" or "Edit SOW #n" title on the left and the action buttons
        /// on the right.
        /// </summary>
        private void BuildDetailsHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "d-flex w-100 justify-content-between");
            builder.OpenElement(143, "span");
            builder.AddContent(144, _model.Id == null ? "New Statement of Work" : "Edit SOW #" + _model.SowNumber);
            builder.CloseElement();
            builder.AddMarkupContent(145, " ");
            builder.OpenElement(146, "div");

            // Delete is offered only for a saved SOW; it opens the modal captured in BuildEditors
            // rather than deleting directly.
            if (_model.Id != null)
            {
                builder.OpenComponent<HxButton>(147);
                builder.AddAttribute(148, "Size", ButtonSize.Small);
                builder.AddAttribute(149, "Color", ThemeColor.Danger);
                builder.AddAttribute(150, "Icon", BootstrapIcon.Trash);
                builder.AddAttribute(151, "Text", "Delete");
                // _deleteSowModal is assigned by the reference capture in BuildEditors, which runs
                // in the same render pass because both are inside the loaded-data branch.
                builder.AddAttribute(152, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteSowModal.Show()));
                builder.CloseComponent();
            }

            // The PDF actions are grouped in a dropdown: one entry opens the review-and-sign
            // offcanvas handler, the other opens the PDF viewer handler.
            builder.OpenComponent<HxDropdownButtonGroup>(153);
            builder.AddAttribute(154, "style", "margin-left: 4px;");
            builder.AddAttribute(155, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<HxDropdownToggleButton>(156);
                group.AddAttribute(157, "Icon", BootstrapIcon.FilePdf);
                group.AddAttribute(158, "Size", ButtonSize.Small);
                group.AddAttribute(159, "Color", ThemeColor.Primary);
                group.AddAttribute(160, "ChildContent", (RenderFragment)(toggle => toggle.AddContent(161, "PDF Actions...")));
                group.CloseComponent();
                group.AddMarkupContent(162, " ");
                group.OpenComponent<HxDropdownMenu>(163);
                group.AddAttribute(164, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<HxDropdownItem>(165);
                    menu.AddAttribute(166, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPdfOffcanvas));
                    menu.AddAttribute(167, "ChildContent", (RenderFragment)(item => item.AddMarkupContent(168, "Preview & Sign")));
                    menu.CloseComponent();
                    menu.AddMarkupContent(169, " ");
                    menu.OpenComponent<HxDropdownItem>(170);
                    menu.AddAttribute(171, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPdfViewer));
                    menu.AddAttribute(172, "ChildContent", (RenderFragment)(item => item.AddContent(173, "Open in new tab")));
                    menu.CloseComponent();
                }));
                group.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(174, " ");

            builder.OpenComponent<HxButton>(175);
            builder.AddAttribute(176, "Size", ButtonSize.Small);
            builder.AddAttribute(177, "Color", ThemeColor.Primary);
            builder.AddAttribute(178, "Text", "Email");
            builder.AddAttribute(179, "Icon", BootstrapIcon.Envelope);
            builder.AddAttribute(180, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendSOWEmail));
            builder.CloseComponent();
            builder.AddMarkupContent(181, " ");

            builder.OpenComponent<HxButton>(182);
            builder.AddAttribute(183, "Size", ButtonSize.Small);
            builder.AddAttribute(184, "Color", ThemeColor.Success);
            builder.AddAttribute(185, "Text", "Copy");
            builder.AddAttribute(186, "Icon", BootstrapIcon.Copy);
            builder.AddAttribute(187, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Copy));
            builder.CloseComponent();
            builder.AddMarkupContent(188, " ");

            // Submit rather than a plain button, so saving goes through the EditForm's validation
            // instead of calling Save directly.
            builder.OpenComponent<HxSubmit>(189);
            builder.AddAttribute(190, "Size", ButtonSize.Small);
            builder.AddAttribute(191, "Color", ThemeColor.Primary);
            builder.AddAttribute(192, "Text", "Save");
            builder.AddAttribute(193, "Icon", BootstrapIcon.Floppy);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the form fields in three rows: general information, then type, status and billing,
        /// then the two rich-text fields.
        /// </summary>
        private void BuildDetailsBody(RenderTreeBuilder builder)
        {
            // Enables data-annotation validation on _model for the enclosing EditForm; without it,
            // HxSubmit would call Save without checking attributes.
            builder.OpenComponent<DataAnnotationsValidator>(195);
            builder.CloseComponent();

            // General information
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "row");

            builder.OpenElement(199, "div");
            builder.AddAttribute(200, "class", "col-md-4");
            builder.OpenComponent<HxInputText>(201);
            builder.AddAttribute(202, "Label", "Title");
            builder.AddAttribute(203, "LabelCssClass", "small text-muted");
            builder.AddAttribute(204, "InputCssClass", "");
            builder.AddAttribute(205, "Value", _model.Title);
            builder.AddAttribute(206, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Title = value));
            builder.AddAttribute(207, "ValueExpression", (Expression<Func<string>>)(() => _model.Title));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "col-md-3");
            // The client change goes through SelectedClientChanged rather than a plain assignment,
            // so choosing a client can also affect the project list and other client-dependent
            // state.
            AddDropdownSelect(builder, 211, _clients, "Client", "Select a client", "Loading...",
                _model.ClientId, EventCallback.Factory.Create<string>(this, SelectedClientChanged), () => _model.ClientId);
            builder.CloseElement();

            builder.OpenElement(225, "div");
            builder.AddAttribute(226, "class", "col-md-3");
            // The trailing argument passes _projectSelectorEnabled, so the project dropdown gets
            // an explicit Enabled value while the other dropdowns use the HxSelect default.
            AddDropdownSelect(builder, 227, _projects, "Project", "Select a project", "Select a client to see projects",
                _model.ProjectId, EventCallback.Factory.Create<string>(this, value => _model.ProjectId = value), () => _model.ProjectId, _projectSelectorEnabled);
            builder.CloseElement();

            builder.OpenElement(242, "div");
            builder.AddAttribute(243, "class", "col-md-2");
            builder.AddMarkupContent(244, "<label class=\"small text-muted\">Starting Sprint</label>\n");
            // A Telerik dropdown keyed by sprint Id, with filtering off, bound straight to the
            // model's StartingSprintId.
            builder.OpenComponent<TelerikDropDownList<SprintEnhancedDropdownModel, string>>(245);
            builder.AddAttribute(246, "Data", _enhancedSprints);
            builder.AddAttribute(247, "ValueField", "Id");
            builder.AddAttribute(248, "TextField", "Name");
            builder.AddAttribute(249, "Filterable", false);
            builder.AddAttribute(250, "Id", "product");
            builder.AddAttribute(251, "Width", "100%");
            builder.AddAttribute(252, "FillMode", "outline");
            builder.AddAttribute(253, "Class", "sc-sprint-dd");
            builder.AddAttribute(254, "Value", _model.StartingSprintId);
            builder.AddAttribute(255, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.StartingSprintId = value));
            builder.AddAttribute(256, "ValueExpression", (Expression<Func<string>>)(() => _model.StartingSprintId));
            // Each list item is a two-row table: the sprint name, then its date range in smaller
            // muted text.
            builder.AddAttribute(257, "ItemTemplate", (RenderFragment<SprintEnhancedDropdownModel>)(sprintContext => item =>
            {
                item.OpenElement(258, "table");
                item.OpenElement(259, "tr");
                item.OpenElement(260, "td");
                item.AddContent(261, sprintContext.Name);
                item.CloseElement();
                item.CloseElement();
                item.OpenElement(263, "tr");
                item.OpenElement(264, "td");
                item.OpenElement(265, "div");
                item.AddAttribute(266, "class", "text-muted");
                item.AddAttribute(267, "style", "font-size: .8em");
                item.AddContent(268, sprintContext.SprintDateRange);
                item.CloseElement();
                item.CloseElement();
                item.CloseElement();
                item.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // Type, status and billing
            builder.OpenElement(270, "div");
            builder.AddAttribute(271, "class", "row");
            builder.AddAttribute(272, "style", "margin-top: 20px;");

            builder.OpenElement(273, "div");
            builder.AddAttribute(274, "class", "col-md-3");
            AddDropdownSelect(builder, 275, _sowTypes, "Type", "Select a type", "Loading...",
                _model.TypeId, EventCallback.Factory.Create<string>(this, value => _model.TypeId = value), () => _model.TypeId);
            builder.CloseElement();

            builder.OpenElement(289, "div");
            builder.AddAttribute(290, "class", "col-md-2");
            AddDropdownSelect(builder, 291, _sowStatuses, "Status", "Select a status", "Loading...",
                _model.StatusId, EventCallback.Factory.Create<string>(this, value => _model.StatusId = value), () => _model.StatusId);
            builder.CloseElement();

            builder.OpenElement(305, "div");
            builder.AddAttribute(306, "class", "col-md-2");
            // The hourly rate field gets a dollar icon through an input-group template instead of
            // start text, so the start-text argument is null here.
            AddNumberInput(builder, 307, "Hourly Rate", 2, null, _model.HourlyRate,
                EventCallback.Factory.Create<decimal?>(this, value => _model.HourlyRate = value), () => _model.HourlyRate,
                icon =>
                {
                    icon.OpenComponent<HxIcon>(316);
                    icon.AddAttribute(317, "CssClass", "input-group-text");
                    icon.AddAttribute(318, "Icon", BootstrapIcon.CurrencyDollar);
                    icon.CloseComponent();
                });
            builder.CloseElement();

            builder.OpenElement(320, "div");
            builder.AddAttribute(321, "class", "col-md-2");
            // Binds to the BillingTypeSelectedId property rather than to _model.BillingTypeId, so
            // a change can run that property's setter logic.
            AddDropdownSelect(builder, 322, _sowBillingTypes, "Billing Type", "Select a billing type", "Loading...",
                BillingTypeSelectedId, EventCallback.Factory.Create<string>(this, value => BillingTypeSelectedId = value), () => BillingTypeSelectedId);
            builder.CloseElement();

            builder.OpenElement(336, "div");
            builder.AddAttribute(337, "class", "col-md-2");
            // The next two columns change with the billing type, and each type shows the inputs
            // its UpdateComputation case reads. Per-sprint billing shows amount and sprint count,
            // fixed billing shows amount and sprint count, and leased hours shows hours per sprint
            // and hourly rate. The hourly type only gets the adjusted-hours switch.
            if (_model.BillingTypeId == "27f67375-f1da-4e2d-9fdd-b4179c8618a9")
            {
                AddNumberInput(builder, 338, "Per Sprint Amount", 2, "$", _model.PerSprintBillingAmount,
                    EventCallback.Factory.Create<decimal?>(this, value => _model.PerSprintBillingAmount = value), () => _model.PerSprintBillingAmount);
            }
            else if (_model.BillingTypeId == "d28dd11b-9fdc-4c56-a435-32ec28362004")
            {
                AddNumberInput(builder, 347, "Fixed Amount", 2, "$", _model.FixedBillingAmount,
                    EventCallback.Factory.Create<decimal?>(this, value => _model.FixedBillingAmount = value), () => _model.FixedBillingAmount);
            }
            else if (_model.BillingTypeId == "c20e9405-f60d-419a-985f-dec5e973c545")
            {
                AddNumberInput(builder, 356, "Hours Per Sprint", 0, null, _model.LeasedHoursPerSprint,
                    EventCallback.Factory.Create<int?>(this, value => _model.LeasedHoursPerSprint = value), () => _model.LeasedHoursPerSprint);
            }
            else if (_model.BillingTypeId == "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2")
            {
                // Each branch uses a different sequence number, so on a billing type change the
                // renderer replaces the input instead of reusing one built for another value type,
                // such as decimal? versus int?.
                builder.OpenElement(364, "div");
                builder.AddAttribute(365, "style", "margin-top: 36px;");
                builder.OpenComponent<HxSwitch>(366);
                builder.AddAttribute(367, "Text", "Use Adjusted Hours");
                builder.AddAttribute(368, "TextCssClass", "small text-muted");
                builder.AddAttribute(369, "Value", _model.UseAdjustedHours);
                builder.AddAttribute(370, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.UseAdjustedHours = value));
                builder.AddAttribute(371, "ValueExpression", (Expression<Func<bool>>)(() => _model.UseAdjustedHours));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(373, "div");
            builder.AddAttribute(374, "class", "col-md-1");
            // The epic-based billing type matches none of these branches, so both columns stay
            // empty for it; its totals come from the epic cards instead.
            if (_model.BillingTypeId == "27f67375-f1da-4e2d-9fdd-b4179c8618a9")
            {
                AddNumberInput(builder, 375, "# Sprints", 0, null, _model.PerSprintBillingNumberOfSprints,
                    EventCallback.Factory.Create<int?>(this, value => _model.PerSprintBillingNumberOfSprints = value), () => _model.PerSprintBillingNumberOfSprints);
            }
            else if (_model.BillingTypeId == "d28dd11b-9fdc-4c56-a435-32ec28362004")
            {
                AddNumberInput(builder, 383, "# Sprints", 0, null, _model.FixedBillingNumberOfSprints,
                    EventCallback.Factory.Create<int?>(this, value => _model.FixedBillingNumberOfSprints = value), () => _model.FixedBillingNumberOfSprints);
            }
            else if (_model.BillingTypeId == "c20e9405-f60d-419a-985f-dec5e973c545")
            {
                AddNumberInput(builder, 391, "Hourly Rate", 2, "$", _model.LeasedHoursHourlyRate,
                    EventCallback.Factory.Create<decimal?>(this, value => _model.LeasedHoursHourlyRate = value), () => _model.LeasedHoursHourlyRate);
            }
            builder.CloseElement();

            builder.CloseElement();

            // Description and internal note
            builder.OpenElement(401, "div");
            builder.AddAttribute(402, "class", "row");
            builder.AddAttribute(403, "style", "margin-top: 20px;");

            builder.OpenElement(404, "div");
            builder.AddAttribute(405, "class", "col-md-8");
            builder.AddMarkupContent(406, "<label class=\"small text-muted\">Description</label>");
            // The editor is only drawn once its tool list has been set, so the description label
            // can appear before the editor itself.
            if (_descEditorTools != null)
            {
                // The reference capture keeps the editor in _descEditor, which OnSnippetCopied
                // uses to insert snippet HTML at the cursor.
                AddRichTextEditor(builder, 407, _descEditorTools, _model.Description,
                    EventCallback.Factory.Create<string>(this, value => _model.Description = value), () => _model.Description,
                    editor => _descEditor = (TelerikEditor)editor);
            }
            builder.CloseElement();

            builder.OpenElement(423, "div");
            builder.AddAttribute(424, "class", "col-md-4");
            builder.AddMarkupContent(425, "<label class=\"small text-muted\">Internal Note</label>");
            // The internal note editor passes no reference capture, so snippets can only be
            // inserted into the description.
            if (_noteEditorTools != null)
            {
                AddRichTextEditor(builder, 426, _noteEditorTools, _model.InternalNote,
                    EventCallback.Factory.Create<string>(this, value => _model.InternalNote = value), () => _model.InternalNote,
                    null);
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws the row for pulling an epic and its stories in from the project: epic dropdown,
        /// story multi-select, Add button, and a New Epic button.
        /// </summary>
        private void BuildProjectEpicPicker(RenderTreeBuilder builder)
        {
            builder.OpenElement(441, "div");
            builder.AddAttribute(442, "class", "row");

            builder.OpenElement(443, "div");
            builder.AddAttribute(444, "class", "col-md-4");
            // Choosing an epic calls RetrieveEpicStoryModels. It loads that epic's stories minus
            // those already in a SOW epic, preselects all of them, and enables the multi-select
            // only when at least one remains.
            AddDropdownSelect(builder, 445, _projectEpics, "Add Epic From Project", "Select...", "Loading...",
                _selectedProjectEpicId, EventCallback.Factory.Create<string>(this, RetrieveEpicStoryModels), () => _selectedProjectEpicId);
            builder.CloseElement();

            builder.OpenElement(459, "div");
            builder.AddAttribute(460, "class", "col-md-4");
            // AutoSort is off so stories keep the order the service returned, and filtering lets
            // the user search long lists.
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(461);
            builder.AddAttribute(462, "Data", _projectEpicStories);
            builder.AddAttribute(463, "Enabled", _projectStoriesEnabled);
            builder.AddAttribute(464, "AutoSort", false);
            builder.AddAttribute(465, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddAttribute(466, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddAttribute(467, "EmptyText", "-select stories-");
            builder.AddAttribute(468, "Label", "Include Stories From Epic");
            builder.AddAttribute(469, "NullDataText", "Select a project...");
            builder.AddAttribute(470, "AllowFiltering", true);
            builder.AddAttribute(471, "LabelCssClass", "small text-muted");
            builder.AddAttribute(472, "Value", _selectedProjectEpicStoryIds);
            builder.AddAttribute(473, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _selectedProjectEpicStoryIds = value));
            builder.AddAttribute(474, "ValueExpression", (Expression<Func<List<string>>>)(() => _selectedProjectEpicStoryIds));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(476, "div");
            builder.AddAttribute(477, "class", "col-md-1");
            // Null and empty selections both take the else branch, since a null Count never
            // compares greater than zero.
            if (_selectedProjectEpicStoryIds?.Count > 0)
            {
                builder.OpenComponent<HxButton>(478);
                builder.AddAttribute(479, "Icon", BootstrapIcon.Translate);
                builder.AddAttribute(480, "Size", ButtonSize.Small);
                builder.AddAttribute(481, "Color", ThemeColor.Primary);
                builder.AddAttribute(482, "Text", "Add");
                builder.AddAttribute(483, "style", "margin-top: 34px;");
                builder.AddAttribute(484, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddProjectEpicAndStories));
                builder.CloseComponent();
            }
            else
            {
                // Without a selection, a disabled Add button is drawn inside a tooltip that tells
                // the user what to choose first.
                builder.OpenComponent<HxTooltip>(485);
                builder.AddAttribute(486, "Text", "Select a Project Epic and Project Stories");
                builder.AddAttribute(487, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxButton>(488);
                    tooltip.AddAttribute(489, "Icon", BootstrapIcon.Translate);
                    tooltip.AddAttribute(490, "Size", ButtonSize.Small);
                    tooltip.AddAttribute(491, "Color", ThemeColor.Primary);
                    tooltip.AddAttribute(492, "Text", "Add");
                    tooltip.AddAttribute(493, "style", "margin-top: 34px;");
                    tooltip.AddAttribute(494, "Enabled", false);
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(496, "div");
            builder.AddAttribute(497, "class", "col-md-3");
            builder.AddAttribute(498, "style", "text-align: right;");
            builder.OpenComponent<HxButton>(499);
            builder.AddAttribute(500, "Icon", BootstrapIcon.PlusCircleFill);
            builder.AddAttribute(501, "Size", ButtonSize.Small);
            builder.AddAttribute(502, "Color", ThemeColor.Primary);
            builder.AddAttribute(503, "Text", "New Epic");
            // Passing null for both arguments asks AddEditEpic for a new epic with no preselected
            // stories.
            builder.AddAttribute(504, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditEpic(null, null)));
            builder.AddAttribute(505, "style", "margin-top: 34px;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws one card per epic, then the epic edit offcanvas. The offcanvas is rendered even
        /// when there are no epics, so New Epic has a target.
        /// </summary>
        private void BuildEpics(RenderTreeBuilder builder)
        {
            builder.OpenElement(507, "div");
            builder.AddAttribute(508, "class", "row");
            builder.AddAttribute(509, "style", "margin-top: 8px;");
            builder.OpenElement(510, "div");
            builder.AddAttribute(511, "class", "col-md");

            // A null or empty epic list skips the cards but not the offcanvas below.
            if (_epics?.Count > 0)
            {
                foreach (var epic in _epics)
                {
                    // Per-epic totals are recomputed on every render from the selected stories of
                    // this epic, with null hours counted as 0. For example, selected stories with
                    // 3, null and 4.5 estimated hours give 7.5. The body section then shows these
                    // totals.
                    var epicStories = _selectedSowStories.Where(s => s.StatementOfWorkEpicId == epic.EpicId);
                    epic.TotalEstimatedHours = epicStories.Sum(s => s.EstimatedHours ?? 0);
                    epic.TotalActualHours = epicStories.Sum(s => s.ActualHours ?? 0);

                    // Every card shares sequence 512. Without keys, the renderer matches cards by
                    // their position in _epics, so reordering the list updates the existing cards
                    // in place.
                    builder.OpenComponent<HxCard>(512);
                    builder.AddAttribute(513, "HeaderTemplate", (RenderFragment)(header => BuildEpicHeader(header, epic)));
                    builder.AddAttribute(544, "BodyTemplate", (RenderFragment)(body => BuildEpicBody(body, epic)));
                    builder.CloseComponent();
                }
            }

            // HandleSowEpicSaved runs when the offcanvas reports a save; the captured reference is
            // what AddEditEpic opens.
            builder.OpenComponent<SowEpicEditOffcanvas>(680);
            builder.AddAttribute(681, "OnSave", EventCallback.Factory.Create(this, HandleSowEpicSaved));
            builder.AddComponentReferenceCapture(682, component => _sowEpicEditOffcanvas = (SowEpicEditOffcanvas)component);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The header shows the epic title and three icon actions: add a story to this epic, edit
        /// the epic, and delete it.
        /// </summary>
        private void BuildEpicHeader(RenderTreeBuilder builder, SowEpicViewModel epic)
        {
            builder.OpenElement(514, "div");
            builder.AddAttribute(515, "class", "d-flex w-100 justify-content-between");
            builder.OpenElement(516, "span");
            builder.AddContent(517, epic.Title);
            builder.CloseElement();
            builder.OpenElement(519, "div");
            builder.AddAttribute(520, "style", "text-align: right;");
            // Passing a null story id with this epic's id asks the story offcanvas to create a new
            // story inside this epic.
            AddIconTooltip(builder, 521, "Add a story to this epic", BootstrapIcon.PlusCircleFill, "cursor: pointer; margin-left: 4px;",
                () => _sowStoryEditOffcanvas.AddEditAsync(null, epic.EpicId));
            builder.AddMarkupContent(528, " ");
            // Editing hands AddEditEpic the project story ids already in the epic; an epic with a
            // null story list passes null.
            AddIconTooltip(builder, 529, "Edit this epic", BootstrapIcon.PencilFill, "cursor: pointer; margin-left: 4px;",
                () => AddEditEpic(epic.EpicId, epic.Stories?.Select(x => x.ProjectStoryId).ToList()));
            builder.AddMarkupContent(536, " ");
            // Deletion goes through DeleteSowEpic with the whole view model, not just its id.
            AddIconTooltip(builder, 537, "Delete this epic", BootstrapIcon.TrashFill, "cursor: pointer; margin-left: 4px;",
                () => DeleteSowEpic(epic));
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the epic description, its story grid, and summary rows that depend on the billing
        /// type.
        /// </summary>
        private void BuildEpicBody(RenderTreeBuilder builder, SowEpicViewModel epic)
        {
            builder.OpenElement(545, "div");
            builder.AddMarkupContent(546, "<label class=\"small text-muted\">Description</label>\n");
            builder.OpenElement(547, "div");
            // The description is emitted as raw HTML through MarkupString, so its formatting from
            // the rich-text editor is kept.
            builder.AddContent(548, (MarkupString)epic.Description);
            builder.CloseElement();
            builder.AddMarkupContent(549, "\n<hr>\n");

            // Sorting, paging and grouping are off so the stories stay in the SortOrder sequence
            // set on the Data list.
            builder.OpenComponent<TelerikGrid<SowStoryViewModel>>(550);
            builder.AddAttribute(551, "Sortable", false);
            builder.AddAttribute(552, "Pageable", false);
            builder.AddAttribute(553, "Groupable", false);
            builder.AddAttribute(554, "SelectionMode", GridSelectionMode.Multiple);
            // Each grid knows only its own epic's selection, so the handler also receives the epic
            // to merge the change into the page-wide selection.
            builder.AddAttribute(555, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<SowStoryViewModel>>(this, stories => SelectedStoriesChanged(stories, epic)));
            // A new list is built on every render from _selectedSowStories, so the checked rows
            // always follow the shared selection, not the grid's own state.
            builder.AddAttribute(556, "SelectedItems", _selectedSowStories.Where(s => s.StatementOfWorkEpicId == epic.EpicId).ToList());
            builder.AddAttribute(557, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateItem));
            builder.AddAttribute(558, "OnRowRender", (Action<GridRowRenderEventArgs>)(row => row.Class = "row-hover"));
            // In-cell editing routes each committed cell change to UpdateItem through OnUpdate.
            builder.AddAttribute(559, "EditMode", GridEditMode.Incell);
            // Rows are this epic's stories only, ordered by SortOrder; stories whose
            // StatementOfWorkEpicId matches no epic appear in no grid.
            builder.AddAttribute(560, "Data", _sowStories.Where(s => s.StatementOfWorkEpicId == epic.EpicId).OrderBy(s => s.SortOrder).ToList());
            builder.AddAttribute(561, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(562, "GridColumns", (RenderFragment)(columns =>
            {
                // CheckBoxOnlySelection means only the checkbox toggles selection, so clicking a
                // cell for in-cell editing does not change which stories are counted.
                columns.OpenComponent<GridCheckboxColumn>(563);
                columns.AddAttribute(564, "SelectAll", true);
                columns.AddAttribute(565, "CheckBoxOnlySelection", true);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(567);
                columns.AddAttribute(568, "Field", "Name");
                columns.AddAttribute(569, "Title", "Name");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(571);
                columns.AddAttribute(572, "Field", "EstimatedHours");
                columns.AddAttribute(573, "Width", "140px");
                columns.AddAttribute(574, "Title", "Est. Hours");
                // The format drops trailing zeros and keeps at most two decimals: 8 shows as "8",
                // 12.5 as "12.5" and 3.333 as "3.33".
                columns.AddAttribute(575, "DisplayFormat", "{0:0.##}");
                columns.AddAttribute(576, "TextAlign", ColumnTextAlign.Right);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(578);
                columns.AddAttribute(579, "Field", "ActualHours");
                columns.AddAttribute(580, "Width", "140px");
                columns.AddAttribute(581, "Title", "Adj. Hours");
                columns.AddAttribute(582, "DisplayFormat", "{0:0.##}");
                columns.AddAttribute(583, "TextAlign", ColumnTextAlign.Right);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(585);
                columns.AddAttribute(586, "Width", "120px");
                columns.AddAttribute(587, "Template", (RenderFragment<object>)(context => cell =>
                {
                    // The type check keeps the template from drawing icons for any row that is not
                    // a SowStoryViewModel.
                    if (context is SowStoryViewModel model)
                    {
                        cell.OpenElement(588, "div");
                        cell.AddAttribute(589, "class", "hover-target");
                        AddIconTooltip(cell, 590, "Delete this story", BootstrapIcon.TrashFill, "cursor: pointer; margin-left: 4px;",
                            () => DeleteSowStory(model));
                        cell.AddMarkupContent(597, " ");
                        AddIconTooltip(cell, 598, "Edit this story", BootstrapIcon.PencilFill, "cursor: pointer; margin-left: 4px;",
                            () => _sowStoryEditOffcanvas.AddEditAsync(model.StoryId, null));
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();
            }));
            // Expanding a row shows SowStoryDetailsComponent for that story, indented to line up
            // past the checkbox and expander columns.
            builder.AddAttribute(605, "DetailTemplate", (RenderFragment<SowStoryViewModel>)(story => detail =>
            {
                detail.OpenElement(606, "div");
                detail.AddAttribute(607, "style", "margin-left: 80px;");
                detail.OpenComponent<SowStoryDetailsComponent>(608);
                detail.AddAttribute(609, "SowStoryModel", story);
                detail.CloseComponent();
                detail.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // For the hourly billing type, the summary shows this epic's hour totals from
            // BuildEpics and their cost at the SOW hourly rate. For example, 10 estimated hours at
            // 150 gives $1,500.00; a null rate makes both costs blank.
            if (_model.BillingTypeId == "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2")
            {
                builder.OpenElement(610, "div");
                builder.AddAttribute(611, "class", "row mt-2");
                builder.AddMarkupContent(612, "<div class=\"col-md-6\"></div>");
                AddEpicSummaryEntry(builder, 613, "col-md-2", "TOTAL EPIC EST HOURS:", false, epic.TotalEstimatedHours);
                AddEpicSummaryEntry(builder, 623, "col-md-2", "TOTAL EPIC ADJ HOURS:", false, epic.TotalActualHours);
                builder.CloseElement();

                builder.OpenElement(633, "div");
                builder.AddAttribute(634, "class", "row");
                builder.AddMarkupContent(635, "<div class=\"col-md-6\"></div>");
                AddEpicSummaryEntry(builder, 636, "col-md-2", "TOTAL EPIC EST COST:", true, (epic.TotalEstimatedHours * _model.HourlyRate)?.ToString("C"));
                AddEpicSummaryEntry(builder, 646, "col-md-2", "TOTAL EPIC ADJ COST:", true, (epic.TotalActualHours * _model.HourlyRate)?.ToString("C"));
                builder.CloseElement();
            }

            // For the epic-based billing type, the summary shows the epic's own sprint estimate
            // and cost instead of values derived from hours.
            if (_model.BillingTypeId == "e62cd35f-bbf6-4968-a249-919c8133006e")
            {
                builder.OpenElement(655, "div");
                builder.AddAttribute(656, "class", "row mt-2");
                builder.AddMarkupContent(657, "<div class=\"col-md-7\"></div>");
                AddEpicSummaryEntry(builder, 658, "col-md-4", "ESTIMATED # OF SPRINTS:", false, epic.EstimatedNumberOfSprints);
                builder.CloseElement();

                builder.OpenElement(668, "div");
                builder.AddAttribute(669, "class", "row");
                builder.AddMarkupContent(670, "<div class=\"col-md-7\"></div>");
                AddEpicSummaryEntry(builder, 671, "col-md-4", "ESTIMATED COST:", true, epic.EstimatedCost?.ToString("C"));
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Adds SOW-wide totals below the epic cards, only when there is at least one epic and the
        /// billing type is the hourly one.
        /// </summary>
        private void BuildEpicTotals(RenderTreeBuilder builder)
        {
            if (_epics?.Count > 0 && _model.BillingTypeId == "9e6405fc-6dd2-4800-b8b2-c9ad98ce31c2")
            {
                // Unlike the per-epic totals, these sum the selected stories of all epics
                // together; nulls are skipped, so the sums are never null.
                var totalEstimatedHours = _selectedSowStories.Sum(e => e.EstimatedHours);
                var totalActualHours = _selectedSowStories.Sum(e => e.ActualHours);

                builder.OpenElement(683, "div");
                builder.AddAttribute(684, "class", "row");
                builder.AddAttribute(685, "style", "margin-top: 20px;");
                // Two empty columns push the two total columns to the right half of the row.
                builder.AddMarkupContent(686, "<div class=\"col-md\"></div>\n<div class=\"col-md\"></div>\n");

                builder.OpenElement(687, "div");
                builder.AddAttribute(688, "class", "col-md");
                AddTotalLine(builder, 689, "Total Est Hours: ", totalEstimatedHours);
                // Cost is hours times the SOW hourly rate, for example 20 hours at 95 gives
                // $1,900.00; with no rate set, the line shows the label only.
                AddTotalLine(builder, 695, "Total Est Cost: ", (totalEstimatedHours * _model.HourlyRate)?.ToString("C"));
                builder.CloseElement();

                builder.OpenElement(701, "div");
                builder.AddAttribute(702, "class", "col-md");
                AddTotalLine(builder, 703, "Total Adj Hours: ", totalActualHours);
                AddTotalLine(builder, 709, "Total Adj Cost: ", (totalActualHours * _model.HourlyRate)?.ToString("C"));
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws the "Other Items" card, whose header button opens the item offcanvas in create
        /// mode for this SOW.
        /// </summary>
        private void BuildOtherItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(714, "div");
            builder.AddAttribute(715, "class", "row");
            builder.OpenElement(716, "div");
            builder.AddAttribute(717, "class", "col-md");
            builder.OpenComponent<HxCard>(718);
            builder.AddAttribute(719, "HeaderTemplate", (RenderFragment)(header =>
            {
                header.OpenElement(720, "div");
                header.AddAttribute(721, "class", "d-flex w-100 justify-content-between");
                header.AddMarkupContent(722, "<span>Other Items</span>\n");
                header.OpenComponent<HxButton>(723);
                header.AddAttribute(724, "Icon", BootstrapIcon.Plus);
                header.AddAttribute(725, "Size", ButtonSize.Small);
                header.AddAttribute(726, "Color", ThemeColor.Primary);
                header.AddAttribute(727, "Text", "New Item");
                // ShowAsync gets the SOW id and a null item id, meaning a new item attached to
                // this statement of work.
                header.AddAttribute(728, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _sowItemEditOffcanvas.ShowAsync(_model.Id, null)));
                header.CloseComponent();
                header.CloseElement();
            }));
            builder.AddAttribute(729, "BodyTemplate", (RenderFragment)BuildOtherItemsBody);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lists items in DisplayOrder order when any exist; a null or empty list shows the
        /// explanatory alert instead.
        /// </summary>
        private void BuildOtherItemsBody(RenderTreeBuilder builder)
        {
            if (_sowItems?.Count > 0)
            {
                builder.OpenComponent<HxListGroup>(730);
                builder.AddAttribute(731, "ChildContent", (RenderFragment)(list =>
                {
                    // Items are ordered at render time, so the stored list can stay in any order.
                    foreach (var item in _sowItems.OrderBy(s => s.DisplayOrder))
                    {
                        list.OpenComponent<HxListGroupItem>(732);
                        list.AddAttribute(733, "ChildContent", (RenderFragment)(entry => BuildSowItem(entry, item)));
                        list.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<HxAlert>(781);
                builder.AddAttribute(782, "Color", ThemeColor.Secondary);
                builder.AddAttribute(783, "ChildContent", (RenderFragment)(alert =>
                    alert.AddMarkupContent(784, "There are no other items for this SOW. Click the \"New Item\" button to add one.")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Draws one item as two rows: title, frequency, formatted total and actions, then the
        /// optional description beneath.
        /// </summary>
        private void BuildSowItem(RenderTreeBuilder builder, SowItemViewModel item)
        {
            builder.OpenElement(734, "div");
            builder.AddAttribute(735, "class", "row");

            builder.OpenElement(736, "div");
            builder.AddAttribute(737, "class", "col-md-7");
            builder.OpenElement(738, "div");
            builder.AddAttribute(739, "class", "d-flex w-100 justify-content-between");
            builder.OpenElement(740, "span");
            builder.AddContent(741, item.Title);
            builder.CloseElement();
            builder.AddMarkupContent(742, "\n<div style=\"text-align: right\"></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(744, "div");
            builder.AddAttribute(745, "class", "col-md-2");
            builder.OpenElement(746, "span");
            // IsMonthly only picks the label; the total is shown as stored, without multiplying
            // for monthly items.
            builder.AddContent(747, item.IsMonthly ? "Monthly" : "One Time");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(749, "div");
            builder.AddAttribute(750, "class", "col-md-2");
            builder.AddMarkupContent(751, "<span class=\"small text-muted\">COST:</span>\n");
            builder.OpenElement(752, "span");
            builder.OpenElement(753, "strong");
            // Currency formatting follows the current culture, and a null total renders nothing
            // after the label.
            builder.AddContent(754, item.Total?.ToString("C"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(756, "div");
            builder.AddAttribute(757, "class", "col-md-1");
            builder.AddAttribute(758, "style", "text-align: right");
            // Delete passes only the item id, while edit reopens the offcanvas with both SOW id
            // and item id.
            AddIconTooltip(builder, 759, "Delete this item", BootstrapIcon.TrashFill, "cursor: pointer; margin-left: 4px;",
                () => DeleteSowItem(item.Id));
            builder.AddMarkupContent(766, " ");
            AddIconTooltip(builder, 767, "Edit this item", BootstrapIcon.PencilFill, "cursor: pointer; margin-left: 4px;",
                () => _sowItemEditOffcanvas.ShowAsync(_model.Id, item.Id));
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(775, "div");
            builder.AddAttribute(776, "class", "row");
            builder.OpenElement(777, "div");
            builder.AddAttribute(778, "class", "col-md small text-muted");
            builder.AddAttribute(779, "style", "padding-left: 20px;");
            // The description is raw HTML and is only emitted when non-empty, so items without one
            // leave the padded row blank.
            if (!string.IsNullOrEmpty(item.Description))
            {
                builder.AddContent(780, (MarkupString)item.Description);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Discussion tab is one tall card: a header with a New Comment button and a body
        /// listing comments and replies.
        /// </summary>
        private void BuildDiscussionTab(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<HxCard>(790);
            builder.AddAttribute(791, "CssClass", "");
            builder.AddAttribute(792, "style", "height: calc(100vh - 160px)");
            // AddEditComment with two nulls starts a new top-level comment; other call sites pass
            // a comment id to edit or a parent id to reply.
            builder.AddAttribute(793, "HeaderTemplate", (RenderFragment)(header =>
                AddCardHeaderWithButton(header, 794, "Comments", "New Comment", () => AddEditComment(null, null))));
            builder.AddAttribute(803, "BodyTemplate", (RenderFragment)(body => BuildComments(body, authContext)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws each comment in its own card, or an alert when there are none.
        /// </summary>
        private void BuildComments(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            if (_comments?.Count > 0)
            {
                // The current user's NameIdentifier claim is read once for all comments. If the
                // claim is missing, the id is null, and only comments whose UserId is also null
                // show edit and delete.
                var currentUserId = authContext.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

                foreach (var comment in _comments)
                {
                    builder.OpenComponent<HxCard>(804);
                    builder.AddAttribute(805, "CssClass", "");
                    builder.AddAttribute(806, "BodyTemplate", (RenderFragment)(body => BuildComment(body, comment, currentUserId)));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(888, "div");
                builder.AddAttribute(889, "class", "row");
                builder.OpenElement(890, "div");
                builder.AddAttribute(891, "class", "col-md");
                builder.OpenComponent<HxAlert>(892);
                builder.AddAttribute(893, "Color", ThemeColor.Primary);
                builder.AddAttribute(894, "ChildContent", (RenderFragment)(alert =>
                    alert.AddMarkupContent(895, "There are no comments for this SOW.")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws the author line, the comment text, and any replies indented beneath.
        /// </summary>
        private void BuildComment(RenderTreeBuilder builder, SowCommentViewModel comment, string currentUserId)
        {
            builder.OpenElement(807, "div");
            builder.AddAttribute(808, "class", "row");
            builder.OpenElement(809, "div");
            builder.AddAttribute(810, "class", "col-md");
            builder.OpenElement(811, "div");
            builder.AddAttribute(812, "class", "d-flex w-100 justify-content-between");
            builder.OpenElement(813, "span");
            builder.AddAttribute(814, "class", "text-muted small");
            // Creation times are converted to local time and shown as month/day/year followed by a
            // 12-hour time with AM or PM; a null date leaves that part empty.
            builder.AddContent(815, $"{comment.UserName} on {comment.DateCreated?.ToLocalTime():MM/dd/yyyy h:mm tt}");
            builder.CloseElement();
            builder.OpenElement(817, "div");
            // Edit and delete appear only on the user's own comments, while reply is offered on
            // every top-level comment.
            if (comment.UserId == currentUserId)
            {
                AddIconTooltip(builder, 818, "Edit this comment", BootstrapIcon.PencilFill, "cursor: pointer; margin-left: 6px;",
                    () => AddEditComment(comment.Id, null));
                builder.AddMarkupContent(825, " ");
                AddIconTooltip(builder, 826, "Delete this comment", BootstrapIcon.TrashFill, "cursor: pointer; margin-left: 6px;",
                    () => DeleteSowComment(comment.Id));
            }
            // Replying passes the comment's id as the parent, so the reply is attached to this
            // top-level comment.
            AddIconTooltip(builder, 833, "Reply to this comment", BootstrapIcon.ChatFill, "cursor: pointer; margin-left: 6px;",
                () => AddEditComment(null, comment.Id));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(841, "div");
            builder.AddAttribute(842, "class", "row");
            builder.OpenElement(843, "div");
            builder.AddAttribute(844, "class", "col-md");
            builder.OpenElement(845, "span");
            builder.AddContent(846, comment.Comment);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Replies are drawn one level deep; a reply's own Replies list is never read here, and
            // replies get no reply icon.
            if (comment.Replies?.Count > 0)
            {
                builder.OpenElement(847, "div");
                builder.AddAttribute(848, "class", "row");
                builder.AddAttribute(849, "style", "margin-top: 12px;");
                builder.OpenElement(850, "div");
                builder.AddAttribute(851, "class", "col-md");
                builder.AddAttribute(852, "style", "margin-left: 40px;");

                // Each reply sits in its own block with an orange left border; its author line and
                // owner-only actions follow the same rules as top-level comments.
                foreach (var reply in comment.Replies)
                {
                    builder.OpenElement(853, "div");
                    builder.AddAttribute(854, "style", "border-left: solid 4px; border-left-color: orange; margin-top: 12px; padding: 12px;");

                    builder.OpenElement(855, "div");
                    builder.AddAttribute(856, "class", "row");
                    builder.OpenElement(857, "div");
                    builder.AddAttribute(858, "class", "col-md");
                    builder.OpenElement(859, "div");
                    builder.AddAttribute(860, "class", "d-flex w-100 justify-content-between");
                    builder.OpenElement(861, "span");
                    builder.AddAttribute(862, "class", "text-muted small");
                    builder.AddContent(863, $"{reply.UserName} on {reply.DateCreated?.ToLocalTime():MM/dd/yyyy h:mm tt}");
                    builder.CloseElement();
                    builder.OpenElement(865, "div");
                    if (reply.UserId == currentUserId)
                    {
                        AddIconTooltip(builder, 866, "Edit this comment", BootstrapIcon.PencilFill, "cursor: pointer; margin-left: 6px;",
                            () => AddEditComment(reply.Id, null));
                        builder.AddMarkupContent(873, " ");
                        AddIconTooltip(builder, 874, "Delete this comment", BootstrapIcon.TrashFill, "cursor: pointer; margin-left: 6px;",
                            () => DeleteSowComment(reply.Id));
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(882, "div");
                    builder.AddAttribute(883, "class", "row");
                    builder.OpenElement(884, "div");
                    builder.AddAttribute(885, "class", "col-md");
                    builder.OpenElement(886, "span");
                    builder.AddContent(887, reply.Comment);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws the Files card and, below it, a hidden upload component that the New File button
        /// drives.
        /// </summary>
        private void BuildFilesTab(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            builder.OpenComponent<HxCard>(901);
            builder.AddAttribute(902, "CssClass", "");
            builder.AddAttribute(903, "style", "height: calc(100vh - 160px)");
            // The New File button calls OpenFileUpload, which opens the hidden upload component's
            // file picker.
            builder.AddAttribute(904, "HeaderTemplate", (RenderFragment)(header =>
                AddCardHeaderWithButton(header, 905, "Files", "New File", OpenFileUpload)));
            builder.AddAttribute(914, "BodyTemplate", (RenderFragment)(body => BuildFilesBody(body, authContext)));
            builder.CloseComponent();

            // The upload control is hidden with visibility: collapse, so only its picker and
            // events are used; progress shows through the loader in BuildFilesBody.
            builder.OpenElement(972, "div");
            builder.AddAttribute(973, "style", "visibility: collapse;");
            builder.OpenComponent<TelerikUpload>(974);
            // The save endpoint receives the file under the form field "file"; the JSON it returns
            // is what UploadOnSuccess reads to create the file record.
            builder.AddAttribute(975, "SaveUrl", "/api/file/UploadSecureFile");
            builder.AddAttribute(976, "RemoveUrl", "/api/Offers/RemoveUpc");
            builder.AddAttribute(977, "SaveField", "file");
            builder.AddAttribute(978, "RemoveField", "fileToRemove");
            // The limit is 1,024,000,000 bytes, about 976.6 MiB, and only one file can be chosen
            // at a time.
            builder.AddAttribute(979, "MaxFileSize", (long?)1024000000L);
            builder.AddAttribute(980, "Multiple", false);
            // These handlers drive the upload lifecycle. OnUpload adds the request header and sets
            // _isUploading, OnProgress stores the percentage, and OnSuccess records the file and
            // reloads the list. OnError resets the progress and the flag.
            builder.AddAttribute(981, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
            builder.AddAttribute(982, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
            builder.AddAttribute(983, "OnProgress", EventCallback.Factory.Create<UploadProgressEventArgs>(this, UploadOnProgress));
            builder.AddAttribute(984, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
            builder.AddAttribute(985, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
            builder.AddAttribute(986, "Class", "");
            // The captured component is what OpenFileUpload calls to open the picker.
            builder.AddComponentReferenceCapture(987, component => _upload = (TelerikUpload)component);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the file grid when files exist, then a loader tied to _isUploading that is drawn
        /// whether or not the grid is.
        /// </summary>
        private void BuildFilesBody(RenderTreeBuilder builder, AuthenticationState authContext)
        {
            // Selection and filtering are off; the grid is sortable, and its height is tied to the
            // viewport.
            if (_sowFileGridViewModels?.Count > 0)
            {
                var currentUserId = authContext.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

                builder.OpenComponent<TelerikGrid<SowFileGridViewModel>>(915);
                builder.AddAttribute(916, "Height", "calc(100vh - 290px)");
                builder.AddAttribute(917, "Sortable", true);
                builder.AddAttribute(918, "Data", _sowFileGridViewModels);
                builder.AddAttribute(919, "SelectionMode", GridSelectionMode.None);
                builder.AddAttribute(920, "FilterMode", GridFilterMode.None);
                builder.AddAttribute(921, "GridColumns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(922);
                    columns.AddAttribute(923, "Field", "Name");
                    columns.AddAttribute(924, "Title", "Name");
                    columns.AddAttribute(925, "Width", "400px");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(927);
                    columns.AddAttribute(928, "Field", "FileSize");
                    columns.AddAttribute(929, "Title", "Size");
                    columns.AddAttribute(930, "TextAlign", ColumnTextAlign.Right);
                    columns.AddAttribute(931, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        if (context is SowFileGridViewModel file)
                        {
                            // Sizes are formatted by FileHelper.FormatFileSize from the stored
                            // byte count.
                            cell.AddContent(932, FileHelper.FormatFileSize(file.FileSize.Value));
                        }
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(934);
                    columns.AddAttribute(935, "Field", "AddedByName");
                    columns.AddAttribute(936, "Title", "Upload By");
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(938);
                    columns.AddAttribute(939, "Field", "CreatedDate");
                    columns.AddAttribute(940, "Title", "Date Uploaded");
                    columns.AddAttribute(941, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        if (context is SowFileGridViewModel file)
                        {
                            // Upload times are converted to local time and use the same
                            // month/day/year, 12-hour format as comments.
                            cell.AddContent(942, file.CreatedDate?.ToLocalTime().ToString("MM/dd/yyyy h:mm tt"));
                        }
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(944);
                    columns.AddAttribute(945, "Title", "Actions");
                    columns.AddAttribute(946, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        if (context is SowFileGridViewModel file)
                        {
                            AddIconTooltip(cell, 947, "Download / View File", BootstrapIcon.CloudDownload, "margin-left: 4px; cursor: pointer;",
                                () => DownloadFile(file.Id));
                            // Anyone who sees the grid can download, but the delete icon appears
                            // only on files whose AddedById matches the current user's
                            // NameIdentifier claim.
                            if (file.AddedById == currentUserId)
                            {
                                AddIconTooltip(cell, 954, "Delete File", BootstrapIcon.Trash, "margin-left: 4px; cursor: pointer;",
                                    () => DeleteFile(file.Id));
                            }
                        }
                    }));
                    columns.CloseComponent();

                    // The Tenant column is declared inside an AuthorizeView, so it exists only for
                    // users meeting the "System Admin" policy.
                    columns.OpenComponent<AuthorizeView>(962);
                    columns.AddAttribute(963, "Policy", "System Admin");
                    columns.AddAttribute(964, "ChildContent", (RenderFragment<AuthenticationState>)(context => admin =>
                    {
                        admin.OpenComponent<GridColumn>(965);
                        admin.AddAttribute(966, "Field", "TenantName");
                        admin.AddAttribute(967, "Title", "Tenant");
                        admin.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // Rendered even when the grid is not, so the loader can show during the first upload
            // to an empty list.
            builder.OpenComponent<TelerikLoaderContainer>(968);
            builder.AddAttribute(969, "Visible", _isUploading);
            builder.AddAttribute(970, "Text", "Uploading...");
            builder.CloseComponent();
        }

        /// <summary>
        /// The Billing tab card: a header with New Billable and a body with the filter switch and
        /// the grid.
        /// </summary>
        private void BuildBillingTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxCard>(993);
            builder.AddAttribute(994, "HeaderTemplate", (RenderFragment)(header =>
            {
                header.OpenElement(995, "div");
                header.AddAttribute(996, "class", "d-flex w-100 justify-content-between");
                header.AddMarkupContent(997, "<span>Billables</span>\n");
                header.OpenComponent<HxButton>(998);
                header.AddAttribute(999, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddEditBillableAsync(null)));
                // New Billable stays disabled while _billingEnabled is false; the body then
                // explains the SOW needs a workable status.
                header.AddAttribute(1000, "Enabled", _billingEnabled);
                header.AddAttribute(1001, "Color", ThemeColor.Primary);
                header.AddAttribute(1002, "Size", ButtonSize.Small);
                header.AddAttribute(1003, "ChildContent", (RenderFragment)(button => button.AddContent(1004, "New Billable")));
                header.CloseComponent();
                header.CloseElement();
            }));
            builder.AddAttribute(1005, "BodyTemplate", (RenderFragment)BuildBillablesBody);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the Show Invoiced switch, then either an alert, when billing is not enabled, or
        /// the loader and billables grid.
        /// </summary>
        private void BuildBillablesBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(1006, "div");
            builder.AddAttribute(1007, "class", "row");
            builder.AddMarkupContent(1008, "<div class=\"col-md-10\"></div>\n");
            builder.OpenElement(1009, "div");
            builder.AddAttribute(1010, "class", "col-md-2");
            builder.OpenComponent<HxSwitch>(1011);
            builder.AddAttribute(1012, "TextCssClass", "small text-muted");
            builder.AddAttribute(1013, "Text", "Show Invoiced");
            builder.AddAttribute(1014, "Value", ShowInvoiced);
            // Writing ShowInvoiced stores the flag on the filter model and starts
            // LoadBillableItems on a background task without waiting, so the grid refreshes a
            // moment later.
            builder.AddAttribute(1015, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowInvoiced = value));
            builder.AddAttribute(1016, "ValueExpression", (Expression<Func<bool>>)(() => ShowInvoiced));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(1018, "div");
            builder.AddAttribute(1019, "class", "row");
            builder.AddAttribute(1020, "style", "margin-top: 20px");
            builder.OpenElement(1021, "div");
            builder.AddAttribute(1022, "class", "col-md");

            // When billing is not enabled, no grid or loader is drawn, so the user sees only the
            // alert until the status changes.
            if (!_billingEnabled)
            {
                builder.OpenComponent<HxAlert>(1023);
                builder.AddAttribute(1024, "Color", ThemeColor.Primary);
                builder.AddAttribute(1025, "ChildContent", (RenderFragment)(alert =>
                    alert.AddMarkupContent(1026, "This statement of work needs to be is a workable status (i.e. Executed, In Progress, etc.) before you can add billables. Please update the status of this SOW to a workable status and try again.")));
                builder.CloseComponent();
            }
            else
            {
                // Visible until the first LoadBillableItems completes; later reloads do not turn
                // it back on.
                builder.OpenComponent<TelerikLoaderContainer>(1027);
                builder.AddAttribute(1028, "Visible", _initialLoad);
                builder.AddAttribute(1029, "Text", "Please wait...");
                builder.CloseComponent();

                builder.OpenComponent<TelerikGrid<BillableViewModel>>(1031);
                builder.AddAttribute(1032, "Height", "calc(100vh - 300px)");
                builder.AddAttribute(1033, "Sortable", true);
                builder.AddAttribute(1034, "Groupable", true);
                // The grid sorts, groups, reorders columns and filters through menus on its own,
                // while the data list itself is only replaced by LoadBillableItems.
                builder.AddAttribute(1035, "Data", _billables);
                builder.AddAttribute(1036, "Reorderable", true);
                builder.AddAttribute(1037, "SelectionMode", GridSelectionMode.None);
                builder.AddAttribute(1038, "FilterMode", GridFilterMode.FilterMenu);
                builder.AddAttribute(1039, "GridColumns", (RenderFragment)BuildBillableColumns);
                builder.AddComponentReferenceCapture(1142, component => _billablesGrid = (TelerikGrid<BillableViewModel>)component);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Declares the billables grid columns: number with a recurring marker, text columns,
        /// amount with a footer total, invoice id, and row actions.
        /// </summary>
        private void BuildBillableColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<GridColumn>(1040);
            columns.AddAttribute(1041, "Field", "BillableNumber");
            columns.AddAttribute(1042, "Title", "#");
            columns.AddAttribute(1043, "Template", (RenderFragment<object>)(context => cell =>
            {
                var billable = (BillableViewModel)context;
                cell.AddContent(1044, billable.BillableNumber);
                // Recurring billables get a clock icon after their number; it has a tooltip but no
                // click handler.
                if (billable.IsRecurring)
                {
                    AddIconTooltip(cell, 1045, "Recurring Billable", BootstrapIcon.Clock, "margin-left: 10px;", null);
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1052);
            columns.AddAttribute(1053, "Title", "Title");
            columns.AddAttribute(1054, "Width", "300px");
            columns.AddAttribute(1055, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(1056, "div");
                cell.AddAttribute(1057, "class", "custom-ellipsis");
                cell.AddContent(1058, ((BillableViewModel)context).Name);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1060);
            columns.AddAttribute(1061, "Field", "ClientName");
            columns.AddAttribute(1062, "Title", "Client");
            columns.AddAttribute(1063, "Width", "300px");
            columns.AddAttribute(1064, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(1065, "div");
                cell.OpenElement(1066, "div");
                cell.AddAttribute(1067, "class", "custom-ellipsis");
                cell.AddContent(1068, ((BillableViewModel)context).ClientName);
                cell.CloseElement();
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1070);
            columns.AddAttribute(1071, "Field", "ProjectName");
            columns.AddAttribute(1072, "Title", "Project");
            columns.AddAttribute(1073, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(1074, "div");
                cell.OpenElement(1075, "div");
                cell.AddAttribute(1076, "class", "custom-ellipsis");
                cell.AddContent(1077, ((BillableViewModel)context).ProjectName);
                cell.CloseElement();
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1079);
            columns.AddAttribute(1080, "Field", "SprintName");
            columns.AddAttribute(1081, "Title", "Sprint");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1083);
            columns.AddAttribute(1084, "Field", "TicketNumber");
            columns.AddAttribute(1085, "Title", "Ticket");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1087);
            columns.AddAttribute(1088, "Field", "Total");
            columns.AddAttribute(1089, "Title", "Amount");
            columns.AddAttribute(1090, "TextAlign", ColumnTextAlign.Right);
            columns.AddAttribute(1091, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(1092, "div");
                cell.AddContent(1093, ((BillableViewModel)context).Total?.ToString("C"));
                cell.CloseElement();
            }));
            // The footer shows _billablesTotal rather than an aggregate from the grid, so it keeps
            // summing every loaded item even when the grid is filtered or grouped.
            columns.AddAttribute(1094, "FooterTemplate", (RenderFragment<FooterTemplateContext>)(context => footer =>
            {
                footer.OpenElement(1095, "div");
                footer.AddAttribute(1096, "style", "text-align: right;");
                footer.AddMarkupContent(1097, "Total: ");
                footer.AddContent(1098, _billablesTotal?.ToString("C"));
                footer.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1100);
            columns.AddAttribute(1101, "TextAlign", ColumnTextAlign.Center);
            columns.AddAttribute(1102, "Title", "Inv. Id");
            columns.AddAttribute(1103, "Field", "QuickbooksInvoiceId");
            columns.AddAttribute(1104, "Template", (RenderFragment<object>)(context => cell =>
            {
                // The invoice cell shows the icon and id only when an invoice id is set; otherwise
                // it stays empty.
                if (context is BillableViewModel billable && billable.QuickbooksInvoiceId != null)
                {
                    cell.OpenElement(1105, "div");
                    cell.AddMarkupContent(1106, "<img src=\"./images/quickbooks-icon-24-trans.png\" alt=\"Quickbooks Logo\" style=\"width: 24px;\">\n");
                    cell.OpenElement(1107, "span");
                    cell.AddAttribute(1108, "style", "margin-left: 8px;");
                    cell.AddContent(1109, billable.QuickbooksInvoiceId);
                    cell.CloseElement();
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(1111);
            columns.AddAttribute(1112, "Title", "Actions");
            columns.AddAttribute(1113, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is BillableViewModel billable)
                {
                    // A billable counts as invoiced only when it has an invoice id and IsInvoiced
                    // is true. IsInvoiced alone, or an id alone, still leaves edit and delete
                    // available.
                    var isInvoiced = billable.QuickbooksInvoiceId != null && billable.IsInvoiced;
                    if (!isInvoiced)
                    {
                        AddIconTooltip(cell, 1114, "Edit this billable", BootstrapIcon.PencilFill, "cursor: pointer;margin-left: 10px;",
                            () => AddEditBillableAsync(billable.BillableId));
                        cell.AddMarkupContent(1121, " ");
                        AddIconTooltip(cell, 1122, "Delete Billable", BootstrapIcon.Trash, "margin-left: 4px; cursor: pointer;",
                            () => DeleteBillable(billable.BillableId));
                    }
                    else
                    {
                        // Invoiced rows show dimmed icons with no click handlers and tooltips
                        // explaining why they cannot be changed.
                        AddIconTooltip(cell, 1129, "This billable has been invoiced and cannot be edited.", BootstrapIcon.PencilFill, "cursor: pointer;margin-left: 10px; opacity: .6;", null);
                        cell.AddMarkupContent(1135, " ");
                        AddIconTooltip(cell, 1136, "This billable has been invoiced and cannot be deleted.", BootstrapIcon.Trash, "margin-left: 4px; cursor: pointer; opacity: .6;", null);
                    }
                }
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Draws the offcanvases and modals opened by the buttons above, and stores each one's
        /// reference in a field. Each save or delete callback reloads or updates the part of the
        /// page it affects.
        /// </summary>
        private void BuildEditors(RenderTreeBuilder builder)
        {
            // SowDeleted runs after the modal confirms a delete; the modal receives the SOW id as
            // a parameter and does not read it from the page.
            builder.OpenComponent<DeleteSowModal>(1144);
            builder.AddAttribute(1145, "SowDeleted", EventCallback.Factory.Create(this, SowDeleted));
            builder.AddAttribute(1146, "SowId", _model.Id);
            builder.AddComponentReferenceCapture(1147, component => _deleteSowModal = (DeleteSowModal)component);
            builder.CloseComponent();

            builder.OpenComponent<SowBillableEditOffcanvas>(1149);
            builder.AddAttribute(1150, "SowModel", _model);
            // A saved billable triggers LoadBillableItems, which refreshes both the grid rows and
            // the footer total.
            builder.AddAttribute(1151, "BillableSaved", EventCallback.Factory.Create(this, LoadBillableItems));
            builder.AddComponentReferenceCapture(1152, component => _editBillableOffcanvas = (SowBillableEditOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<SowReviewAndSignOffcanvas>(1154);
            // After signing, LoadInterface runs so the page reloads the model and everything
            // derived from it.
            builder.AddAttribute(1155, "OnSigned", EventCallback.Factory.Create(this, LoadInterface));
            builder.AddAttribute(1156, "Model", _model);
            builder.AddComponentReferenceCapture(1157, component => _sowReviewAndSignOffcanvas = (SowReviewAndSignOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<SowCommentEditOffcanvas>(1159);
            builder.AddAttribute(1160, "SowId", _model.Id);
            // The comment offcanvas gets the SOW id and reloads the comment list through
            // LoadComments after a save.
            builder.AddAttribute(1161, "OnSave", EventCallback.Factory.Create(this, LoadComments));
            builder.AddComponentReferenceCapture(1162, component => _sowCommentEditOffcanvas = (SowCommentEditOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<SowStoryEditOffcanvas>(1164);
            builder.AddAttribute(1165, "SowId", _model.Id);
            builder.AddAttribute(1166, "ProjectId", _model.ProjectId);
            builder.AddAttribute(1167, "ClientId", _model.ClientId);
            // The story offcanvas gets SOW, project and client ids as parameters, so it follows
            // whatever the model holds at render time. On save it reports the story id to
            // HandleSowStorySaved.
            builder.AddAttribute(1168, "OnSave", EventCallback.Factory.Create<string>(this, storyId => HandleSowStorySaved(storyId)));
            builder.AddComponentReferenceCapture(1169, component => _sowStoryEditOffcanvas = (SowStoryEditOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<SowItemEditOffcanvas>(1171);
            // Saving an item reloads items for the current model id, read when the callback runs.
            builder.AddAttribute(1172, "OnSave", EventCallback.Factory.Create(this, () => LoadSowItems(_model.Id)));
            builder.AddComponentReferenceCapture(1173, component => _sowItemEditOffcanvas = (SowItemEditOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<DeleteSowStoryModal>(1175);
            // The story delete modal reports the deleted story id, which HandleSowStoryDeleted
            // uses to update the page.
            builder.AddAttribute(1176, "SowStoryDeleted", EventCallback.Factory.Create<string>(this, storyId => HandleSowStoryDeleted(storyId)));
            builder.AddComponentReferenceCapture(1177, component => _deleteSowStoryModal = (DeleteSowStoryModal)component);
            builder.CloseComponent();

            builder.OpenComponent<QuareVex.Client.Components.Content.SnippetEditOffcanvas>(1179);
            // A copied snippet's HTML goes to OnSnippetCopied, which inserts it into the
            // description editor.
            builder.AddAttribute(1180, "SnippetCopied", EventCallback.Factory.Create<string>(this, OnSnippetCopied));
            builder.AddComponentReferenceCapture(1181, component => _snippetEditOffcanvas = (QuareVex.Client.Components.Content.SnippetEditOffcanvas)component);
            builder.CloseComponent();

            builder.OpenComponent<QuareVex.Client.Components.StatementsOfWork.StatementOfWorkCopyOffcanvas>(1183);
            // SowCopied receives the new SOW's id from the copy offcanvas.
            builder.AddAttribute(1184, "SowCopied", EventCallback.Factory.Create<string>(this, sowId => SowCopied(sowId)));
            builder.AddComponentReferenceCapture(1185, component => _copyOffcanvas = (QuareVex.Client.Components.StatementsOfWork.StatementOfWorkCopyOffcanvas)component);
            builder.CloseComponent();

            // The email offcanvas gets the id, client and number of the SOW as parameters; it is
            // opened by the Email button's SendSOWEmail handler.
            builder.OpenComponent<SowEmailOffcanvas>(1187);
            builder.AddAttribute(1188, "SowId", _model.Id);
            builder.AddAttribute(1189, "ClientId", _model.ClientId);
            builder.AddAttribute(1190, "SowNumber", _model.SowNumber);
            builder.AddComponentReferenceCapture(1191, component => _sowEmailOffcanvas = (SowEmailOffcanvas)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one label and value pair to the totals header, with a small label and a larger
        /// value. The region lets the inner sequence numbers restart at 0 at each call site.
        /// </summary>
        private static void AddHeaderTotal(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            // Callers pass distinct outer sequences, such as 17 and 25, so repeated calls in one
            // branch do not collide in the diff.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "font-size: .8em; font-weight: 500;");
            builder.AddContent(2, label);
            builder.CloseElement();
            builder.AddMarkupContent(3, " ");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "style", "font-size: 1.2em; font-weight: 500;");
            builder.AddContent(6, value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared builder for the HxSelect dropdowns bound to DropdownItem lists, showing Name and
        /// storing Value. The nullDataText is shown while data is null, and nullText labels the
        /// empty choice.
        /// </summary>
        private void AddDropdownSelect(RenderTreeBuilder builder, int sequence, List<DropdownItem> data, string label, string nullText, string nullDataText,
            string value, EventCallback<string> valueChanged, Expression<Func<string>> valueExpression, bool? enabled = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<HxSelect<string, DropdownItem>>(0);
            builder.AddAttribute(1, "Data", data);
            // Enabled is only emitted when the caller passes a value, so most dropdowns keep
            // HxSelect's default; the skipped sequence 2 is harmless.
            if (enabled.HasValue)
            {
                builder.AddAttribute(2, "Enabled", enabled);
            }
            // AutoSort off keeps items in list order, so services control the order of dropdown
            // entries.
            builder.AddAttribute(3, "AutoSort", false);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", valueChanged);
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.AddAttribute(7, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddAttribute(8, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddAttribute(9, "NullDataText", nullDataText);
            builder.AddAttribute(10, "NullText", nullText);
            builder.AddAttribute(11, "Label", label);
            builder.AddAttribute(12, "LabelCssClass", "small text-muted");
            builder.AddAttribute(13, "InputCssClass", "");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic over TValue so decimal? amounts and int? counts share one builder. The value,
        /// callback and expression must all use the same TValue for binding to work.
        /// </summary>
        private void AddNumberInput<TValue>(RenderTreeBuilder builder, int sequence, string label, int decimalPlaces, string inputGroupStartText,
            TValue value, EventCallback<TValue> valueChanged, Expression<Func<TValue>> valueExpression, RenderFragment inputGroupStartTemplate = null)
        {
            builder.OpenRegion(sequence);
            // The component type is closed over TValue, so HxInputNumber<decimal?> and
            // HxInputNumber<int?> are different component types.
            builder.OpenComponent<HxInputNumber<TValue>>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "LabelCssClass", "small text-muted");
            builder.AddAttribute(3, "InputCssClass", "");
            builder.AddAttribute(4, "DecimalPlaces", (int?)decimalPlaces);
            // Start text, such as "$", and the start template are each emitted only when given;
            // the hourly rate field uses the template instead of text.
            if (inputGroupStartText != null)
            {
                builder.AddAttribute(5, "InputGroupStartText", inputGroupStartText);
            }
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", valueChanged);
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            if (inputGroupStartTemplate != null)
            {
                builder.AddAttribute(9, "InputGroupStartTemplate", inputGroupStartTemplate);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared builder for the two rich-text editors: Div edit mode, the given toolbar, two-way
        /// binding, and paste cleanup settings.
        /// </summary>
        private void AddRichTextEditor(RenderTreeBuilder builder, int sequence, List<IEditorTool> tools, string value,
            EventCallback<string> valueChanged, Expression<Func<string>> valueExpression, Action<object> referenceCapture)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikEditor>(0);
            // Div mode edits content in the page itself instead of in an iframe, so page styles
            // such as the Figtree font rule reach the editor content.
            builder.AddAttribute(1, "EditMode", EditorEditMode.Div);
            builder.AddAttribute(2, "Class", "");
            builder.AddAttribute(3, "Tools", tools);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", valueChanged);
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.AddAttribute(7, "EditorSettings", (RenderFragment)(settings =>
            {
                // Pasted content is cleaned: Office lists become HTML lists, Office classes and
                // styles and HTML comments are removed, and all attributes are dropped.
                settings.OpenComponent<EditorPasteSettings>(8);
                settings.AddAttribute(9, "ConvertMsLists", true);
                settings.AddAttribute(10, "RemoveMsClasses", true);
                settings.AddAttribute(11, "RemoveMsStyles", true);
                settings.AddAttribute(12, "RemoveHtmlComments", true);
                settings.AddAttribute(13, "RemoveAllAttributes", true);
                settings.CloseComponent();
            }));
            // Only the description editor passes a capture; the capture must come after the
            // attributes and before the component closes.
            if (referenceCapture != null)
            {
                builder.AddComponentReferenceCapture(14, referenceCapture);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds an icon inside a tooltip. When onClick is null, no click handler is attached and
        /// the icon only displays its tooltip.
        /// </summary>
        private void AddIconTooltip(RenderTreeBuilder builder, int sequence, string text, IconBase icon, string style, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<HxTooltip>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxIcon>(3);
                tooltip.AddAttribute(4, "Icon", icon);
                tooltip.AddAttribute(5, "style", style);
                if (onClick != null)
                {
                    // The callback targets this page, so the page re-renders after the handler's
                    // task completes.
                    tooltip.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                }
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Card header with a title on the left and a small primary button on the right that runs
        /// the given task.
        /// </summary>
        private void AddCardHeaderWithButton(RenderTreeBuilder builder, int sequence, string title, string buttonText, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
            // The title is inserted as markup, so HTML in it is rendered, not escaped; the shown
            // callers pass fixed titles only.
            builder.AddMarkupContent(2, $"<span>{title}</span>\n");
            builder.OpenComponent<HxButton>(3);
            builder.AddAttribute(4, "Size", ButtonSize.Small);
            builder.AddAttribute(5, "Color", ThemeColor.Primary);
            builder.AddAttribute(6, "Text", buttonText);
            builder.AddAttribute(7, "Icon", BootstrapIcon.Plus);
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one summary entry: a right-aligned label column of the caller's width, then a
        /// one-column value. Costs are green, and other values use the primary colour.
        /// </summary>
        private static void AddEpicSummaryEntry(RenderTreeBuilder builder, int sequence, string labelColumnClass, string label, bool isCost, object value)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<div class=\"{labelColumnClass}\" style=\"text-align: right;\"><span class=\"small text-muted\">{label}</span></div>\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "col-md-1");
            builder.AddAttribute(3, "style", "text-align: right;");
            builder.OpenElement(4, "span");
            // isCost only changes colour and adds right alignment to the value span; the value is
            // passed already formatted or as a raw number.
            builder.AddAttribute(5, "style", isCost ? "font-size: 1.1em; text-align: right;" : "font-size: 1.1em;");
            builder.AddAttribute(6, "class", isCost ? "text-success" : "text-primary");
            builder.OpenElement(7, "strong");
            builder.AddContent(8, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one right-aligned bold line with label and value; a null value leaves just the
        /// label.
        /// </summary>
        private static void AddTotalLine(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "text-align: right; font-size: 1.2em;");
            builder.OpenElement(2, "strong");
            builder.AddContent(3, label);
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
