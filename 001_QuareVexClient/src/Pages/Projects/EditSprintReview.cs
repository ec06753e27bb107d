/*
 * Builds the sprint review edit page. Once `_model` is set and the user meets the "Company User"
 * policy, it renders a details form bound to `_model` and collapsible grids for stories, tickets,
 * to-dos and feedback items. Stories are split between the current and the next sprint. Buttons
 * and row clicks reach the offcanvases and modals through component references captured during
 * rendering. Those children's save and delete callbacks call `LoadSprintReview`, so the page
 * redraws from reloaded data. Every render reads `_model`, `_detailsToShow` and the collapse flags
 * again, so changing a field takes effect on the next render.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Projects
{
    [global::Microsoft.AspNetCore.Components.LayoutAttribute(typeof(global::QuareVex.Client.Layouts.MainLayout))]
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/projects/EditSprintReview/{sprintreviewid}")]
    [global::QuareVex.Client.Pages.Projects.EditSprintReview.__PrivateComponentRenderModeAttribute]
    public partial class EditSprintReview : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The renderer calls this on every render of the page, and it rebuilds the whole frame
        /// list each time. Each builder call gets an integer sequence number. The renderer diffs
        /// old and new frames by these numbers, so every call site keeps its own fixed number and
        /// the numbers rise in source order. Renumbering or reusing one would make the diff pair up
        /// the wrong frames. Each nested lambda gets its own builder and runs only when its child
        /// component renders that fragment, so it reads field values as they are at that moment.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Every element on the page is the ChildContent of TelerikLayout, so the Telerik
            // grids, loader and PDF viewer below always sit inside it. This nesting is in addition
            // to the MainLayout named in the class attribute.
            __builder.OpenComponent<global::QuareVex.Client.Layouts.TelerikLayout>(0);
            __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // AuthorizeView picks one of two fragments by evaluating the "Company User" policy
                // for the current user. The Authorized fragment holds the whole page. The
                // NotAuthorized fragment at the end only renders RedirectTo. Neither fragment
                // reads the AuthenticationState argument it receives.
                __builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Authorization.AuthorizeView>(2);
                // TypeCheck<T> only fixes the static type of the value it wraps. The policy name
                // reaches AuthorizeView unchanged, and the same wrapper is used on every typed
                // parameter below.
                __builder2.AddComponentParameter(3, "Policy", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Company User"));
                // This fragment is re-evaluated on each render while the user stays authorized.
                // The `_model` null check inside it therefore also decides, on every render,
                // whether the loader or the full editor appears.
                __builder2.AddAttribute(4, "Authorized", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((authContext) => (__builder3) => {
                    // A style element with the page's CSS is written on every authorized render,
                    // whether or not `_model` is loaded. The grid-no-scroll rules apply to each
                    // TelerikGrid below that sets Class to "grid-no-scroll": the content area
                    // scrolls vertically only when it overflows, and the header and footer drop
                    // the right padding and border width. The offcanvas rule forces every
                    // offcanvas variant to a height of 90vh. This includes the PDF preview, whose
                    // viewer is set to 82vh.
                    __builder3.AddMarkupContent(5, "<style>\r\n                .EditSprintReview div.k-grid div.k-grid-md {\r\n                    font-family: \'Figtree\', sans-serif !important;\r\n                }\r\n\r\n                .grid-no-scroll .k-grid-content {\r\n                    overflow-y: auto;\r\n                }\r\n\r\n                .grid-no-scroll .k-grid-header,\r\n                .grid-no-scroll .k-grid-footer {\r\n                    padding-right: 0; /* version 2.26 and older requires !important here */\r\n                }\r\n\r\n                .grid-no-scroll .k-grid-header-wrap,\r\n                .grid-no-scroll .k-grid-footer-wrap {\r\n                    border-right-width: 0;\r\n                }\r\n\r\n                .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\r\n                    --bs-offcanvas-height: 90vh !important;\r\n                }\r\n            </style>");
                    // While `_model` is null only the loader in the else branch renders. Every use
                    // of `_model` below sits inside this branch, so none of it needs its own null
                    // check. The offcanvases, modals and grids also exist only in this branch, so
                    // all their captured references stay null until the first render after
                    // `_model` is set.
                    if (_model != null)
                    {
                        // The page title content is two fixed strings, "Project PowerTable - " and
                        // "Spark". No value from `_model` goes into it.
                        __builder3.OpenComponent<global::QuareVex.Client.Components.Generic.Environment.EnvironmentPageTitle>(6);
                        __builder3.AddAttribute(7, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(8, "Project PowerTable - ");
                            __builder4.AddContent(9, "Spark");
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(10, "\r\n                ");
                        // The first row holds only the breadcrumb, in a single flexible column.
                        __builder3.OpenElement(11, "div");
                        __builder3.AddAttribute(12, "class", "row");
                        __builder3.OpenElement(13, "div");
                        __builder3.AddAttribute(14, "class", "col-md");
                        // The breadcrumb has five items separated by ">": Home, Projects, the
                        // project name, the sprint review list and the current sprint. The
                        // project-name item links to "/projects", the same target as the Projects
                        // item.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumb>(15);
                        __builder3.AddComponentParameter(16, "Divider", ">");
                        __builder3.AddAttribute(17, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumbItem>(18);
                            __builder4.AddComponentParameter(19, "Href", "/");
                            __builder4.AddComponentParameter(20, "Text", "Home");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(21, "\r\n                            ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumbItem>(22);
                            __builder4.AddComponentParameter(23, "Href", "/projects");
                            __builder4.AddComponentParameter(24, "Text", "Projects");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(25, "\r\n                            ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumbItem>(26);
                            __builder4.AddComponentParameter(27, "Href", "/projects");
                            __builder4.AddComponentParameter(28, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.ProjectName));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(29, "\r\n                            ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumbItem>(30);
                            // This link is built from `_model.ClientId` and `_model.ProjectId`.
                            // For example, ClientId "c1" and ProjectId "p9" give
                            // "/projects/client/c1/project/p9/sprintreviews". Because the string
                            // is rebuilt on each render, it follows any change to those two
                            // values.
                            __builder4.AddComponentParameter(31, "Href", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>($"/projects/client/{_model.ClientId}/project/{_model.ProjectId}/sprintreviews"));
                            __builder4.AddComponentParameter(32, "Text", "Sprint Reviews");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(33, "\r\n                            ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBreadcrumbItem>(34);
                            // The last crumb has no Href and is marked Active. It shows
                            // `_model.SprintName` as the current location instead of a link.
                            __builder4.AddComponentParameter(35, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.SprintName));
                            __builder4.AddComponentParameter(36, "Active", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(37, "\r\n                ");
                        // The second row holds the details form and, after it, the four section
                        // cards. They all share one column that closes only after the feedback
                        // card.
                        __builder3.OpenElement(38, "div");
                        __builder3.AddAttribute(39, "class", "row");
                        __builder3.OpenElement(40, "div");
                        __builder3.AddAttribute(41, "class", "col-md");
                        // The details form uses `_model` itself as its model. The selects below
                        // therefore write straight into `_model`, and the grids, which also read
                        // `_model`, see those changes on the next render. `SaveDetails` runs only
                        // after validation passes. Its EventCallback has this page as receiver, so
                        // the page re-renders once `SaveDetails` completes.
                        __builder3.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.EditForm>(42);
                        __builder3.AddComponentParameter(43, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Object>(_model));
                        __builder3.AddComponentParameter(44, "OnValidSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Forms.EditContext>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveDetails)));
                        // The card's header and body are both inside the form's ChildContent. That
                        // is why the Save submit button in the header belongs to this form, even
                        // though the inputs sit in the body.
                        __builder3.AddAttribute(45, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder4) => {
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(46);
                            __builder4.AddComponentParameter(47, "CssClass", "");
                            __builder4.AddAttribute(48, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenElement(49, "div");
                                __builder5.AddAttribute(50, "class", "d-flex w-100 justify-content-between");
                                __builder5.AddMarkupContent(51, "<span>Sprint Review Details</span>\r\n                                        ");
                                __builder5.OpenElement(52, "div");
                                // The Delete and Email buttons appear only when `_model.Id` is not
                                // null. With a null Id, only the PDF menu and Save are rendered in
                                // this header.
                                if (_model.Id != null)
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(53);
                                    __builder5.AddComponentParameter(54, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                                    __builder5.AddComponentParameter(55, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Danger));
                                    __builder5.AddComponentParameter(56, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.Trash));
                                    __builder5.AddComponentParameter(57, "Text", "Delete");
                                    // This button deletes nothing itself. It calls Show on the
                                    // DeleteSprintReviewModal rendered near the end of this
                                    // branch, which receives `_model.Id` and reports back through
                                    // `SprintReviewDeleted`. The button only exists after a render
                                    // has completed, and by then the modal's reference has been
                                    // captured.
                                    __builder5.AddComponentParameter(58, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _deleteSprintReviewModal.Show())));
                                    __builder5.CloseComponent();
                                    __builder5.AddMarkupContent(59, "\r\n                                                ");
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(60);
                                    __builder5.AddComponentParameter(61, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                                    __builder5.AddComponentParameter(62, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                    __builder5.AddComponentParameter(63, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.EnvelopeAt));
                                    __builder5.AddComponentParameter(64, "Text", "Email & Mark as Delivered");
                                    // The click goes to `ShowEmailSprintReviewPdfOffCanvas`. Its
                                    // EventCallback has this page as receiver, so the page
                                    // re-renders once the handler's task completes.
                                    __builder5.AddComponentParameter(65, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ShowEmailSprintReviewPdfOffCanvas)));
                                    __builder5.CloseComponent();
                                }
                                // The PDF menu renders whether or not `_model.Id` is set. It sits
                                // next to the Email button with a small left margin.
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxDropdownButtonGroup>(66);
                                __builder5.AddComponentParameter(67, "style", "margin-left: 4px;");
                                __builder5.AddAttribute(68, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxDropdownToggleButton>(69);
                                    __builder6.AddComponentParameter(70, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.FilePdf));
                                    __builder6.AddComponentParameter(71, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                                    __builder6.AddComponentParameter(72, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                    __builder6.AddAttribute(73, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.AddContent(74, "PDF Actions...");
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(75, "\r\n                                                ");
                                    __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxDropdownMenu>(76);
                                    __builder6.AddAttribute(77, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxDropdownItem>(78);
                                        // Preview calls `PreviewPdf`. The Refresh tool in the PDF
                                        // viewer's toolbar further down calls the same method, so
                                        // both run identical code.
                                        __builder7.AddComponentParameter(79, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, PreviewPdf)));
                                        __builder7.AddAttribute(80, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                            __builder8.AddContent(81, "Preview");
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(82, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxDropdownItem>(83);
                                        // Open in new tab calls `OpenPdfInNewTab`. This is a
                                        // separate handler from the preview, and it does not use
                                        // the PDF offcanvas on this page.
                                        __builder7.AddComponentParameter(84, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenPdfInNewTab)));
                                        __builder7.AddAttribute(85, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                            __builder8.AddContent(86, "Open in new tab");
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(87, "\r\n\r\n                                            ");
                                // HxSubmit renders a submit button with no OnClick of its own. A
                                // click submits the EditForm, which validates `_model` and calls
                                // `SaveDetails` only if no validation messages remain.
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxSubmit>(88);
                                __builder5.AddComponentParameter(89, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                                __builder5.AddComponentParameter(90, "Text", "Save");
                                __builder5.AddComponentParameter(91, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                __builder5.AddComponentParameter(92, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.Floppy));
                                __builder5.CloseComponent();
                                __builder5.CloseElement();
                                __builder5.CloseElement();
                            }
                            ));
                            __builder4.AddAttribute(93, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // The validator checks `_model` against its data-annotation
                                // attributes. EditForm treats a form with no validation messages
                                // as valid, so without this component `SaveDetails` would run on
                                // every submit without those checks.
                                __builder5.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(94);
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(95, "\r\n                                    ");
                                __builder5.OpenElement(96, "div");
                                __builder5.AddAttribute(97, "class", "row");
                                __builder5.OpenElement(98, "div");
                                __builder5.AddAttribute(99, "class", "col-md-4");
                                // The status picker lists `_statuses` in their given order,
                                // because AutoSort is false. It displays DropdownItem.Name and
                                // stores DropdownItem.Value. With Nullable true, the "Select a
                                // status..." entry maps to null, so the status can be cleared.
                                // NullDataText "Loading..." is shown while `_statuses` itself is
                                // null.
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxSelect<global::System.String, global::QuareVex.Shared.Models.Generic.DropdownItem>>(100);
                                __builder5.AddComponentParameter(101, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Models.Generic.DropdownItem>>(_statuses));
                                __builder5.AddComponentParameter(102, "AutoSort", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(103, "TextSelector", (global::System.Func<global::QuareVex.Shared.Models.Generic.DropdownItem, global::System.String>)(p => p.Name));
                                __builder5.AddComponentParameter(104, "ValueSelector", (global::System.Func<global::QuareVex.Shared.Models.Generic.DropdownItem, global::System.String>)(p => p.Value));
                                __builder5.AddComponentParameter(105, "Nullable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::System.Boolean>>(true));
                                __builder5.AddComponentParameter(106, "NullText", "Select a status...");
                                __builder5.AddComponentParameter(107, "NullDataText", "Loading...");
                                __builder5.AddComponentParameter(108, "Label", "Sprint Review Status");
                                __builder5.AddComponentParameter(109, "LabelCssClass", "text-muted small");
                                // Value, ValueChanged and ValueExpression together form a two-way
                                // binding. ValueChanged writes the chosen value into
                                // `_model.StatusId`. ValueExpression names that same field, so any
                                // validation message for StatusId is attached to this select.
                                __builder5.AddComponentParameter(110, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.StatusId));
                                __builder5.AddComponentParameter(111, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _model.StatusId = __value, _model.StatusId))));
                                __builder5.AddComponentParameter(112, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>>(() => _model.StatusId));
                                __builder5.CloseComponent();
                                __builder5.CloseElement();
                                __builder5.AddMarkupContent(113, "\r\n                                        ");
                                __builder5.OpenElement(114, "div");
                                __builder5.AddAttribute(115, "class", "col-md-4");
                                // This picker decides which sections show item descriptions. Each
                                // DetailsToShow item displays its DisplayValue and adds its
                                // NameValue to `_detailsToShow`. The grid templates below look for
                                // the exact strings "stories", "tickets", "tasks" and "feedback",
                                // so an item has an effect only if its NameValue is one of these.
                                // For example, selecting the item whose NameValue is "tickets"
                                // makes every ticket row show its Description under the name.
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxMultiSelect<global::System.String, global::QuareVex.Client.Pages.Projects.EditSprintReview.DetailsToShow>>(116);
                                __builder5.AddComponentParameter(117, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Client.Pages.Projects.EditSprintReview.DetailsToShow>>(_detailsToShowItems));
                                __builder5.AddComponentParameter(118, "AutoSort", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(119, "TextSelector", (global::System.Func<global::QuareVex.Client.Pages.Projects.EditSprintReview.DetailsToShow, global::System.String>)(p => p.DisplayValue));
                                __builder5.AddComponentParameter(120, "ValueSelector", (global::System.Func<global::QuareVex.Client.Pages.Projects.EditSprintReview.DetailsToShow, global::System.String>)(p => p.NameValue));
                                // EmptyText "-no details-" is shown when nothing is selected. In
                                // that case no grid shows descriptions, because none of the four
                                // strings is in `_detailsToShow`.
                                __builder5.AddComponentParameter(121, "EmptyText", "-no details-");
                                __builder5.AddComponentParameter(122, "NullDataText", "Loading...");
                                __builder5.AddComponentParameter(123, "Label", "Include details on");
                                __builder5.AddComponentParameter(124, "LabelCssClass", "text-muted small");
                                __builder5.AddComponentParameter(125, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::System.String>>(_detailsToShow));
                                // A change replaces `_detailsToShow` with the list the control
                                // supplies; the old list is not modified. Every description check
                                // reads the field at render time, and the callback's re-render
                                // shows or hides descriptions in all four sections at once.
                                __builder5.AddComponentParameter(126, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Collections.Generic.List<global::System.String>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Collections.Generic.List<global::System.String>>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _detailsToShow = __value, _detailsToShow))));
                                __builder5.AddComponentParameter(127, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Collections.Generic.List<global::System.String>>>>(() => _detailsToShow));
                                __builder5.CloseComponent();
                                __builder5.CloseElement();
                                __builder5.CloseElement();
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        // The details form ends here. The section cards below are outside it, so
                        // their checkboxes and the feedback quick-add are neither validated nor
                        // submitted by Save.
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(128, "\r\n                        ");
                        // This card is the stories section. Its header toggle targets "#stories",
                        // which must match the Id "stories" given to the HxCollapse in the body.
                        // The tickets, to-dos and feedback cards pair "#tickets", "#tasks" and
                        // "#feedback" with their collapses the same way.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(129);
                        __builder3.AddComponentParameter(130, "CssClass", "");
                        __builder3.AddAttribute(131, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(132, "div");
                            __builder4.AddAttribute(133, "class", "d-flex w-100 justify-content-between");
                            __builder4.AddMarkupContent(134, "\r\n                                    Stories / Features\r\n                                    ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapseToggleElement>(135);
                            __builder4.AddComponentParameter(136, "ElementName", "div");
                            __builder4.AddComponentParameter(137, "CollapseTarget", "#stories");
                            __builder4.AddComponentParameter(138, "role", "button");
                            __builder4.AddAttribute(139, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // `_storiesCollapsed` picks the arrow: ArrowDown while the section
                                // is hidden, ArrowUp while it is shown. The flag changes only
                                // through the collapse's OnHidden and OnShown callbacks. The icon
                                // therefore switches once the collapse reports its new state, not
                                // at the moment of the click.
                                if (_storiesCollapsed)
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(140);
                                    __builder5.AddComponentParameter(141, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowDown));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(142);
                                    __builder5.AddComponentParameter(143, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowUp));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.AddAttribute(144, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // InitiallyExpanded opens the section on first render. Until OnHidden
                            // or OnShown fires, the arrow reflects the initial value of
                            // `_storiesCollapsed`. That value must be false for the icon to match
                            // the expanded section.
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse>(145);
                            __builder4.AddComponentParameter(146, "Id", "stories");
                            __builder4.AddComponentParameter(147, "InitiallyExpanded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                            // Both callbacks only set the flag. Because the EventCallback's
                            // receiver is this page, the page re-renders after each one, and that
                            // re-render swaps the arrow icon.
                            __builder4.AddComponentParameter(148, "OnHidden", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _storiesCollapsed = true; })));
                            __builder4.AddComponentParameter(149, "OnShown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _storiesCollapsed = false; })));
                            __builder4.AddAttribute(150, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // The stories section holds two cards built from the same
                                // `_model.Stories`. This card lists stories outside
                                // `_model.NextSprintName`; the next card lists stories inside it.
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(151);
                                __builder5.AddAttribute(152, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenElement(153, "div");
                                    __builder6.AddAttribute(154, "class", "d-flex w-100 justify-content-between");
                                    __builder6.OpenElement(155, "div");
                                    __builder6.AddMarkupContent(156, "\r\n                                                    Sprint ");
                                    // The header text reads "Sprint", then `_model.SprintName`,
                                    // then "or Incomplete". This matches the filter below, which
                                    // also keeps every story not in the next sprint.
                                    __builder6.AddContent(157, _model.SprintName);
                                    __builder6.AddMarkupContent(158, " or Incomplete\r\n                                                ");
                                    __builder6.CloseElement();
                                    __builder6.AddMarkupContent(159, "\r\n                                                ");
                                    __builder6.OpenElement(160, "div");
                                    __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(161);
                                    __builder6.AddComponentParameter(162, "Text", "Add Story");
                                    __builder6.AddAttribute(163, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(164);
                                        __builder7.AddComponentParameter(165, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.PlusCircle));
                                        __builder7.AddComponentParameter(166, "style", "cursor: pointer; margin-left: 8px;");
                                        // This adds a story through
                                        // `_storyEditOffcanvas.AddEditAsync`. It passes the
                                        // project id, three nulls, the current `_model.SprintId`,
                                        // and a fixed literal as the sixth argument. The
                                        // next-sprint card's Add Story icon passes
                                        // `_model.NextSprintId` and null in those last two
                                        // positions; the rest of the call is the same.
                                        __builder7.AddComponentParameter(167, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _storyEditOffcanvas.AddEditAsync(_model.ProjectId, null, null, null, _model.SprintId, "71bebeca-09d4-4743-aa7c-ed87447049d0")));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.CloseElement();
                                    __builder6.CloseElement();
                                }
                                ));
                                __builder5.AddAttribute(168, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    // This is the current-sprint story grid: sortable, with no
                                    // paging, grouping or filter row. It is the only story grid
                                    // with Single selection; the next-sprint grid uses Multiple.
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(169);
                                    __builder6.AddComponentParameter(170, "Sortable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                    __builder6.AddComponentParameter(171, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                    __builder6.AddComponentParameter(172, "Groupable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                    __builder6.AddComponentParameter(173, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(25));
                                    // The current-sprint rows are every story whose SprintName
                                    // differs from `_model.NextSprintName`, using ordinal,
                                    // case-sensitive string comparison. With NextSprintName
                                    // "Sprint 12", stories in "Sprint 11" or with a null
                                    // SprintName land here, and stories in "Sprint 12" go to the
                                    // next card, so each story appears in exactly one grid. The
                                    // Where is rebuilt on each render, so a story whose SprintName
                                    // changes moves to the other grid after the next render.
                                    __builder6.AddComponentParameter(174, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(global::System.Linq.Enumerable.Where(_model.Stories, m => m.SprintName != _model.NextSprintName)));
                                    __builder6.AddComponentParameter(175, "SelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridSelectionMode>(global::Telerik.Blazor.GridSelectionMode.Single));
                                    __builder6.AddComponentParameter(176, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridFilterMode>(global::Telerik.Blazor.GridFilterMode.None));
                                    // Rows can be dragged. A drop is passed to
                                    // `OnRowDropCurrentSprintHandler` as GridRowDropEventArgs, and
                                    // the page re-renders after the handler finishes.
                                    __builder6.AddComponentParameter(177, "RowDraggable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                    __builder6.AddComponentParameter(178, "OnRowDrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(this, (global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel> args) => OnRowDropCurrentSprintHandler(args))));
                                    __builder6.AddComponentParameter(179, "Class", "grid-no-scroll");
                                    __builder6.AddAttribute(180, "GridSettings", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridRowDraggableSettings>(181);
                                        // DragClueField "Name" makes the drag clue show the
                                        // story's Name while a row is being dragged. This setting
                                        // exists only on this grid.
                                        __builder7.AddComponentParameter(182, "DragClueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.AddAttribute(183, "GridColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(184);
                                        __builder7.AddComponentParameter(185, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("IsSelected"));
                                        __builder7.AddComponentParameter(186, "Title", "");
                                        __builder7.AddComponentParameter(187, "Width", "40px");
                                        // The Template context arrives as object. The pattern
                                        // match casts it and renders nothing for any other type.
                                        // The checkbox binds to the story's IsSelected through the
                                        // Value/ValueChanged/ValueExpression trio. This is
                                        // separate from the grid's own row selection.
                                        __builder7.AddAttribute(188, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder8) => {
                                            if (context is global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel model)
                                            {
                                                __builder8.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCheckbox>(189);
                                                __builder8.AddComponentParameter(190, "Text", "");
                                                __builder8.AddComponentParameter(191, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(model.IsSelected));
                                                __builder8.AddComponentParameter(192, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsSelected = __value, model.IsSelected))));
                                                __builder8.AddComponentParameter(193, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => model.IsSelected));
                                                __builder8.CloseComponent();
                                            }
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(194, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(195);
                                        __builder7.AddComponentParameter(196, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                        __builder7.AddComponentParameter(197, "Title", "Name");
                                        __builder7.AddAttribute(198, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder8) => {
                                            if (context is global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel model)
                                            {
                                                __builder8.OpenElement(199, "div");
                                                __builder8.AddAttribute(200, "class", "custom-ellipsis hover-link");
                                                __builder8.AddAttribute(201, "style", "cursor: pointer;");
                                                // Clicking the name opens `_storyEditOffcanvas` with
                                                // the story's ProjectId, EpicId and EpicStoryId and
                                                // three nulls. A save or delete there calls
                                                // `LoadSprintReview` through the StorySaved and
                                                // StoryDeleted callbacks wired further down.
                                                __builder8.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(202, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _storyEditOffcanvas.AddEditAsync(model.ProjectId, model.EpicId, model.EpicStoryId, null, null, null)));
                                                // The label is the story number and name joined by "
                                                // - ". For example, story 42 named "Login page"
                                                // shows as "42 - Login page".
                                                __builder8.AddContent(203, $"{model.StoryNumber} - {model.Name}");
                                                __builder8.CloseElement();
                                                // A description line appears under the name only
                                                // while `_detailsToShow` contains "stories". It is
                                                // re-checked for every row on every render.
                                                if (global::System.Linq.Enumerable.Any(_detailsToShow, p => p == "stories"))
                                                {
                                                    __builder8.OpenElement(204, "div");
                                                    __builder8.OpenElement(205, "p");
                                                    __builder8.AddAttribute(206, "class", "text-muted small");
                                                    __builder8.AddContent(207, (global::Microsoft.AspNetCore.Components.MarkupString)model.Description);
                                                    __builder8.CloseElement();
                                                    __builder8.CloseElement();
                                                }
                                            }
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(208, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(209);
                                        // Epic and Sprint are plain bound columns that show the
                                        // EpicName and SprintName values as they are. They can be
                                        // sorted like the Name column.
                                        __builder7.AddComponentParameter(210, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("EpicName"));
                                        __builder7.AddComponentParameter(211, "Title", "Epic");
                                        __builder7.AddComponentParameter(212, "Width", "180px");
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(213, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(214);
                                        __builder7.AddComponentParameter(215, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("SprintName"));
                                        __builder7.AddComponentParameter(216, "Title", "Sprint");
                                        __builder7.AddComponentParameter(217, "Width", "140px");
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(218, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(219);
                                        // The Status column is bound to StatusId, so sorting
                                        // orders rows by the raw StatusId string. The template
                                        // below changes only how the cell looks.
                                        __builder7.AddComponentParameter(220, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("StatusId"));
                                        __builder7.AddComponentParameter(221, "Title", "Status");
                                        __builder7.AddComponentParameter(222, "Width", "140px");
                                        __builder7.AddComponentParameter(223, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Telerik.Blazor.ColumnTextAlign>>(global::Telerik.Blazor.ColumnTextAlign.Center));
                                        // Each status cell gets a new
                                        // CurrentSprintStoryStatusTemplate instance. The row
                                        // object is stored in its context field, and its Render
                                        // method becomes the cell's fragment. The next-sprint grid
                                        // does the same with NextSprintStoryStatusTemplate, so the
                                        // two grids keep separate cell markup.
                                        __builder7.AddAttribute(224, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => {
                                            var statusTemplate = new global::QuareVex.Client.Pages.Projects.EditSprintReview.CurrentSprintStoryStatusTemplate();
                                            statusTemplate.context = context;
                                            return new global::Microsoft.AspNetCore.Components.RenderFragment(statusTemplate.Render);
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    // This message is shown when no story falls outside the next
                                    // sprint, including when `_model.Stories` is empty.
                                    __builder6.AddAttribute(256, "NoDataTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.AddMarkupContent(257, "<span>No stories for this sprint review</span>");
                                    }
                                    ));
                                    // The grid instance is stored in `_storiesGrid` after the
                                    // render that creates it. Until then the field is null, so
                                    // code that uses it must run after the first render with
                                    // `_model` set.
                                    __builder6.AddComponentReferenceCapture(258, (__value) => {
                                        _storiesGrid = (global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(259, "\r\n                                    ");
                                __builder5.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(260);
                                __builder5.AddAttribute(261, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenElement(262, "div");
                                    __builder6.AddAttribute(263, "class", "d-flex w-100 justify-content-between");
                                    __builder6.OpenElement(264, "div");
                                    __builder6.AddMarkupContent(265, "\r\n                                                    Sprint ");
                                    // The second card is titled with `_model.NextSprintName`
                                    // alone. This matches its filter, which takes only stories
                                    // from that sprint.
                                    __builder6.AddContent(266, _model.NextSprintName);
                                    __builder6.CloseElement();
                                    __builder6.AddMarkupContent(267, "\r\n                                                ");
                                    __builder6.OpenElement(268, "div");
                                    __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(269);
                                    __builder6.AddComponentParameter(270, "Text", "Add Story");
                                    __builder6.AddAttribute(271, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(272);
                                        __builder7.AddComponentParameter(273, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.PlusCircle));
                                        __builder7.AddComponentParameter(274, "style", "cursor: pointer; margin-left: 8px;");
                                        // This adds a story with `_model.NextSprintId` in the
                                        // fifth argument and null in the sixth. The new story
                                        // starts in the next sprint rather than the current one.
                                        __builder7.AddComponentParameter(275, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _storyEditOffcanvas.AddEditAsync(_model.ProjectId, null, null, null, _model.NextSprintId, null)));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.CloseElement();
                                    __builder6.CloseElement();
                                }
                                ));
                                __builder5.AddAttribute(276, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(277);
                                    __builder6.AddComponentParameter(278, "Sortable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                    __builder6.AddComponentParameter(279, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                    __builder6.AddComponentParameter(280, "Groupable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                    __builder6.AddComponentParameter(281, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(25));
                                    // The next-sprint rows are the complement of the
                                    // current-sprint filter: stories whose SprintName equals
                                    // `_model.NextSprintName`. If NextSprintName is null, stories
                                    // with a null SprintName match here instead of in the
                                    // current-sprint grid.
                                    __builder6.AddComponentParameter(282, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(global::System.Linq.Enumerable.Where(_model.Stories, m => m.SprintName == _model.NextSprintName)));
                                    // This grid uses Multiple selection, unlike the current-sprint
                                    // grid. The IsSelected checkboxes are a separate mechanism
                                    // stored on the items.
                                    __builder6.AddComponentParameter(283, "SelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridSelectionMode>(global::Telerik.Blazor.GridSelectionMode.Multiple));
                                    __builder6.AddComponentParameter(284, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridFilterMode>(global::Telerik.Blazor.GridFilterMode.None));
                                    __builder6.AddComponentParameter(285, "RowDraggable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                    // Drops on this grid go to `OnRowDropNextSprintHandler`, so
                                    // each story grid reports drops to its own handler. No
                                    // GridRowDraggableSettings are given here, so no DragClueField
                                    // is set for this grid.
                                    __builder6.AddComponentParameter(286, "OnRowDrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(this, (global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel> args) => OnRowDropNextSprintHandler(args))));
                                    __builder6.AddComponentParameter(287, "Class", "grid-no-scroll");
                                    __builder6.AddAttribute(288, "GridColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(289);
                                        __builder7.AddComponentParameter(290, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("IsSelected"));
                                        __builder7.AddComponentParameter(291, "Title", "");
                                        __builder7.AddComponentParameter(292, "Width", "40px");
                                        __builder7.AddAttribute(293, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder8) => {
                                            if (context is global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel model)
                                            {
                                                __builder8.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCheckbox>(294);
                                                __builder8.AddComponentParameter(295, "Text", "");
                                                __builder8.AddComponentParameter(296, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(model.IsSelected));
                                                __builder8.AddComponentParameter(297, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsSelected = __value, model.IsSelected))));
                                                __builder8.AddComponentParameter(298, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => model.IsSelected));
                                                __builder8.CloseComponent();
                                            }
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(299, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(300);
                                        __builder7.AddComponentParameter(301, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                        __builder7.AddComponentParameter(302, "Title", "Name");
                                        // The Name template matches the current-sprint grid: a
                                        // click opens `_storyEditOffcanvas` for that story. The
                                        // description appears only while `_detailsToShow` contains
                                        // "stories".
                                        __builder7.AddAttribute(303, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder8) => {
                                            if (context is global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel model)
                                            {
                                                __builder8.OpenElement(304, "div");
                                                __builder8.AddAttribute(305, "class", "custom-ellipsis hover-link");
                                                __builder8.AddAttribute(306, "style", "cursor: pointer;");
                                                __builder8.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(307, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _storyEditOffcanvas.AddEditAsync(model.ProjectId, model.EpicId, model.EpicStoryId, null, null, null)));
                                                __builder8.AddContent(308, $"{model.StoryNumber} - {model.Name}");
                                                __builder8.CloseElement();
                                                if (global::System.Linq.Enumerable.Any(_detailsToShow, p => p == "stories"))
                                                {
                                                    __builder8.OpenElement(309, "div");
                                                    __builder8.OpenElement(310, "p");
                                                    __builder8.AddAttribute(311, "class", "text-muted small");
                                                    __builder8.AddContent(312, (global::Microsoft.AspNetCore.Components.MarkupString)model.Description);
                                                    __builder8.CloseElement();
                                                    __builder8.CloseElement();
                                                }
                                            }
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(313, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(314);
                                        __builder7.AddComponentParameter(315, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("EpicName"));
                                        __builder7.AddComponentParameter(316, "Title", "Epic");
                                        __builder7.AddComponentParameter(317, "Width", "180px");
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(318, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(319);
                                        __builder7.AddComponentParameter(320, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("SprintName"));
                                        __builder7.AddComponentParameter(321, "Title", "Sprint");
                                        __builder7.AddComponentParameter(322, "Width", "140px");
                                        __builder7.CloseComponent();
                                        __builder7.AddMarkupContent(323, "\r\n                                                    ");
                                        __builder7.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(324);
                                        __builder7.AddComponentParameter(325, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("StatusId"));
                                        __builder7.AddComponentParameter(326, "Title", "Status");
                                        __builder7.AddComponentParameter(327, "Width", "140px");
                                        __builder7.AddComponentParameter(328, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Telerik.Blazor.ColumnTextAlign>>(global::Telerik.Blazor.ColumnTextAlign.Center));
                                        // Status cells here use NextSprintStoryStatusTemplate,
                                        // with the row object stored in context and Render used as
                                        // the fragment, one instance per cell.
                                        __builder7.AddAttribute(329, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => {
                                            var statusTemplate = new global::QuareVex.Client.Pages.Projects.EditSprintReview.NextSprintStoryStatusTemplate();
                                            statusTemplate.context = context;
                                            return new global::Microsoft.AspNetCore.Components.RenderFragment(statusTemplate.Render);
                                        }
                                        ));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    // The next-sprint grid has its own empty message. An empty
                                    // next sprint does not affect the current-sprint grid above.
                                    __builder6.AddAttribute(361, "NoDataTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.AddMarkupContent(362, "<span>No stories for this sprint review</span>");
                                    }
                                    ));
                                    // `_storiesNextSprintGrid` holds this grid once it has
                                    // rendered. Like `_storiesGrid`, it is null before that.
                                    __builder6.AddComponentReferenceCapture(363, (__value) => {
                                        _storiesNextSprintGrid = (global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>)__value;
                                    }
                                    );
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            // `_storiesCollapse` captures the HxCollapse that wraps both story
                            // cards. It is available only after the first render with `_model`
                            // set.
                            __builder4.AddComponentReferenceCapture(364, (__value) => {
                                _storiesCollapse = (global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse)__value;
                            }
                            );
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(365, "\r\n                        ");
                        // This card is the tickets section. It uses the same toggle-and-collapse
                        // pairing as stories, with the "#tickets" target and `_ticketsCollapsed`
                        // driving the arrow.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(366);
                        __builder3.AddComponentParameter(367, "CssClass", "");
                        __builder3.AddAttribute(368, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(369, "div");
                            __builder4.AddAttribute(370, "class", "d-flex w-100 justify-content-between");
                            __builder4.AddMarkupContent(371, "\r\n                                    Tickets\r\n                                    ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapseToggleElement>(372);
                            __builder4.AddComponentParameter(373, "ElementName", "div");
                            __builder4.AddComponentParameter(374, "CollapseTarget", "#tickets");
                            __builder4.AddComponentParameter(375, "role", "button");
                            __builder4.AddAttribute(376, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                if (_ticketsCollapsed)
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(377);
                                    __builder5.AddComponentParameter(378, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowDown));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(379);
                                    __builder5.AddComponentParameter(380, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowUp));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.AddAttribute(381, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse>(382);
                            __builder4.AddComponentParameter(383, "Id", "tickets");
                            __builder4.AddComponentParameter(384, "InitiallyExpanded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                            // OnHidden and OnShown keep `_ticketsCollapsed` in step with the
                            // collapse. Each triggers a re-render that swaps the arrow icon.
                            __builder4.AddComponentParameter(385, "OnHidden", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _ticketsCollapsed = true; })));
                            __builder4.AddComponentParameter(386, "OnShown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _ticketsCollapsed = false; })));
                            __builder4.AddAttribute(387, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // The tickets grid shows `_model.Tickets` unfiltered, with
                                // multiple selection and draggable rows.
                                __builder5.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.Ticket>>(388);
                                __builder5.AddComponentParameter(389, "Sortable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                __builder5.AddComponentParameter(390, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(391, "Groupable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(392, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(25));
                                __builder5.AddComponentParameter(393, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Entities.Ticket>>(_model.Tickets));
                                __builder5.AddComponentParameter(394, "SelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridSelectionMode>(global::Telerik.Blazor.GridSelectionMode.Multiple));
                                __builder5.AddComponentParameter(395, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridFilterMode>(global::Telerik.Blazor.GridFilterMode.None));
                                __builder5.AddComponentParameter(396, "RowDraggable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                // Ticket drops go to `OnRowDropTicketsHandler` with the
                                // ticket-typed event arguments.
                                __builder5.AddComponentParameter(397, "OnRowDrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.Ticket>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.Ticket>>(this, (global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.Ticket> args) => OnRowDropTicketsHandler(args))));
                                __builder5.AddComponentParameter(398, "Class", "grid-no-scroll");
                                __builder5.AddAttribute(399, "GridColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(400);
                                    __builder6.AddComponentParameter(401, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("IsSelected"));
                                    __builder6.AddComponentParameter(402, "Title", "");
                                    __builder6.AddComponentParameter(403, "Width", "40px");
                                    // The checkbox column binds each ticket's IsSelected and
                                    // renders nothing for a context of any other type.
                                    __builder6.AddAttribute(404, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.Ticket model)
                                        {
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCheckbox>(405);
                                            __builder7.AddComponentParameter(406, "Text", "");
                                            __builder7.AddComponentParameter(407, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(model.IsSelected));
                                            __builder7.AddComponentParameter(408, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsSelected = __value, model.IsSelected))));
                                            __builder7.AddComponentParameter(409, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => model.IsSelected));
                                            __builder7.CloseComponent();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(410, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(411);
                                    __builder6.AddComponentParameter(412, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                    __builder6.AddComponentParameter(413, "Title", "Name");
                                    __builder6.AddAttribute(414, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.Ticket ticket)
                                        {
                                            __builder7.OpenElement(415, "div");
                                            __builder7.AddAttribute(416, "class", "custom-ellipsis hover-link");
                                            __builder7.AddAttribute(417, "style", "cursor: pointer;");
                                            // Clicking a ticket opens `_ticketEditOffcanvas` with
                                            // the ticket's Id and null as the second argument.
                                            // That offcanvas is rendered with CanOpenStories true,
                                            // and its TicketSaved callback calls
                                            // `LoadSprintReview`.
                                            __builder7.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(418, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _ticketEditOffcanvas.AddEditAsync(ticket.Id, null)));
                                            // The label is the ticket number and name joined by "
                                            // - ". For example, number 105 named "Crash on save"
                                            // shows as "105 - Crash on save".
                                            __builder7.AddContent(419, $"{ticket.TicketNumber} - {ticket.Name}");
                                            __builder7.CloseElement();
                                            // The ticket description is shown only while
                                            // `_detailsToShow` contains "tickets".
                                            if (global::System.Linq.Enumerable.Any(_detailsToShow, p => p == "tickets"))
                                            {
                                                __builder7.OpenElement(420, "div");
                                                __builder7.OpenElement(421, "p");
                                                __builder7.AddAttribute(422, "class", "text-muted small");
                                                __builder7.AddContent(423, (global::Microsoft.AspNetCore.Components.MarkupString)ticket.Description);
                                                __builder7.CloseElement();
                                                __builder7.CloseElement();
                                            }
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(424, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(425);
                                    // The column is bound to TicketStatusId, so sorting uses the
                                    // raw id string, not the badge label rendered by the template.
                                    __builder6.AddComponentParameter(426, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("TicketStatusId"));
                                    __builder6.AddComponentParameter(427, "Title", "Status");
                                    __builder6.AddComponentParameter(428, "Width", "140px");
                                    __builder6.AddComponentParameter(429, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Telerik.Blazor.ColumnTextAlign>>(global::Telerik.Blazor.ColumnTextAlign.Center));
                                    __builder6.AddAttribute(430, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        // The badge is chosen by comparing TicketStatusId with
                                        // three fixed literals. Each literal gets its own label
                                        // and colour. Any other value, including null, falls
                                        // through to the default "Other" badge in Dark. All badges
                                        // are rounded pills that fill the cell width.
                                        switch ((context as global::QuareVex.Shared.Entities.Ticket).TicketStatusId)
                                        {
                                            // Matching is exact and case-sensitive. An id that
                                            // differs from a literal only in letter case gets the
                                            // default badge.
                                            case "6f483585-1639-4dc9-bbf7-03f8a4b1df10":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(431);
                                                __builder7.AddComponentParameter(432, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(433, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(434, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                                __builder7.AddAttribute(435, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(436, "In Progress");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "2e03a009-554a-4704-b4b1-0afa4408b5ec":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(437);
                                                __builder7.AddComponentParameter(438, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(439, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(440, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Secondary));
                                                __builder7.AddAttribute(441, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(442, "Closed");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "5da88303-ee9b-44df-abc5-6914d2928780":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(443);
                                                __builder7.AddComponentParameter(444, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(445, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(446, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Info));
                                                __builder7.AddAttribute(447, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(448, "Ready To Test");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            // The default case catches every TicketStatusId not
                                            // listed above. A status without a case of its own
                                            // shows as "Other".
                                            default:
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(449);
                                                __builder7.AddComponentParameter(450, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(451, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(452, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Dark));
                                                __builder7.AddAttribute(453, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(454, "Other");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.AddAttribute(455, "NoDataTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.AddMarkupContent(456, "<span>No tickets for this sprint review</span>");
                                }
                                ));
                                // `_ticketsGrid` is set once the tickets grid has rendered.
                                __builder5.AddComponentReferenceCapture(457, (__value) => {
                                    _ticketsGrid = (global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.Ticket>)__value;
                                }
                                );
                                __builder5.CloseComponent();
                            }
                            ));
                            // `_ticketsCollapse` captures the tickets HxCollapse after its first
                            // render.
                            __builder4.AddComponentReferenceCapture(458, (__value) => {
                                _ticketsCollapse = (global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse)__value;
                            }
                            );
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(459, "\r\n                        ");
                        // This card is the to-dos section. It pairs "#tasks" with the collapse Id
                        // "tasks", and `_tasksCollapsed` drives the arrow in the same way as the
                        // other sections.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(460);
                        __builder3.AddComponentParameter(461, "CssClass", "");
                        __builder3.AddAttribute(462, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(463, "div");
                            __builder4.AddAttribute(464, "class", "d-flex w-100 justify-content-between");
                            __builder4.AddMarkupContent(465, "\r\n                                    To Dos\r\n                                    ");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapseToggleElement>(466);
                            __builder4.AddComponentParameter(467, "ElementName", "div");
                            __builder4.AddComponentParameter(468, "CollapseTarget", "#tasks");
                            __builder4.AddComponentParameter(469, "role", "button");
                            __builder4.AddAttribute(470, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                if (_tasksCollapsed)
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(471);
                                    __builder5.AddComponentParameter(472, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowDown));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(473);
                                    __builder5.AddComponentParameter(474, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowUp));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.AddAttribute(475, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse>(476);
                            __builder4.AddComponentParameter(477, "Id", "tasks");
                            __builder4.AddComponentParameter(478, "InitiallyExpanded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                            // These callbacks keep `_tasksCollapsed` in step with the collapse.
                            // Each re-render swaps the arrow.
                            __builder4.AddComponentParameter(479, "OnHidden", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _tasksCollapsed = true; })));
                            __builder4.AddComponentParameter(480, "OnShown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _tasksCollapsed = false; })));
                            __builder4.AddAttribute(481, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // The to-dos grid shows `_model.Tasks` unfiltered, with multiple
                                // selection and draggable rows. Drops go to
                                // `OnRowDropTasksHandler`.
                                __builder5.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.EmployeeTask>>(482);
                                __builder5.AddComponentParameter(483, "Sortable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                __builder5.AddComponentParameter(484, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(485, "Groupable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(486, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(25));
                                __builder5.AddComponentParameter(487, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Entities.EmployeeTask>>(_model.Tasks));
                                __builder5.AddComponentParameter(488, "SelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridSelectionMode>(global::Telerik.Blazor.GridSelectionMode.Multiple));
                                __builder5.AddComponentParameter(489, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridFilterMode>(global::Telerik.Blazor.GridFilterMode.None));
                                __builder5.AddComponentParameter(490, "RowDraggable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                __builder5.AddComponentParameter(491, "OnRowDrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.EmployeeTask>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.EmployeeTask>>(this, (global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.EmployeeTask> args) => OnRowDropTasksHandler(args))));
                                __builder5.AddComponentParameter(492, "Class", "grid-no-scroll");
                                __builder5.AddAttribute(493, "GridColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(494);
                                    __builder6.AddComponentParameter(495, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("IsSelected"));
                                    __builder6.AddComponentParameter(496, "Title", "");
                                    __builder6.AddComponentParameter(497, "Width", "40px");
                                    // The checkbox column binds each EmployeeTask's IsSelected and
                                    // renders nothing for any other context type.
                                    __builder6.AddAttribute(498, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.EmployeeTask model)
                                        {
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCheckbox>(499);
                                            __builder7.AddComponentParameter(500, "Text", "");
                                            __builder7.AddComponentParameter(501, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(model.IsSelected));
                                            __builder7.AddComponentParameter(502, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsSelected = __value, model.IsSelected))));
                                            __builder7.AddComponentParameter(503, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => model.IsSelected));
                                            __builder7.CloseComponent();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(504, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(505);
                                    __builder6.AddComponentParameter(506, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                    __builder6.AddComponentParameter(507, "Title", "Name");
                                    __builder6.AddAttribute(508, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.EmployeeTask task)
                                        {
                                            __builder7.OpenElement(509, "div");
                                            __builder7.AddAttribute(510, "class", "custom-ellipsis hover-link");
                                            __builder7.AddAttribute(511, "style", "cursor: pointer;");
                                            // Clicking a to-do opens
                                            // `_taskEditOffcanvas.AddEditAsync` with only the
                                            // task's Id. That offcanvas's TaskSaved callback calls
                                            // `LoadSprintReview`.
                                            __builder7.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(512, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _taskEditOffcanvas.AddEditAsync(task.Id)));
                                            // The label is the task number and name joined by " -
                                            // ". For example, task 7 named "Update docs" shows as
                                            // "7 - Update docs".
                                            __builder7.AddContent(513, $"{task.TaskNumber} - {task.Name}");
                                            __builder7.CloseElement();
                                            // The task description is shown only while
                                            // `_detailsToShow` contains "tasks".
                                            if (global::System.Linq.Enumerable.Any(_detailsToShow, p => p == "tasks"))
                                            {
                                                __builder7.OpenElement(514, "div");
                                                __builder7.OpenElement(515, "p");
                                                __builder7.AddAttribute(516, "class", "text-muted small");
                                                __builder7.AddContent(517, (global::Microsoft.AspNetCore.Components.MarkupString)task.Description);
                                                __builder7.CloseElement();
                                                __builder7.CloseElement();
                                            }
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(518, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(519);
                                    // The column is bound to TaskStatusId, so sorting uses the raw
                                    // id. The switch below controls only the displayed badge.
                                    __builder6.AddComponentParameter(520, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("TaskStatusId"));
                                    __builder6.AddComponentParameter(521, "Title", "Status");
                                    __builder6.AddComponentParameter(522, "Width", "140px");
                                    __builder6.AddComponentParameter(523, "TextAlign", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Telerik.Blazor.ColumnTextAlign>>(global::Telerik.Blazor.ColumnTextAlign.Center));
                                    __builder6.AddAttribute(524, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        // The to-dos badge is chosen by comparing TaskStatusId
                                        // with five fixed literals, each with its own label and
                                        // colour. An unmatched or null id gets the Dark "Other"
                                        // badge, as in the tickets grid.
                                        switch ((context as global::QuareVex.Shared.Entities.EmployeeTask).TaskStatusId)
                                        {
                                            case "30622049-c77b-4c27-80d7-53bb6f6c0a68":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(525);
                                                __builder7.AddComponentParameter(526, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(527, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(528, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                                __builder7.AddAttribute(529, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(530, "To Do");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "bd62e751-50a3-40d1-96cb-5c79cce5a5a3":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(531);
                                                __builder7.AddComponentParameter(532, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(533, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(534, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Secondary));
                                                __builder7.AddAttribute(535, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(536, "In Progress");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "00de5e9d-fee7-4df8-bc84-29c0ab2b22b8":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(537);
                                                __builder7.AddComponentParameter(538, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(539, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(540, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Success));
                                                __builder7.AddAttribute(541, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(542, "Completed");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "df822650-abe2-44ba-bed2-73fdcd520047":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(543);
                                                __builder7.AddComponentParameter(544, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(545, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(546, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Danger));
                                                __builder7.AddAttribute(547, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(548, "Impediment");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            case "cc634bb4-be1a-4646-a492-833a1ea5db5c":
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(549);
                                                __builder7.AddComponentParameter(550, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(551, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(552, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Warning));
                                                __builder7.AddAttribute(553, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(554, "Ready For QA");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                            // The default case catches every TaskStatusId not
                                            // among the five literals above.
                                            default:
                                                __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxBadge>(555);
                                                __builder7.AddComponentParameter(556, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.BadgeType>>(global::Havit.Blazor.Components.Web.Bootstrap.BadgeType.RoundedPill));
                                                __builder7.AddComponentParameter(557, "CssClass", "w-100");
                                                __builder7.AddComponentParameter(558, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Dark));
                                                __builder7.AddAttribute(559, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                    __builder8.AddContent(560, "Other");
                                                }
                                                ));
                                                __builder7.CloseComponent();
                                                break;
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.AddAttribute(561, "NoDataTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.AddMarkupContent(562, "<span>No to dos for this sprint review</span>");
                                }
                                ));
                                // `_tasksGrid` holds the to-dos grid once it has rendered.
                                __builder5.AddComponentReferenceCapture(563, (__value) => {
                                    _tasksGrid = (global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.EmployeeTask>)__value;
                                }
                                );
                                __builder5.CloseComponent();
                            }
                            ));
                            // `_tasksCollapse` captures the to-dos HxCollapse after its first
                            // render.
                            __builder4.AddComponentReferenceCapture(564, (__value) => {
                                _tasksCollapse = (global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse)__value;
                            }
                            );
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(565, "\r\n                        ");
                        // This card is the feedback section. Its header holds both a New button
                        // and the collapse toggle, each in its own column.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCard>(566);
                        __builder3.AddComponentParameter(567, "CssClass", "");
                        __builder3.AddAttribute(568, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenElement(569, "div");
                            __builder4.AddAttribute(570, "class", "d-flex w-100 justify-content-between");
                            __builder4.AddMarkupContent(571, "<span>Feedback Items</span>\r\n                                    ");
                            __builder4.OpenElement(572, "div");
                            __builder4.OpenElement(573, "div");
                            __builder4.AddAttribute(574, "class", "row");
                            __builder4.OpenElement(575, "div");
                            __builder4.AddAttribute(576, "class", "col-md");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(577);
                            __builder4.AddComponentParameter(578, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                            __builder4.AddComponentParameter(579, "Text", "New");
                            __builder4.AddComponentParameter(580, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                            // New opens `_feedbackItemEditOffcanvas` with the project id,
                            // `_model.Id` and null as the item id. The Edit icon in each row
                            // passes the row's item Id in that last position instead.
                            __builder4.AddComponentParameter(581, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _feedbackItemEditOffcanvas.AddEditAsync(_model.ProjectId, _model.Id, null))));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(582, "\r\n                                            ");
                            __builder4.OpenElement(583, "div");
                            __builder4.AddAttribute(584, "class", "col-md");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapseToggleElement>(585);
                            __builder4.AddComponentParameter(586, "ElementName", "div");
                            __builder4.AddComponentParameter(587, "CollapseTarget", "#feedback");
                            __builder4.AddComponentParameter(588, "role", "button");
                            __builder4.AddAttribute(589, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // `_feedbackCollapsed` picks the arrow. It is updated by the
                                // feedback collapse's OnHidden and OnShown callbacks.
                                if (_feedbackCollapsed)
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(590);
                                    __builder5.AddComponentParameter(591, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowDown));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(592);
                                    __builder5.AddComponentParameter(593, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.ArrowUp));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                        }
                        ));
                        __builder3.AddAttribute(594, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse>(595);
                            __builder4.AddComponentParameter(596, "Id", "feedback");
                            __builder4.AddComponentParameter(597, "InitiallyExpanded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                            __builder4.AddComponentParameter(598, "OnHidden", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _feedbackCollapsed = true; })));
                            __builder4.AddComponentParameter(599, "OnShown", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, () => { _feedbackCollapsed = false; })));
                            __builder4.AddAttribute(600, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                // The quick-add form renders only while
                                // `_quickAddFeedbackItemModel` is not null. The feedback grid
                                // below renders either way.
                                if (_quickAddFeedbackItemModel != null)
                                {
                                    // This is a separate EditForm outside the details form. Its
                                    // Add button submits only this form, and its validator checks
                                    // only `_quickAddFeedbackItemModel`. `QuickAddFeedbackItem`
                                    // runs only when that model has no validation messages.
                                    __builder5.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.EditForm>(601);
                                    __builder5.AddComponentParameter(602, "Model", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Object>(_quickAddFeedbackItemModel));
                                    __builder5.AddComponentParameter(603, "OnValidSubmit", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Forms.EditContext>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Forms.EditContext>(this, QuickAddFeedbackItem)));
                                    __builder5.AddAttribute(604, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder6) => {
                                        __builder6.OpenElement(605, "div");
                                        __builder6.AddAttribute(606, "class", "row");
                                        __builder6.AddAttribute(607, "style", "padding-bottom: 8px;");
                                        __builder6.OpenElement(608, "div");
                                        __builder6.AddAttribute(609, "class", "col-md-8");
                                        __builder6.OpenElement(610, "div");
                                        __builder6.AddAttribute(611, "style", "margin-left: 70px;");
                                        __builder6.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(612);
                                        __builder6.CloseComponent();
                                        __builder6.AddMarkupContent(613, "\r\n                                                        ");
                                        // The text input binds `_quickAddFeedbackItemModel.Title`.
                                        // Its ValueExpression lets validation messages for Title
                                        // appear under this input.
                                        __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxInputText>(614);
                                        __builder6.AddComponentParameter(615, "Label", "Feedback item quick add");
                                        __builder6.AddComponentParameter(616, "LabelCssClass", "text-muted small");
                                        __builder6.AddComponentParameter(617, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_quickAddFeedbackItemModel.Title));
                                        __builder6.AddComponentParameter(618, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _quickAddFeedbackItemModel.Title = __value, _quickAddFeedbackItemModel.Title))));
                                        __builder6.AddComponentParameter(619, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.String>>>(() => _quickAddFeedbackItemModel.Title));
                                        // `_quickAddTextInput` captures the input component. The
                                        // field is null until the quick-add form has rendered.
                                        __builder6.AddComponentReferenceCapture(620, (__value) => {
                                            _quickAddTextInput = (global::Havit.Blazor.Components.Web.Bootstrap.HxInputText)__value;
                                        }
                                        );
                                        __builder6.CloseComponent();
                                        __builder6.CloseElement();
                                        __builder6.CloseElement();
                                        __builder6.AddMarkupContent(621, "\r\n                                                ");
                                        __builder6.OpenElement(622, "div");
                                        __builder6.AddAttribute(623, "class", "col-md-4");
                                        // Add is a submit button, so pressing it, or Enter in the
                                        // text input, triggers this form's validation and then
                                        // `QuickAddFeedbackItem`.
                                        __builder6.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxSubmit>(624);
                                        __builder6.AddComponentParameter(625, "style", "margin-top: 32px;");
                                        __builder6.AddComponentParameter(626, "Text", "Add");
                                        __builder6.AddComponentParameter(627, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ButtonSize.Small));
                                        __builder6.AddComponentParameter(628, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                        __builder6.CloseComponent();
                                        __builder6.CloseElement();
                                        __builder6.CloseElement();
                                    }
                                    ));
                                    __builder5.CloseComponent();
                                }
                                // The feedback grid shows `_model.FeedbackItems` with multiple
                                // selection and draggable rows. Drops go to
                                // `OnRowDropFeedbackHandler`.
                                __builder5.OpenComponent<global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>>(629);
                                __builder5.AddComponentParameter(630, "Sortable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                __builder5.AddComponentParameter(631, "Pageable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(632, "Groupable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(false));
                                __builder5.AddComponentParameter(633, "PageSize", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Int32>(25));
                                __builder5.AddComponentParameter(634, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IEnumerable<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>>(_model.FeedbackItems));
                                __builder5.AddComponentParameter(635, "SelectionMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridSelectionMode>(global::Telerik.Blazor.GridSelectionMode.Multiple));
                                __builder5.AddComponentParameter(636, "FilterMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.GridFilterMode>(global::Telerik.Blazor.GridFilterMode.None));
                                __builder5.AddComponentParameter(637, "RowDraggable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                                __builder5.AddComponentParameter(638, "OnRowDrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>>(this, (global::Telerik.Blazor.Components.GridRowDropEventArgs<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem> args) => OnRowDropFeedbackHandler(args))));
                                __builder5.AddComponentParameter(639, "Class", "grid-no-scroll");
                                __builder5.AddAttribute(640, "GridColumns", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(641);
                                    __builder6.AddComponentParameter(642, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("IsSelected"));
                                    __builder6.AddComponentParameter(643, "Title", "");
                                    __builder6.AddComponentParameter(644, "Width", "40px");
                                    // The checkbox column binds each feedback item's IsSelected.
                                    // Like the other grids, it renders nothing for a context of
                                    // another type.
                                    __builder6.AddAttribute(645, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.SprintReviewFeedbackItem model)
                                        {
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxCheckbox>(646);
                                            __builder7.AddComponentParameter(647, "Text", "");
                                            __builder7.AddComponentParameter(648, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(model.IsSelected));
                                            __builder7.AddComponentParameter(649, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => model.IsSelected = __value, model.IsSelected))));
                                            __builder7.AddComponentParameter(650, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => model.IsSelected));
                                            __builder7.CloseComponent();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(651, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(652);
                                    __builder6.AddComponentParameter(653, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("Name"));
                                    __builder6.AddComponentParameter(654, "Title", "Name");
                                    // Feedback names are plain text with no click handler. Editing
                                    // goes through the pencil icon in the Actions column.
                                    __builder6.AddAttribute(655, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        __builder7.OpenElement(656, "div");
                                        __builder7.AddContent(657, (context as global::QuareVex.Shared.Entities.SprintReviewFeedbackItem).Name);
                                        __builder7.CloseElement();
                                        // The feedback description is shown only while
                                        // `_detailsToShow` contains "feedback".
                                        if (global::System.Linq.Enumerable.Any(_detailsToShow, p => p == "feedback"))
                                        {
                                            __builder7.OpenElement(658, "div");
                                            __builder7.OpenElement(659, "p");
                                            __builder7.AddAttribute(660, "class", "text-muted small");
                                            __builder7.AddContent(661, (global::Microsoft.AspNetCore.Components.MarkupString)(context as global::QuareVex.Shared.Entities.SprintReviewFeedbackItem).Description);
                                            __builder7.CloseElement();
                                            __builder7.CloseElement();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(662, "\r\n                                            ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(663);
                                    // This column is bound to ResultingProjectStoryId, so sorting
                                    // groups items with and without a resulting story. The cell
                                    // shows only an icon.
                                    __builder6.AddComponentParameter(664, "Field", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>("ResultingProjectStoryId"));
                                    __builder6.AddComponentParameter(665, "Title", "");
                                    __builder6.AddComponentParameter(666, "Width", "40px");
                                    __builder6.AddAttribute(667, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        // A green check with a tooltip appears only when the
                                        // item's ResultingProjectStoryId is set. Items without one
                                        // leave the cell empty.
                                        if (context is global::QuareVex.Shared.Entities.SprintReviewFeedbackItem feedbackItem && feedbackItem.ResultingProjectStoryId != null)
                                        {
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(668);
                                            __builder7.AddComponentParameter(669, "Text", "This feedback item has a story attached");
                                            __builder7.AddAttribute(670, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(671);
                                                __builder8.AddComponentParameter(672, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.CheckCircleFill));
                                                __builder8.AddComponentParameter(673, "CssClass", "text-success");
                                                __builder8.CloseComponent();
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(674, "\r\n                                            ");
                                    // The Actions column has no Field, so it is tied to no data
                                    // property. Its template renders an edit icon and a delete
                                    // icon for each feedback item.
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.GridColumn>(675);
                                    __builder6.AddComponentParameter(676, "Title", "Actions");
                                    __builder6.AddComponentParameter(677, "Width", "100px");
                                    __builder6.AddAttribute(678, "Template", (global::Microsoft.AspNetCore.Components.RenderFragment<global::System.Object>)((context) => (__builder7) => {
                                        if (context is global::QuareVex.Shared.Entities.SprintReviewFeedbackItem item)
                                        {
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(679);
                                            __builder7.AddComponentParameter(680, "Text", "Edit this item");
                                            __builder7.AddAttribute(681, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(682);
                                                __builder8.AddComponentParameter(683, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.PencilFill));
                                                __builder8.AddComponentParameter(684, "style", "cursor: pointer;margin-left: 10px;");
                                                // The pencil opens `_feedbackItemEditOffcanvas` for
                                                // this item, passing the project id, `_model.Id` and
                                                // the item's Id.
                                                __builder8.AddComponentParameter(685, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _feedbackItemEditOffcanvas.AddEditAsync(_model.ProjectId, _model.Id, item.Id)));
                                                __builder8.CloseComponent();
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(686, "\r\n                                                        ");
                                            __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxTooltip>(687);
                                            __builder7.AddComponentParameter(688, "Text", "Delete this item");
                                            __builder7.AddAttribute(689, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.OpenComponent<global::Havit.Blazor.Components.Web.HxIcon>(690);
                                                __builder8.AddComponentParameter(691, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.Trash));
                                                __builder8.AddComponentParameter(692, "style", "cursor: pointer;margin-left: 10px;");
                                                // The trash icon passes the row's item to
                                                // `ShowFeedbackItemDeleteModal`. The confirmation
                                                // modal below reads `_selectedFeedbackItem` to
                                                // decide whether to offer deleting the resulting
                                                // story.
                                                __builder8.AddComponentParameter(693, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => ShowFeedbackItemDeleteModal(item)));
                                                __builder8.CloseComponent();
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                        }
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.AddAttribute(694, "NoDataTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    __builder6.AddMarkupContent(695, "<span>No feedback items for this sprint review</span>");
                                }
                                ));
                                // `_feedbackGrid` holds the feedback grid once it has rendered.
                                __builder5.AddComponentReferenceCapture(696, (__value) => {
                                    _feedbackGrid = (global::Telerik.Blazor.Components.TelerikGrid<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>)__value;
                                }
                                );
                                __builder5.CloseComponent();
                            }
                            ));
                            // `_feedbackCollapse` captures the feedback HxCollapse after its first
                            // render.
                            __builder4.AddComponentReferenceCapture(697, (__value) => {
                                _feedbackCollapse = (global::Havit.Blazor.Components.Web.Bootstrap.HxCollapse)__value;
                            }
                            );
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(698, "\r\n                ");
                        // The feedback editor receives the page's own Stories, Tickets, Tasks and
                        // FeedbackItems lists. Because List<T> is a reference type, it works with
                        // the same list objects that the grids above read. When it reports an
                        // addition, `HandleFeedbackItemAdded` is called through the EventCallback
                        // typed on ProjectEpic.
                        __builder3.OpenComponent<SprintReviewFeedbackItemEditOffcanvas>(699);
                        __builder3.AddComponentParameter(700, "Stories", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::QuareVex.Shared.Models.Projects.ProjectStoryEditModel>>(_model.Stories));
                        __builder3.AddComponentParameter(701, "Tickets", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::QuareVex.Shared.Entities.Ticket>>(_model.Tickets));
                        __builder3.AddComponentParameter(702, "Tasks", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::QuareVex.Shared.Entities.EmployeeTask>>(_model.Tasks));
                        __builder3.AddComponentParameter(703, "FeedbackItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::QuareVex.Shared.Entities.SprintReviewFeedbackItem>>(_model.FeedbackItems));
                        __builder3.AddComponentParameter(704, "ProjectId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.ProjectId));
                        __builder3.AddComponentParameter(705, "FeedbackItemAdded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::QuareVex.Shared.Entities.ProjectEpic>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::QuareVex.Shared.Entities.ProjectEpic>(this, HandleFeedbackItemAdded)));
                        // `_feedbackItemEditOffcanvas` is what the New button and the pencil icons
                        // call. It is set once this offcanvas has rendered.
                        __builder3.AddComponentReferenceCapture(706, (__value) => {
                            _feedbackItemEditOffcanvas = (SprintReviewFeedbackItemEditOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(707, "\r\n                ");
                        // The story editor calls `LoadSprintReview` after both a delete and a
                        // save. Either change reloads the sprint review, and the story grids are
                        // redrawn from the new `_model`.
                        __builder3.OpenComponent<ProjectStoryEditOffcanvas>(708);
                        __builder3.AddComponentParameter(709, "StoryDeleted", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadSprintReview)));
                        __builder3.AddComponentParameter(710, "StorySaved", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.String>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.String>(this, LoadSprintReview)));
                        __builder3.AddComponentReferenceCapture(711, (__value) => {
                            _storyEditOffcanvas = (ProjectStoryEditOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(712, "\r\n                ");
                        // The ticket editor is rendered with CanOpenStories true. A save calls
                        // `LoadSprintReview`, so the tickets grid reflects the change after the
                        // reload.
                        __builder3.OpenComponent<global::QuareVex.Client.Pages.Tickets.TicketEditOffcanvas>(713);
                        __builder3.AddComponentParameter(714, "CanOpenStories", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(true));
                        __builder3.AddComponentParameter(715, "TicketSaved", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadSprintReview)));
                        __builder3.AddComponentReferenceCapture(716, (__value) => {
                            _ticketEditOffcanvas = (global::QuareVex.Client.Pages.Tickets.TicketEditOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(717, "\r\n                ");
                        // The to-do editor's TaskSaved callback is typed on EmployeeTask and calls
                        // `LoadSprintReview`, like the other editors.
                        __builder3.OpenComponent<global::QuareVex.Client.Pages.Tasks.EmployeeTaskEditOffcanvas>(718);
                        __builder3.AddComponentParameter(719, "TaskSaved", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::QuareVex.Shared.Entities.EmployeeTask>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::QuareVex.Shared.Entities.EmployeeTask>(this, LoadSprintReview)));
                        __builder3.AddComponentReferenceCapture(720, (__value) => {
                            _taskEditOffcanvas = (global::QuareVex.Client.Pages.Tasks.EmployeeTaskEditOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(721, "\r\n                ");
                        // The email offcanvas receives only `_model.ProjectId`.
                        // `_emailSprintReviewOffcanvas` holds the instance once it has rendered.
                        __builder3.OpenComponent<EmailSprintReviewOffcanvas>(722);
                        __builder3.AddComponentParameter(723, "ProjectId", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.ProjectId));
                        __builder3.AddComponentReferenceCapture(724, (__value) => {
                            _emailSprintReviewOffcanvas = (EmailSprintReviewOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        // The PDF preview opens from the top of the screen. Its static backdrop
                        // means a click outside does not close it.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxOffcanvas>(725);
                        __builder3.AddComponentParameter(726, "Placement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasPlacement>>(global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasPlacement.Top));
                        __builder3.AddComponentParameter(727, "Backdrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasBackdrop>>(global::Havit.Blazor.Components.Web.Bootstrap.OffcanvasBackdrop.Static));
                        __builder3.AddAttribute(728, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // The viewer shows whatever bytes FileData holds at render time, at
                            // 100% zoom, in a box 82vh high inside the 90vh offcanvas.
                            __builder4.OpenComponent<global::Telerik.Blazor.Components.TelerikPdfViewer>(729);
                            __builder4.AddComponentParameter(730, "Width", "100%");
                            __builder4.AddComponentParameter(731, "Height", "82vh");
                            __builder4.AddComponentParameter(732, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Byte[]>(FileData));
                            __builder4.AddComponentParameter(733, "Zoom", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Decimal>(1m));
                            // Downloads from the viewer's toolbar go through `OnPdfDownload` with
                            // the PdfViewerDownloadEventArgs.
                            __builder4.AddComponentParameter(734, "OnDownload", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Telerik.Blazor.Components.PdfViewerDownloadEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Telerik.Blazor.Components.PdfViewerDownloadEventArgs>(this, OnPdfDownload)));
                            __builder4.AddAttribute(735, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                __builder5.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBar>(736);
                                __builder5.AddAttribute(737, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                    // The custom Refresh tool calls `PreviewPdf`, the same handler
                                    // as the Preview menu item in the details header.
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarCustomTool>(738);
                                    __builder6.AddAttribute(739, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                        __builder7.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(740);
                                        __builder7.AddComponentParameter(741, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Primary));
                                        __builder7.AddComponentParameter(742, "Text", "Refresh");
                                        __builder7.AddComponentParameter(743, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Havit.Blazor.Components.Web.IconBase>(global::Havit.Blazor.Components.Web.Bootstrap.BootstrapIcon.Recycle));
                                        __builder7.AddComponentParameter(744, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, PreviewPdf)));
                                        __builder7.CloseComponent();
                                    }
                                    ));
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(745, "\r\n\r\n                                ");
                                    // The remaining tools are placed in this order: separator,
                                    // download, print, spacer, pager, spacer, zoom, selection and
                                    // search. The two spacers push the pager toward the middle of
                                    // the toolbar.
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarSeparator>(746);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(747, "\r\n\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarDownloadTool>(748);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(749, "\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarPrintTool>(750);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(751, "\r\n\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarSpacer>(752);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(753, "\r\n\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarPagerTool>(754);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(755, "\r\n\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarSpacer>(756);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(757, "\r\n\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarZoomTool>(758);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(759, "\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarSelectionTool>(760);
                                    __builder6.CloseComponent();
                                    __builder6.AddMarkupContent(761, "\r\n                                ");
                                    __builder6.OpenComponent<global::Telerik.Blazor.Components.PdfViewerToolBarSearchTool>(762);
                                    __builder6.CloseComponent();
                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            ));
                            // `PdfViewerRef` captures the viewer instance once the PDF offcanvas
                            // body has rendered.
                            __builder4.AddComponentReferenceCapture(763, (__value) => {
                                PdfViewerRef = (global::Telerik.Blazor.Components.TelerikPdfViewer)__value;
                            }
                            );
                            __builder4.CloseComponent();
                        }
                        ));
                        // `_pdfOffcanvas` captures the PDF offcanvas itself, separately from the
                        // viewer inside it.
                        __builder3.AddComponentReferenceCapture(764, (__value) => {
                            _pdfOffcanvas = (global::Havit.Blazor.Components.Web.Bootstrap.HxOffcanvas)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(765, "\r\n                ");
                        // The feedback delete confirmation has a static backdrop and no close
                        // button. The only way out is Cancel, which hides it, or Delete, which
                        // calls `DeleteFeedbackItem`.
                        __builder3.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxModal>(766);
                        __builder3.AddComponentParameter(767, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ModalSize>>(global::Havit.Blazor.Components.Web.Bootstrap.ModalSize.Small));
                        __builder3.AddComponentParameter(768, "Centered", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::System.Boolean>>(true));
                        __builder3.AddComponentParameter(769, "ShowCloseButton", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::System.Boolean>>(false));
                        __builder3.AddComponentParameter(770, "Backdrop", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ModalBackdrop>>(global::Havit.Blazor.Components.Web.Bootstrap.ModalBackdrop.Static));
                        __builder3.AddAttribute(771, "HeaderTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(772, "<span>Delete Feedback Item</span>");
                        }
                        ));
                        __builder3.AddAttribute(773, "BodyTemplate", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(774, "<div class=\"row\"><div class=\"col-md\"><span class=\"text-muted small\">\r\n                                    Are you sure you wish to delete this feedback item?\r\n                                </span></div></div>");
                            // The null-conditional lets the body render while
                            // `_selectedFeedbackItem` is null. In that case, and for an item with
                            // no ResultingProjectStoryId, the switch is left out entirely.
                            if (_selectedFeedbackItem?.ResultingProjectStoryId != null)
                            {
                                __builder4.OpenElement(775, "div");
                                __builder4.AddAttribute(776, "class", "row");
                                __builder4.AddAttribute(777, "style", "margin-top: 8px;");
                                __builder4.OpenElement(778, "div");
                                __builder4.AddAttribute(779, "class", "col-md");
                                __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxSwitch>(780);
                                __builder4.AddComponentParameter(781, "Text", "Delete resulting story as well");
                                __builder4.AddComponentParameter(782, "CssClass", "text-muted small");
                                // The switch binds `_deleteFeedbackItemDeleteStoryAsWell`, the
                                // flag that tells the delete whether to include the resulting
                                // story. The switch is shown only when such a story exists.
                                __builder4.AddComponentParameter(783, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Boolean>(_deleteFeedbackItemDeleteStoryAsWell));
                                __builder4.AddComponentParameter(784, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Boolean>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Boolean>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _deleteFeedbackItemDeleteStoryAsWell = __value, _deleteFeedbackItemDeleteStoryAsWell))));
                                __builder4.AddComponentParameter(785, "ValueExpression", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Linq.Expressions.Expression<global::System.Func<global::System.Boolean>>>(() => _deleteFeedbackItemDeleteStoryAsWell));
                                __builder4.CloseComponent();
                                __builder4.CloseElement();
                                __builder4.CloseElement();
                            }
                            __builder4.OpenElement(786, "div");
                            __builder4.AddAttribute(787, "class", "row");
                            __builder4.AddAttribute(788, "style", "margin-top: 20px;");
                            __builder4.OpenElement(789, "div");
                            __builder4.AddAttribute(790, "class", "col-md");
                            __builder4.OpenElement(791, "div");
                            __builder4.AddAttribute(792, "class", "d-grid gap-2");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(793);
                            __builder4.AddComponentParameter(794, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Secondary));
                            __builder4.AddComponentParameter(795, "Text", "Cancel");
                            // Cancel only calls HideAsync on `_deleteFeedbackItemModal`. The
                            // selected item and the delete-story flag keep their values.
                            __builder4.AddComponentParameter(796, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _deleteFeedbackItemModal.HideAsync())));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                            __builder4.AddMarkupContent(797, "\r\n                            ");
                            __builder4.OpenElement(798, "div");
                            __builder4.AddAttribute(799, "class", "col-md");
                            __builder4.OpenElement(800, "div");
                            __builder4.AddAttribute(801, "class", "d-grid gap-2");
                            __builder4.OpenComponent<global::Havit.Blazor.Components.Web.Bootstrap.HxButton>(802);
                            __builder4.AddComponentParameter(803, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor>>(global::Havit.Blazor.Components.Web.Bootstrap.ThemeColor.Danger));
                            __builder4.AddComponentParameter(804, "Text", "Delete");
                            // Delete calls `DeleteFeedbackItem`. The page re-renders once that
                            // handler's task completes.
                            __builder4.AddComponentParameter(805, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DeleteFeedbackItem)));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                            __builder4.CloseElement();
                        }
                        ));
                        // `_deleteFeedbackItemModal` is what Cancel hides. It is set once the
                        // modal has rendered.
                        __builder3.AddComponentReferenceCapture(806, (__value) => {
                            _deleteFeedbackItemModal = (global::Havit.Blazor.Components.Web.Bootstrap.HxModal)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(807, "\r\n                ");
                        // The sprint review delete modal receives `_model.Id` and calls
                        // `SprintReviewDeleted` through its callback. The Delete button in the
                        // details header opens it through `_deleteSprintReviewModal`.
                        __builder3.OpenComponent<DeleteSprintReviewModal>(808);
                        __builder3.AddComponentParameter(809, "SprintReviewDeleted", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, SprintReviewDeleted)));
                        __builder3.AddComponentParameter(810, "Id", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(_model.Id));
                        __builder3.AddComponentReferenceCapture(811, (__value) => {
                            _deleteSprintReviewModal = (DeleteSprintReviewModal)__value;
                        }
                        );
                        __builder3.CloseComponent();
                    }
                    else
                    {
                        // Until `_model` is set, only this loader with "Loading sprint review..."
                        // is shown.
                        __builder3.OpenComponent<global::Telerik.Blazor.Components.TelerikLoaderContainer>(812);
                        __builder3.AddComponentParameter(813, "Text", "Loading sprint review...");
                        __builder3.CloseComponent();
                    }
                }
                ));
                // Users who fail the "Company User" policy see none of the page. They get
                // RedirectTo with Url "/" instead.
                __builder2.AddAttribute(814, "NotAuthorized", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((authContext) => (__builder3) => {
                    __builder3.OpenComponent<global::QuareVex.Client.Components.Generic.RedirectTo>(815);
                    __builder3.AddComponentParameter(816, "Url", "/");
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
