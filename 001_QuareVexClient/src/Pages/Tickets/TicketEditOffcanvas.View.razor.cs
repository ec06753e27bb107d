/*
 * Renders the ticket edit offcanvas directly through RenderTreeBuilder. An authorization gate
 * wraps a Havit offcanvas whose header, body and footer come from the Render* methods, followed by
 * the story offcanvases and delete modals it drives. The body is one EditForm holding a tab panel
 * of Details, Stories, Comments, Files, Billables and History. The comment and billable tabs nest
 * their own EditForms over _commentModel and _billableModel. Inputs write straight into those
 * models through ValueChanged callbacks, and buttons call handlers defined elsewhere in this
 * partial class. Sequence numbers are fixed literals, so Blazor's diff can match frames from one
 * render to the next.
 */
using System.Linq.Expressions;
using System.Security.Claims;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Tickets;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Tickets
{
    public partial class TicketEditOffcanvas : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// The authorized view holds only the offcanvas. The story offcanvases and the three modals
        /// are emitted on the root builder, outside AuthorizeView. They are therefore rendered, and
        /// their references captured, whatever the authorization outcome. That is why
        /// _commentDeleteModal, _deleteFileModal and _slackShareModal are available to any handler
        /// once the first render has run.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<AuthorizeView>(2);
                // Only users satisfying the "Company User" policy get the editor. Everyone else
                // falls to the NotAuthorized fragment below, which renders no part of the ticket
                // UI.
                layout.AddComponentParameter(3, "Policy", "Company User");
                layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorized =>
                {
                    // The second rule hides the column header row of any Telerik grid carrying the
                    // no-headers-grid class; the billables grid sets that class. The first rule
                    // sets the font inside Telerik editor content. Both rules ship with every
                    // authorized render, because the block sits inside the Authorized fragment.
                    authorized.AddMarkupContent(5, "<style>\n    .TicketEditOffcanvas div.k-editor-content div.k-content {\n        font-family: 'Figtree', sans-serif !important;\n    }\n\n    .no-headers-grid .k-grid-header {\n        display: none;\n    }\n\n</style>\n");
                    authorized.OpenComponent<HxOffcanvas>(6);
                    authorized.AddComponentParameter(7, "HeaderCssClass", "ticket-header");
                    authorized.AddComponentParameter(8, "Size", OffcanvasSize.Large);
                    // A static backdrop stops clicks outside the panel from closing it.
                    // ShowCloseButton false removes the header's close control. Together they
                    // leave the footer's Cancel, Save and Delete handlers as the ways out of the
                    // panel.
                    authorized.AddComponentParameter(9, "Backdrop", OffcanvasBackdrop.Static);
                    authorized.AddComponentParameter(10, "ShowCloseButton", false);
                    // Every EventCallback here is created with this as its receiver. When
                    // OffCanvasShown (or any other handler in this method set) completes, this
                    // component re-renders, so state changed inside a handler appears without an
                    // explicit StateHasChanged.
                    authorized.AddComponentParameter(11, "OnShown", EventCallback.Factory.Create(this, OffCanvasShown));
                    authorized.AddAttribute(12, "HeaderTemplate", (RenderFragment)RenderHeader);
                    // Body and footer frames are numbered 84–811 and 813–842, which is why these
                    // template attributes jump to 83 and 812. Each fragment gets its own builder,
                    // so a new frame only needs a number unused among its siblings and constant
                    // across renders. authContext is captured here so the tabs can check claims
                    // without another auth lookup.
                    authorized.AddAttribute(83, "BodyTemplate", (RenderFragment)(body => RenderBody(body, authContext)));
                    authorized.AddAttribute(812, "FooterTemplate", (RenderFragment)RenderFooter);
                    // _offcanvas is handed to _storyEditOffcanvas.AddEditAsync from the Stories
                    // tab. It is set only after this frame has rendered at least once, which the
                    // tab's buttons cannot precede.
                    authorized.AddComponentReferenceCapture(843, reference => _offcanvas = (HxOffcanvas)reference);
                    authorized.CloseComponent();
                }));
                layout.AddAttribute(844, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorized =>
                {
                    notAuthorized.OpenComponent<RedirectTo>(845);
                    // Users who fail the policy get a RedirectTo component with "/" in place of
                    // the panel.
                    notAuthorized.AddComponentParameter(846, "Url", "/");
                    notAuthorized.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();

            // CanOpenStories gates both these offcanvases and the Stories tab in RenderBody. When
            // it is false, _storyEditOffcanvas and _attachStoryEditOffcanvas are never captured.
            // The buttons and row clicks that call them are then absent too, and the two checks
            // must stay in step.
            if (CanOpenStories)
            {
                builder.OpenComponent<StoryboardStoryEditOffcanvas>(847);
                // Saving a story and deleting one both rerun LoadStories; one passes the saved
                // model and the other the deleted story's id.
                builder.AddComponentParameter(848, "StorySaved", EventCallback.Factory.Create<ProjectStoryEditModel>(this, LoadStories));
                builder.AddComponentParameter(849, "StoryDeleted", EventCallback.Factory.Create<string>(this, LoadStories));
                builder.AddComponentReferenceCapture(850, reference => _storyEditOffcanvas = (StoryboardStoryEditOffcanvas)reference);
                builder.CloseComponent();
                builder.AddMarkupContent(851, "\n");
                builder.OpenComponent<AttachStoryOffcanvas>(852);
                // When the attach panel closes, the story id it reports goes to StorySelected.
                builder.AddComponentParameter(853, "OffcanvasClosed", EventCallback.Factory.Create<string>(this, storyId => StorySelected(storyId)));
                builder.AddComponentReferenceCapture(854, reference => _attachStoryEditOffcanvas = (AttachStoryOffcanvas)reference);
                builder.CloseComponent();
            }

            builder.OpenComponent<TicketCommentDeleteModal>(855);
            // After the modal confirms a delete, comments reload for the current ticket. The ?.
            // passes a null id rather than throwing if _ticketModel has been cleared in the
            // meantime.
            builder.AddComponentParameter(856, "CommentDeleted", EventCallback.Factory.Create(this, (Func<object, Task>)(_ => LoadTicketComments(_ticketModel?.Id))));
            builder.AddComponentReferenceCapture(857, reference => _commentDeleteModal = (TicketCommentDeleteModal)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(858, "\n");
            builder.OpenComponent<TicketFileDeleteModal>(859);
            // Same pattern as comments: a confirmed file delete reloads the file list for the
            // current ticket id, or for null if no ticket is loaded.
            builder.AddComponentParameter(860, "FileDeleted", EventCallback.Factory.Create(this, () => LoadTicketFiles(_ticketModel?.Id)));
            builder.AddComponentReferenceCapture(861, reference => _deleteFileModal = (TicketFileDeleteModal)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(862, "\n");
            // The Slack modal takes no callback parameters, so it reports nothing back to this
            // component; only its reference is captured.
            builder.OpenComponent<ShareToSlackModal>(863);
            builder.AddComponentReferenceCapture(864, reference => _slackShareModal = (ShareToSlackModal)reference);
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws nothing until _ticketModel is loaded. A saved ticket gets a top row with its
        /// number floated left and the star floated right, then the title, the created-by line and
        /// the copy/share icons. A new ticket gets only the title with the star beside it. The
        /// clearfix divs make later content start below both floats.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder header)
        {
            if (_ticketModel == null)
            {
                return;
            }

            header.OpenElement(13, "div");
            header.AddAttribute(14, "style", "display:block;");
            header.AddAttribute(15, "class", "w-100");
            if (!IsNew)
            {
                header.OpenElement(16, "div");
                header.AddAttribute(17, "class", "w-100");
                header.OpenElement(18, "div");
                header.AddAttribute(19, "class", "text-muted small");
                header.AddAttribute(20, "style", "float:left");
                header.AddContent(21, _ticketModel.TicketNumber);
                header.CloseElement();
                header.AddMarkupContent(22, "\n");
                // RenderStarToggle uses sequence numbers 23–31 in both branches. That is valid
                // because only one branch runs per render, so the numbers never appear twice in
                // one frame list.
                RenderStarToggle(header);
                header.CloseElement();
                header.AddMarkupContent(32, "\n<div class=\"clearfix\"></div>\n");
                header.OpenElement(33, "h5");
                header.AddAttribute(34, "class", "mb-0");
                header.AddContent(35, Title);
                header.AddMarkupContent(36, " &nbsp;\n");
                header.CloseElement();
            }
            else
            {
                header.OpenElement(37, "h5");
                header.AddAttribute(38, "class", "mb-0");
                header.OpenElement(39, "div");
                header.AddAttribute(40, "style", "float:left");
                header.AddContent(41, Title);
                header.CloseElement();
                header.AddMarkupContent(42, "\n");
                RenderStarToggle(header);
                header.CloseElement();
                header.AddMarkupContent(52, "\n<div class=\"clearfix\"></div>");
            }

            if (!IsNew)
            {
                header.OpenElement(53, "span");
                header.AddAttribute(54, "class", "text-muted small");
                // DateCreatedUtc.Value throws if the date is null, so every ticket for which IsNew
                // is false must arrive with it set. Only the month/day/year part is shown.
                header.AddContent(55, "Created by " + _ticketModel.CreatedByName + " on " + _ticketModel.DateCreatedUtc.Value.ToString("MM/dd/yyyy"));
                header.CloseElement();

                header.OpenComponent<HxTooltip>(56);
                header.AddComponentParameter(57, "Text", "Copy Ticket Link");
                header.AddAttribute(58, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenElement(59, "svg");
                    tooltip.AddAttribute(60, "style", "cursor:pointer;");
                    // The click handler is attached to the svg element itself. Because the
                    // callback's receiver is this, the panel re-renders after CopyTicketUrlAsync
                    // finishes.
                    tooltip.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => CopyTicketUrlAsync()));
                    tooltip.AddAttribute(62, "xmlns", "http://www.w3.org/2000/svg");
                    tooltip.AddAttribute(63, "width", "20");
                    tooltip.AddAttribute(64, "height", "20");
                    tooltip.AddAttribute(65, "fill", "currentColor");
                    tooltip.AddAttribute(66, "class", "bi bi-link-45deg ms-2");
                    tooltip.AddAttribute(67, "viewBox", "0 0 16 16");
                    tooltip.AddMarkupContent(68, "<path d=\"M4.715 6.542 3.343 7.914a3 3 0 1 0 4.243 4.243l1.828-1.829A3 3 0 0 0 8.586 5.5L8 6.086a1 1 0 0 0-.154.199 2 2 0 0 1 .861 3.337L6.88 11.45a2 2 0 1 1-2.83-2.83l.793-.792a4 4 0 0 1-.128-1.287z\"></path>\n<path d=\"M6.586 4.672A3 3 0 0 0 7.414 9.5l.775-.776a2 2 0 0 1-.896-3.346L9.12 3.55a2 2 0 1 1 2.83 2.83l-.793.792c.112.42.155.855.128 1.287l1.372-1.372a3 3 0 1 0-4.243-4.243z\"></path>");
                    tooltip.CloseElement();
                }));
                header.CloseComponent();
                header.AddMarkupContent(69, "\n");

                header.OpenComponent<HxTooltip>(70);
                header.AddComponentParameter(71, "Text", "Share Link");
                header.AddAttribute(72, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenElement(73, "svg");
                    tooltip.AddAttribute(74, "style", "cursor:pointer;");
                    // Same wiring as the copy icon, calling ShareTicketUrlAsync instead. Only the
                    // box-arrow icon class and the taller viewBox differ.
                    tooltip.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ShareTicketUrlAsync()));
                    tooltip.AddAttribute(76, "xmlns", "http://www.w3.org/2000/svg");
                    tooltip.AddAttribute(77, "width", "20");
                    tooltip.AddAttribute(78, "height", "20");
                    tooltip.AddAttribute(79, "fill", "currentColor");
                    tooltip.AddAttribute(80, "class", "bi bi-box-arrow-up-right ms-1");
                    tooltip.AddAttribute(81, "viewBox", "0 0 16 20");
                    tooltip.AddMarkupContent(82, "<path fill-rule=\"evenodd\" d=\"M8.636 3.5a.5.5 0 0 0-.5-.5H1.5A1.5 1.5 0 0 0 0 4.5v10A1.5 1.5 0 0 0 1.5 16h10a1.5 1.5 0 0 0 1.5-1.5V7.864a.5.5 0 0 0-1 0V14.5a.5.5 0 0 1-.5.5h-10a.5.5 0 0 1-.5-.5v-10a.5.5 0 0 1 .5-.5h6.636a.5.5 0 0 0 .5-.5\"></path>\n<path fill-rule=\"evenodd\" d=\"M16 .5a.5.5 0 0 0-.5-.5h-5a.5.5 0 0 0 0 1h3.793L6.146 9.146a.5.5 0 1 0 .708.708L15 1.707V5.5a.5.5 0 0 0 1 0z\"></path>");
                    tooltip.CloseElement();
                }));
                header.CloseComponent();
            }

            header.CloseElement();
        }

        /// <summary>
        /// Reads _ticketModel.IsStarred without a null check, so it may only be called after the
        /// guard at the top of RenderHeader. A starred ticket shows the filled star and any other
        /// ticket the outline. OnStarClick handles the click.
        /// </summary>
        private void RenderStarToggle(RenderTreeBuilder header)
        {
            header.OpenElement(23, "div");
            header.AddAttribute(24, "style", "float:right;");
            header.OpenElement(25, "span");
            // stopPropagation on the wrapping span keeps a click on the star from bubbling to the
            // elements around the header.
            header.AddEventStopPropagationAttribute(26, "onclick", true);
            header.OpenComponent<HxIcon>(27);
            header.AddComponentParameter(28, "Icon", _ticketModel.IsStarred ? BootstrapIcon.StarFill : BootstrapIcon.Star);
            header.AddComponentParameter(29, "style", "cursor: pointer; margin-left: 8px;");
            header.AddComponentParameter(30, "CssClass", "text-warning");
            header.AddComponentParameter(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStarClick));
            header.CloseComponent();
            header.CloseElement();
            header.CloseElement();
        }

        /// <summary>
        /// Shared by the description editor, the new-comment editor and the in-place comment
        /// editor. Content pasted from Word has its lists converted and its classes, styles, HTML
        /// comments and all attributes removed. The method is static because it reads no instance
        /// state, and its 0-based sequence numbers live in their own fragment, so they cannot clash
        /// with the caller's.
        /// </summary>
        private static void RenderPasteSettings(RenderTreeBuilder settings)
        {
            settings.OpenComponent<EditorPasteSettings>(0);
            settings.AddComponentParameter(1, "ConvertMsLists", true);
            settings.AddComponentParameter(2, "RemoveMsClasses", true);
            settings.AddComponentParameter(3, "RemoveMsStyles", true);
            settings.AddComponentParameter(4, "RemoveHtmlComments", true);
            settings.AddComponentParameter(5, "RemoveAllAttributes", true);
            settings.CloseComponent();
        }

        /// <summary>
        /// Shows a loader until the ticket and all six lookup lists named in the check are
        /// non-null. Lists not checked here, such as users and QB terms and items, rely on each
        /// select's NullDataText while null. The form is bound to the shared EditContext, not a
        /// Model, so OnValidSubmit fires only after DataAnnotationsValidator passes against that
        /// context.
        /// </summary>
        private void RenderBody(RenderTreeBuilder body, AuthenticationState authContext)
        {
            if (_ticketModel == null || _ticketSeverities == null || _ticketStatuses == null || _ticketTypes == null || _projects == null || _clients == null || _sprints == null)
            {
                body.OpenComponent<TelerikLoaderContainer>(809);
                body.AddComponentParameter(810, "Visible", true);
                body.AddComponentParameter(811, "Text", "Loading Ticket...");
                body.CloseComponent();
                return;
            }

            body.OpenElement(84, "div");
            body.OpenComponent<EditForm>(85);
            // "EditForm" is the id that the footer's HxSubmit targets through FormId. The footer
            // renders outside this form element, so without the id it could not submit the form.
            body.AddComponentParameter(86, "Id", "EditForm");
            body.AddComponentParameter(87, "EditContext", EditContext);
            body.AddComponentParameter(88, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            body.AddAttribute(89, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(90);
                form.CloseComponent();
                form.AddMarkupContent(91, "\n\n");
                form.OpenComponent<HxTabPanel>(92);
                form.AddComponentParameter(93, "NavVariant", NavVariant.Underline);
                // ActiveTabOnly renders only the selected tab's content. Components inside other
                // tabs, such as the grids, the description editor and the upload, exist only while
                // their tab is active, and so do the references captured from them.
                form.AddComponentParameter(94, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
                form.AddComponentParameter(95, "InitialActiveTabId", _persistentTabId);
                // Every tab switch is recorded in _persistentTabId, which feeds
                // InitialActiveTabId. When the panel is rebuilt, for example after the loader has
                // replaced the body during a reload, it reopens on the last tab the user chose.
                form.AddComponentParameter(96, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, tabId => { _persistentTabId = tabId; }));
                form.AddAttribute(97, "ChildContent", (RenderFragment)(tabs =>
                {
                    // The order of these calls is the order the tabs appear. When CanOpenStories
                    // is false, the Stories tab is left out entirely rather than shown disabled.
                    RenderDetailsTab(tabs);
                    if (CanOpenStories)
                    {
                        RenderStoriesTab(tabs, authContext);
                    }
                    RenderCommentsTab(tabs, authContext);
                    tabs.AddMarkupContent(474, "\n");
                    RenderFilesTab(tabs);
                    tabs.AddMarkupContent(550, "\n");
                    RenderBillablesTab(tabs, authContext);
                    tabs.AddMarkupContent(777, "\n");
                    RenderHistoryTab(tabs);
                }));
                form.CloseComponent();
            }));
            body.CloseComponent();
            body.CloseElement();
        }

        /// <summary>
        /// The Details tab sets no Enabled parameter, so it is the only tab usable while IsNew is
        /// true; the other tabs pass !IsNew.
        /// </summary>
        private void RenderDetailsTab(RenderTreeBuilder tabs)
        {
            tabs.OpenComponent<HxTab>(98);
            tabs.AddComponentParameter(99, "Title", "Details");
            tabs.AddComponentParameter(100, "Id", "details");
            tabs.AddComponentParameter(101, "ContentCssClass", "sc-tab");
            tabs.AddAttribute(102, "Content", (RenderFragment)(content =>
            {
                content.OpenComponent<HxCard>(103);
                content.AddComponentParameter(104, "CssClass", "");
                content.AddAttribute(105, "BodyTemplate", (RenderFragment)RenderDetailsFields);
                content.CloseComponent();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// Lays out the ticket's own fields in a Bootstrap row grid. A leading block lists
        /// _additionalErrors, and every input reads from and writes to _ticketModel. Column widths
        /// pair up to the 12-column grid so each row fills before the next starts.
        /// </summary>
        private void RenderDetailsFields(RenderTreeBuilder fields)
        {
            fields.OpenElement(106, "div");
            // Bootstrap shows .invalid-feedback only when it follows an .is-invalid sibling. This
            // empty marker div makes the error block below always visible whenever it has content.
            fields.AddMarkupContent(107, "<div class=\"is-invalid\"></div>\n");
            fields.OpenElement(108, "div");
            fields.AddAttribute(109, "class", "invalid-feedback");
            // _additionalErrors must be non-null, since it is enumerated without a check. Each
            // string becomes its own line. An empty list leaves the block empty, so nothing shows.
            foreach (string error in _additionalErrors)
            {
                fields.OpenElement(110, "div");
                fields.AddContent(111, error);
                fields.CloseElement();
            }
            fields.CloseElement();
            fields.CloseElement();
            fields.AddMarkupContent(112, "\n");

            fields.OpenElement(113, "div");
            fields.AddAttribute(114, "class", "row gy-2");

            fields.OpenElement(115, "div");
            fields.AddAttribute(116, "class", "col-md-12");
            fields.OpenComponent<HxInputText>(117);
            fields.AddComponentParameter(118, "Label", "Name");
            fields.AddComponentParameter(119, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(120, "ValidationMessageMode", ValidationMessageMode.Regular);
            fields.AddComponentParameter(121, "Value", _ticketModel.Name);
            // Each input binds Value, ValueChanged and ValueExpression explicitly, the three parts
            // that @bind-Value would produce. ValueExpression tells the EditContext which model
            // field the input edits, so validation messages for _ticketModel.Name attach to this
            // input.
            fields.AddComponentParameter(122, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.Name = value; }));
            fields.AddComponentParameter(123, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.Name));
            fields.AddComponentReferenceCapture(124, reference => _ticketNameInput = (HxInputText)reference);
            fields.CloseComponent();
            fields.AddMarkupContent(125, "\n");
            fields.AddMarkupContent(126, "<span class=\"text-muted small\">The name should be short and descriptive (i.e. 'I can't login to the application')</span>");
            fields.CloseElement();
            fields.AddMarkupContent(127, "\n\n");

            fields.OpenElement(128, "div");
            fields.AddAttribute(129, "class", "col-md-12");
            fields.AddMarkupContent(130, "<label class=\"small text-muted mb-2\">Description</label>\n");
            fields.OpenComponent<TelerikEditor>(131);
            fields.AddComponentParameter(132, "EditMode", EditorEditMode.Div);
            fields.AddComponentParameter(133, "Height", "450px");
            fields.AddComponentParameter(134, "Value", _ticketModel.Description);
            // The editor writes its HTML into _ticketModel.Description on every change. Paste
            // cleanup comes from RenderPasteSettings, passed as EditorSettings.
            fields.AddComponentParameter(135, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.Description = value; }));
            fields.AddComponentParameter(136, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.Description));
            fields.AddAttribute(137, "EditorSettings", (RenderFragment)RenderPasteSettings);
            fields.AddComponentReferenceCapture(144, reference => _editor = (TelerikEditor)reference);
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(145, "\n\n");

            fields.OpenElement(146, "div");
            fields.AddAttribute(147, "class", "col-md-12");
            fields.AddMarkupContent(148, "<label class=\"form-label text-muted small\">Client</label>\n");
            // Filterable adds a search box to the 400px popup. ValueField and TextField name
            // DropdownItem's Value and Name properties.
            fields.OpenComponent<TelerikDropDownList<DropdownItem, string>>(149);
            fields.AddComponentParameter(150, "Data", _clients);
            fields.AddComponentParameter(151, "ValueField", "Value");
            fields.AddComponentParameter(152, "TextField", "Name");
            fields.AddComponentParameter(153, "Filterable", true);
            fields.AddComponentParameter(154, "Width", "100%");
            fields.AddComponentParameter(155, "Value", _ticketModel.ClientId);
            fields.AddComponentParameter(156, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.ClientId));
            fields.AddComponentParameter(157, "FilterPlaceholder", "Filter Clients...");
            fields.AddComponentParameter(158, "DefaultText", "Select...");
            // Unlike the other inputs, a client pick goes through ClientChanged instead of a
            // direct assignment. The list displays _ticketModel.ClientId, so the new choice
            // appears only once ClientChanged stores it.
            fields.AddComponentParameter(159, "ValueChanged", EventCallback.Factory.Create<string>(this, async value => await ClientChanged(value)));
            fields.AddAttribute(160, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(161);
                settings.AddComponentParameter(162, "Height", "400px");
                settings.CloseComponent();
            }));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(163, "\n");

            fields.OpenElement(164, "div");
            fields.AddAttribute(165, "class", "col-md-8");
            fields.OpenComponent<HxSelect<string, DropdownItem>>(166);
            fields.AddComponentParameter(167, "Label", "Project");
            fields.AddComponentParameter(168, "Data", _projects);
            // AutoSort false keeps _projects in the order it was supplied. Nullable with NullText
            // lets the user choose no project, which stores null in ProjectId.
            fields.AddComponentParameter(169, "AutoSort", false);
            fields.AddComponentParameter(170, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            fields.AddComponentParameter(171, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            fields.AddComponentParameter(172, "Nullable", true);
            fields.AddComponentParameter(173, "NullText", "Select...");
            fields.AddComponentParameter(174, "NullDataText", "Loading...");
            // The same _projectSelectorEnabled flag also gates the Sprint select, so Project and
            // Sprint always enable and disable together.
            fields.AddComponentParameter(175, "Enabled", _projectSelectorEnabled);
            fields.AddComponentParameter(176, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(177, "ValidationMessageMode", ValidationMessageMode.Regular);
            fields.AddComponentParameter(178, "Value", _ticketModel.ProjectId);
            fields.AddComponentParameter(179, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.ProjectId = value; }));
            fields.AddComponentParameter(180, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.ProjectId));
            fields.CloseComponent();
            fields.CloseElement();
            // The empty col-md-4 completes the row (8 + 4 = 12 columns). Sprint and Type then form
            // the next 6 + 6 row, and Status and Assigned To the one after.
            fields.AddMarkupContent(181, "\n<div class=\"col-md-4\"></div>\n");

            fields.OpenElement(182, "div");
            fields.AddAttribute(183, "class", "col-md-6");
            fields.OpenComponent<HxSelect<string, DropdownItem>>(184);
            fields.AddComponentParameter(185, "Label", "Sprint");
            fields.AddComponentParameter(186, "Data", _sprints);
            fields.AddComponentParameter(187, "AutoSort", false);
            fields.AddComponentParameter(188, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            fields.AddComponentParameter(189, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            fields.AddComponentParameter(190, "Nullable", true);
            fields.AddComponentParameter(191, "NullText", "Select...");
            fields.AddComponentParameter(192, "NullDataText", "Loading...");
            fields.AddComponentParameter(193, "Enabled", _projectSelectorEnabled);
            fields.AddComponentParameter(194, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(195, "Value", _ticketModel.SprintId);
            fields.AddComponentParameter(196, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.SprintId = value; }));
            fields.AddComponentParameter(197, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.SprintId));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(198, "\n");

            fields.OpenElement(199, "div");
            fields.AddAttribute(200, "class", "col-md-6");
            fields.OpenComponent<HxSelect<string, TicketType>>(201);
            fields.AddComponentParameter(202, "Label", "Type");
            fields.AddComponentParameter(203, "Data", _ticketTypes);
            fields.AddComponentParameter(204, "AutoSort", false);
            fields.AddComponentParameter(205, "TextSelector", (Func<TicketType, string>)(p => p.Name));
            fields.AddComponentParameter(206, "ValueSelector", (Func<TicketType, string>)(p => p.Id));
            fields.AddComponentParameter(207, "Nullable", true);
            fields.AddComponentParameter(208, "NullText", "Select...");
            fields.AddComponentParameter(209, "NullDataText", "Loading...");
            fields.AddComponentParameter(210, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(211, "ValidationMessageMode", ValidationMessageMode.Regular);
            fields.AddComponentParameter(212, "Value", _ticketModel.TypeId);
            fields.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.TypeId = value; }));
            fields.AddComponentParameter(214, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.TypeId));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(215, "\n");

            fields.OpenElement(216, "div");
            fields.AddAttribute(217, "class", "col-md-6");
            fields.OpenComponent<HxSelect<string, TicketStatus>>(218);
            fields.AddComponentParameter(219, "Label", "Status");
            fields.AddComponentParameter(220, "Data", _ticketStatuses);
            fields.AddComponentParameter(221, "AutoSort", false);
            fields.AddComponentParameter(222, "TextSelector", (Func<TicketStatus, string>)(p => p.Name));
            fields.AddComponentParameter(223, "ValueSelector", (Func<TicketStatus, string>)(p => p.Id));
            fields.AddComponentParameter(224, "Nullable", true);
            fields.AddComponentParameter(225, "NullText", "Select...");
            fields.AddComponentParameter(226, "NullDataText", "Loading...");
            fields.AddComponentParameter(227, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(228, "Value", _ticketModel.StatusId);
            fields.AddComponentParameter(229, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.StatusId = value; }));
            fields.AddComponentParameter(230, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.StatusId));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(231, "\n\n");

            fields.OpenElement(232, "div");
            fields.AddAttribute(233, "class", "col-md-6");
            fields.OpenComponent<HxSelect<string, DropdownItem>>(234);
            fields.AddComponentParameter(235, "Label", "Assigned To");
            // _agilxUsers is not part of the loading check in RenderBody. While it is null, the
            // select shows "Loading..." instead of options.
            fields.AddComponentParameter(236, "Data", _agilxUsers);
            fields.AddComponentParameter(237, "AutoSort", false);
            fields.AddComponentParameter(238, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            fields.AddComponentParameter(239, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            fields.AddComponentParameter(240, "Nullable", true);
            fields.AddComponentParameter(241, "NullText", "Select...");
            fields.AddComponentParameter(242, "NullDataText", "Loading...");
            fields.AddComponentParameter(243, "LabelCssClass", "text-muted small");
            fields.AddComponentParameter(244, "Value", _ticketModel.AssignedToId);
            fields.AddComponentParameter(245, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _ticketModel.AssignedToId = value; }));
            fields.AddComponentParameter(246, "ValueExpression", (Expression<Func<string>>)(() => _ticketModel.AssignedToId));
            fields.CloseComponent();
            fields.CloseElement();
            fields.AddMarkupContent(247, "\n\n");

            fields.OpenElement(248, "div");
            fields.AddAttribute(249, "class", "col-md-12");
            fields.AddMarkupContent(250, "<label class=\"text-muted small\" style=\"margin-bottom: 8px;\">Users Receiving Notifications</label>\n");
            fields.OpenComponent<TelerikMultiSelect<DropdownItem, string>>(251);
            fields.AddComponentParameter(252, "Data", _companyAndClientUsers);
            fields.AddComponentParameter(253, "ValueField", "Value");
            fields.AddComponentParameter(254, "TextField", "Name");
            fields.AddComponentParameter(255, "Placeholder", "Select Users...");
            fields.AddComponentParameter(256, "Value", _ticketModel.WatcherUserIds);
            // Each change assigns the whole list of selected user ids to WatcherUserIds. Choices
            // come from _companyAndClientUsers and are matched by their Value.
            fields.AddComponentParameter(257, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => { _ticketModel.WatcherUserIds = value; }));
            fields.AddComponentParameter(258, "ValueExpression", (Expression<Func<List<string>>>)(() => _ticketModel.WatcherUserIds));
            fields.CloseComponent();
            fields.CloseElement();

            fields.CloseElement();
        }

        /// <summary>
        /// Lists the stories linked to this ticket and offers to create or attach more. The grid
        /// loads through ReadStories. Clicking a row opens the story editor, and the small X in
        /// each row unlinks that story. The tab is disabled while the ticket is new.
        /// </summary>
        private void RenderStoriesTab(RenderTreeBuilder tabs, AuthenticationState authContext)
        {
            tabs.OpenComponent<HxTab>(259);
            tabs.AddComponentParameter(260, "Title", "Stories");
            tabs.AddComponentParameter(261, "Id", "stories");
            tabs.AddComponentParameter(262, "ContentCssClass", "sc-tab");
            tabs.AddComponentParameter(263, "Enabled", !IsNew);
            tabs.AddAttribute(264, "Content", (RenderFragment)(content =>
            {
                // Without the "Permissions.ProjectStories.Create" claim value, the whole tab body
                // renders empty, not just the two buttons. Such users see neither the grid nor the
                // remove links.
                if (!authContext.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.ProjectStories.Create" }))
                {
                    return;
                }

                content.OpenElement(265, "div");
                content.AddAttribute(266, "class", "mb-1 d-flex");
                content.OpenElement(267, "div");
                content.AddAttribute(268, "class", "me-2");
                content.OpenComponent<HxButton>(269);
                // New Story passes the ticket id, this offcanvas and the ticket's current
                // SprintId, with every other argument null.
                content.AddComponentParameter(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _storyEditOffcanvas.AddEditAsync(null, null, null, _ticketModel.Id, _offcanvas, _ticketModel.SprintId, null, null, null, null, null)));
                content.AddComponentParameter(271, "Color", ThemeColor.Primary);
                content.AddComponentParameter(272, "Size", ButtonSize.Small);
                content.AddAttribute(273, "ChildContent", (RenderFragment)(button => button.AddContent(274, "New Story")));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(275, "\n");
                content.OpenElement(276, "div");
                content.OpenComponent<HxButton>(277);
                // Attach Story opens the picker for this ticket. The id it reports on close
                // reaches StorySelected through the OffcanvasClosed callback in BuildRenderTree.
                content.AddComponentParameter(278, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _attachStoryEditOffcanvas.ShowAsync(_ticketModel.Id)));
                content.AddComponentParameter(279, "Color", ThemeColor.Secondary);
                content.AddComponentParameter(280, "Size", ButtonSize.Small);
                content.AddAttribute(281, "ChildContent", (RenderFragment)(button => button.AddContent(282, "Attach Story")));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();

                content.OpenComponent<TelerikGrid<ProjectPowerTableGridViewModel>>(283);
                content.AddComponentParameter(284, "Class", "grid-selectable");
                content.AddComponentParameter(285, "Sortable", false);
                content.AddComponentParameter(286, "Pageable", false);
                content.AddComponentParameter(287, "Groupable", false);
                content.AddComponentParameter(288, "PageSize", 25);
                // Rows come from the ReadStories handler rather than a Data list. Sorting, paging,
                // grouping, reordering and filtering are all turned off.
                content.AddComponentParameter(289, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadStories));
                content.AddComponentParameter(290, "Reorderable", false);
                content.AddComponentParameter(291, "SelectionMode", GridSelectionMode.Single);
                content.AddComponentParameter(292, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, async args =>
                {
                    // A row click opens the clicked story by its StoryId. Unlike New Story, it
                    // passes no sprint id.
                    await _storyEditOffcanvas.AddEditAsync(null, ((ProjectPowerTableGridViewModel)args.Item).StoryId, null, _ticketModel.Id, _offcanvas, null, null, null, null, null, null);
                }));
                content.AddComponentParameter(293, "FilterMode", GridFilterMode.None);
                content.AddAttribute(294, "GridColumns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(295);
                    columns.AddComponentParameter(296, "Title", "Title");
                    columns.AddAttribute(297, "Template", (RenderFragment<object>)(storyNameColumnContext =>
                    {
                        // A fresh template object is built for every cell with the row item. The
                        // fragment it returns renders the story name.
                        var template = new StoryNameColumnTemplate { storyNameColumnContext = storyNameColumnContext };
                        return template.Render;
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(301, "\n");

                    columns.OpenComponent<GridColumn>(302);
                    columns.AddComponentParameter(303, "Title", "Status");
                    columns.AddComponentParameter(304, "TextAlign", ColumnTextAlign.Center);
                    columns.AddComponentParameter(305, "Width", "140px");
                    columns.AddComponentParameter(306, "HeaderClass", "sc-head-center");
                    columns.AddAttribute(307, "Template", (RenderFragment<object>)(statusColumnContext =>
                    {
                        var template = new StatusColumnTemplate { statusColumnContext = statusColumnContext };
                        return template.Render;
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(339, "\n");

                    columns.OpenComponent<GridColumn>(340);
                    columns.AddComponentParameter(341, "Width", "50px");
                    // The action column has no title. Its template receives the row item as
                    // actionColumnContext and renders only the remove icon.
                    columns.AddAttribute(342, "Template", (RenderFragment<object>)(actionColumnContext => action =>
                    {
                        action.OpenComponent<HxTooltip>(343);
                        action.AddComponentParameter(344, "Text", "Remove Link");
                        action.AddAttribute(345, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenElement(346, "div");
                            // stopPropagation on the wrapper keeps a click on the X from also
                            // reaching the grid's OnRowClick. Without it, removing a link would
                            // open the story editor as well.
                            tooltip.AddEventStopPropagationAttribute(347, "onclick", true);
                            tooltip.OpenComponent<HxIcon>(348);
                            tooltip.AddComponentParameter(349, "Icon", BootstrapIcon.XLg);
                            tooltip.AddComponentParameter(350, "style", "cursor: pointer");
                            // Only the row's StoryId is passed to RemoveAttachedStory; the grid
                            // itself is not refreshed here.
                            tooltip.AddComponentParameter(351, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => RemoveAttachedStory((actionColumnContext as ProjectPowerTableGridViewModel).StoryId)));
                            tooltip.CloseComponent();
                            tooltip.CloseElement();
                        }));
                        action.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                content.AddComponentReferenceCapture(352, reference => _grid = (TelerikGrid<ProjectPowerTableGridViewModel>)reference);
                content.CloseComponent();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// Shows an add-comment accordion above the ticket's comments as cards. The title counts
        /// the comments, so three comments give "Comments (3)" and a null list gives "Comments
        /// (0)". The tab is disabled while the ticket is new.
        /// </summary>
        private void RenderCommentsTab(RenderTreeBuilder tabs, AuthenticationState authContext)
        {
            tabs.OpenComponent<HxTab>(353);
            tabs.AddComponentParameter(354, "Title", "Comments (" + (_comments != null ? _comments.Count.ToString() : "0") + ")");
            tabs.AddComponentParameter(355, "Id", "comments");
            tabs.AddComponentParameter(356, "ContentCssClass", "sc-tab");
            tabs.AddComponentParameter(357, "Enabled", !IsNew);
            tabs.AddAttribute(358, "Content", (RenderFragment)(content =>
            {
                content.OpenElement(359, "div");
                content.OpenElement(360, "div");
                content.OpenComponent<HxAccordion>(361);
                // StayOpen lets the accordion item stay expanded independently; with a single item
                // it mainly leaves the add form open after use.
                content.AddComponentParameter(362, "StayOpen", true);
                content.AddAttribute(363, "ChildContent", (RenderFragment)(accordion =>
                {
                    accordion.OpenComponent<HxAccordionItem>(364);
                    accordion.AddComponentParameter(365, "CssClass", "");
                    accordion.AddAttribute(366, "HeaderTemplate", (RenderFragment)(itemHeader => itemHeader.AddMarkupContent(367, "<span class=\"small\">Add Comment</span>")));
                    accordion.AddAttribute(368, "BodyTemplate", (RenderFragment)RenderAddCommentForm);
                    accordion.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(411, "\n");

                content.OpenElement(412, "div");
                content.AddAttribute(413, "class", "row");
                content.AddAttribute(414, "style", "margin-top: 8px;");
                content.OpenElement(415, "div");
                content.AddAttribute(416, "class", "col-md");
                if (_comments != null && _comments.Count > 0)
                {
                    // Comments are shown oldest first. OrderBy on a nullable CreatedOn puts
                    // comments with no time before all dated ones.
                    foreach (var comment in _comments.OrderBy(m => m.CreatedOn))
                    {
                        content.OpenComponent<HxCard>(417);
                        content.AddComponentParameter(418, "CssClass", "bg-body-secondary");
                        content.AddComponentParameter(419, "style", "margin-top: 8px;");
                        // C# gives each foreach iteration its own comment variable, so each card's
                        // fragment renders and acts on its own comment. Sequence 417 repeats per
                        // iteration, which Blazor accepts for looped frames.
                        content.AddAttribute(420, "BodyTemplate", (RenderFragment)(card => RenderComment(card, comment, authContext)));
                        content.CloseComponent();
                    }
                }
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// The form's id "addComment" is what the HxSubmit below targets through FormId. Validation
        /// here runs over _commentModel alone, independent of the ticket's EditContext. SaveComment
        /// runs only when DataAnnotationsValidator finds no errors.
        /// </summary>
        private void RenderAddCommentForm(RenderTreeBuilder itemBody)
        {
            itemBody.OpenComponent<EditForm>(369);
            itemBody.AddComponentParameter(370, "id", "addComment");
            itemBody.AddComponentParameter(371, "Model", _commentModel);
            itemBody.AddComponentParameter(372, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveComment));
            itemBody.AddAttribute(373, "ChildContent", (RenderFragment<EditContext>)(commentContext => form =>
            {
                form.OpenElement(374, "div");
                form.AddAttribute(375, "class", "row gy-1");
                form.OpenElement(376, "div");
                form.AddAttribute(377, "class", "col-12");
                form.OpenComponent<DataAnnotationsValidator>(378);
                form.CloseComponent();
                form.AddMarkupContent(379, "\n");
                form.OpenComponent<TelerikEditor>(380);
                form.AddComponentParameter(381, "EditMode", EditorEditMode.Div);
                form.AddComponentParameter(382, "Height", "400px");
                // _storyCommentCustomTools supplies the toolbar for both comment editors, this one
                // and the in-place editor in RenderComment.
                form.AddComponentParameter(383, "Tools", _storyCommentCustomTools);
                form.AddComponentParameter(384, "Value", _commentModel.Comment);
                form.AddComponentParameter(385, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _commentModel.Comment = value; }));
                form.AddComponentParameter(386, "ValueExpression", (Expression<Func<string>>)(() => _commentModel.Comment));
                form.AddAttribute(387, "EditorSettings", (RenderFragment)RenderPasteSettings);
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(394, "\n");
                form.OpenElement(395, "div");
                form.AddAttribute(396, "class", "col-12");
                form.OpenElement(397, "div");
                form.AddAttribute(398, "class", "d-flex w-100 justify-content-between align-items-center");
                form.OpenComponent<HxSwitch>(399);
                form.AddComponentParameter(400, "Text", "Internal Comment");
                form.AddComponentParameter(401, "CssClass", "text-muted small");
                form.AddComponentParameter(402, "Value", _commentModel.IsInternal);
                form.AddComponentParameter(403, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _commentModel.IsInternal = value; }));
                // The switch writes IsInternal on _commentModel. That flag is what RenderComment
                // later marks with " - INTERNAL".
                form.AddComponentParameter(404, "ValueExpression", (Expression<Func<bool>>)(() => _commentModel.IsInternal));
                form.CloseComponent();
                form.AddMarkupContent(405, "\n");
                form.OpenComponent<HxSubmit>(406);
                form.AddComponentParameter(407, "FormId", "addComment");
                form.AddComponentParameter(408, "Color", ThemeColor.Primary);
                form.AddComponentParameter(409, "Size", ButtonSize.Small);
                form.AddComponentParameter(410, "Text", "Add Comment");
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
            }));
            itemBody.CloseComponent();
        }

        /// <summary>
        /// Renders one comment card: the author (marked internal when flagged), its local time, and
        /// edit and delete icons for the comment's own author. Below that comes either the stored
        /// HTML or an in-place editor, depending on comment.Editing.
        /// </summary>
        private void RenderComment(RenderTreeBuilder card, TicketCommentViewModel comment, AuthenticationState authContext)
        {
            card.OpenElement(421, "div");
            card.AddAttribute(422, "class", "d-flex w-100 justify-content-between");
            if (comment.IsInternal)
            {
                card.OpenElement(423, "h6");
                card.AddAttribute(424, "class", "mb-1");
                card.AddContent(425, comment.CreatedBy);
                card.AddContent(426, " ");
                card.AddMarkupContent(427, "<span class=\"text-warning\"> - INTERNAL</span>");
                card.CloseElement();
            }
            else
            {
                card.OpenElement(428, "h6");
                card.AddAttribute(429, "class", "mb-1");
                card.AddContent(430, comment.CreatedBy);
                card.CloseElement();
            }

            card.OpenElement(431, "div");
            card.OpenElement(432, "small");
            // A null CreatedOn short-circuits to null, so the time is simply left blank. Hours are
            // two-digit with AM/PM.
            card.AddContent(433, comment.CreatedOn?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
            card.CloseElement();

            // The user id is the first NameIdentifier claim. When the claim is missing, userId
            // stays null and no comment shows edit or delete icons, even one whose CreatedByUserId
            // is also null.
            var userId = authContext.User.Claims.Where(x => x.Type == ClaimTypes.NameIdentifier).Select(x => x.Value).FirstOrDefault();
            if (userId != null && userId == comment.CreatedByUserId)
            {
                card.OpenComponent<HxTooltip>(434);
                card.AddComponentParameter(435, "Text", "Delete Comment");
                card.AddAttribute(436, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(437);
                    tooltip.AddComponentParameter(438, "style", "margin-left: 4px; cursor: pointer;");
                    // The trash icon only opens the delete modal with the comment id. The list
                    // reloads through the CommentDeleted callback in BuildRenderTree once the
                    // modal reports a deletion.
                    tooltip.AddComponentParameter(439, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _commentDeleteModal.Show(comment?.Id)));
                    tooltip.AddComponentParameter(440, "Icon", BootstrapIcon.Trash);
                    tooltip.CloseComponent();
                }));
                card.CloseComponent();
                card.AddMarkupContent(441, "\n");
                card.OpenComponent<HxTooltip>(442);
                card.AddComponentParameter(443, "Text", "Edit Comment");
                card.AddAttribute(444, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(445);
                    tooltip.AddComponentParameter(446, "style", "margin-left: 4px; cursor: pointer;");
                    // The pencil hands the comment to EditComment. The card switches to the editor
                    // below whenever comment.Editing is true.
                    tooltip.AddComponentParameter(447, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditComment(comment)));
                    tooltip.AddComponentParameter(448, "Icon", BootstrapIcon.Pencil);
                    tooltip.CloseComponent();
                }));
                card.CloseComponent();
            }
            card.CloseElement();
            card.CloseElement();

            // In edit mode the editor writes straight into comment.Comment, the same object held
            // in _comments. Text typed here is therefore already in the displayed list before
            // UpdateComment runs.
            if (comment.Editing)
            {
                card.OpenComponent<TelerikEditor>(449);
                card.AddComponentParameter(450, "EditMode", EditorEditMode.Div);
                card.AddComponentParameter(451, "Height", "180px;");
                card.AddComponentParameter(452, "Tools", _storyCommentCustomTools);
                card.AddComponentParameter(453, "Value", comment.Comment);
                card.AddComponentParameter(454, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { comment.Comment = value; }));
                card.AddComponentParameter(455, "ValueExpression", (Expression<Func<string>>)(() => comment.Comment));
                card.AddAttribute(456, "EditorSettings", (RenderFragment)RenderPasteSettings);
                card.CloseComponent();
                card.AddMarkupContent(463, "\n");
                card.OpenElement(464, "div");
                card.AddAttribute(465, "class", "d-flex w-100 justify-content-end mt-1");
                card.OpenComponent<HxButton>(466);
                card.AddComponentParameter(467, "Color", ThemeColor.Primary);
                card.AddComponentParameter(468, "Size", ButtonSize.Small);
                card.AddComponentParameter(469, "Text", "Save Comment");
                // Save Comment passes the edited comment object to UpdateComment; no cancel
                // control is offered in this branch.
                card.AddComponentParameter(470, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => UpdateComment(comment)));
                card.CloseComponent();
                card.CloseElement();
            }
            else
            {
                card.OpenElement(471, "p");
                card.AddAttribute(472, "class", "small");
                // The cast to MarkupString inserts the editor's stored HTML as markup instead of
                // showing it as escaped text.
                card.AddContent(473, (MarkupString)comment.Comment);
                card.CloseElement();
            }
        }

        /// <summary>
        /// Lists the ticket's files with download and delete actions, or a hint when there are
        /// none, and always shows an uploader beneath. The title counts files the same way the
        /// comments title does. The tab is disabled while the ticket is new.
        /// </summary>
        private void RenderFilesTab(RenderTreeBuilder tabs)
        {
            tabs.OpenComponent<HxTab>(475);
            tabs.AddComponentParameter(476, "Title", "Files (" + (_ticketFiles != null ? _ticketFiles.Count.ToString() : "0") + ")");
            tabs.AddComponentParameter(477, "Id", "files");
            tabs.AddComponentParameter(478, "ContentCssClass", "sc-tab");
            tabs.AddComponentParameter(479, "Enabled", !IsNew);
            tabs.AddAttribute(480, "Content", (RenderFragment)(content =>
            {
                // The table is drawn only when the list has at least one file, which is what lets
                // RenderFileTable enumerate _ticketFiles without a null check.
                if (_ticketFiles != null && _ticketFiles.Count > 0)
                {
                    content.OpenComponent<HxCard>(481);
                    content.AddComponentParameter(482, "CssClass", "");
                    content.AddAttribute(483, "BodyTemplate", (RenderFragment)RenderFileTable);
                    content.CloseComponent();
                }
                else
                {
                    content.AddMarkupContent(529, "<span class=\"text-muted small\">There are no files associated with this ticket. Click the 'Select files...' button to add a file.</span>");
                }

                content.OpenElement(530, "div");
                content.AddAttribute(531, "class", "row");
                content.AddAttribute(532, "style", "margin-top: 8px;");
                content.OpenElement(533, "div");
                content.AddAttribute(534, "class", "col-md");
                content.AddMarkupContent(535, "<label class=\"small text-muted\">Add files to ticket</label>\n");
                content.OpenComponent<TelerikUpload>(536);
                content.AddComponentParameter(537, "SaveUrl", "/api/file/UploadSecureFile");
                content.AddComponentParameter(538, "RemoveUrl", "/api/Offers/RemoveUpc");
                // SaveField "file" is the form-field name the upload request carries to SaveUrl.
                // With Multiple false, each selection holds a single file.
                content.AddComponentParameter(539, "SaveField", "file");
                content.AddComponentParameter(540, "RemoveField", "fileToRemove");
                // MaxFileSize is in bytes: 1,024,000,000 bytes is about 977 MiB. Larger files are
                // rejected on the client before any request is sent.
                content.AddComponentParameter(541, "MaxFileSize", 1024000000L);
                content.AddComponentParameter(542, "Multiple", false);
                // The five upload events go to handlers elsewhere in this class. The footer's two
                // save buttons read _isUploading, so neither can be used while that flag is true.
                content.AddComponentParameter(543, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
                content.AddComponentParameter(544, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
                content.AddComponentParameter(545, "OnProgress", EventCallback.Factory.Create<UploadProgressEventArgs>(this, UploadOnProgress));
                content.AddComponentParameter(546, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
                content.AddComponentParameter(547, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
                content.AddComponentParameter(548, "Class", "");
                content.AddComponentReferenceCapture(549, reference => _upload = (TelerikUpload)reference);
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// Called only when _ticketFiles has at least one entry. It draws a scrolling table with a
        /// fixed header row and one row per file: date and uploader above a link, the size, then
        /// the download and delete icons.
        /// </summary>
        private void RenderFileTable(RenderTreeBuilder card)
        {
            card.OpenElement(484, "div");
            card.AddAttribute(485, "class", "row");
            card.OpenElement(486, "div");
            card.AddAttribute(487, "class", "col-md");
            card.OpenElement(488, "div");
            // Height is capped at 170px with vertical scrolling, so a long list does not stretch
            // the tab.
            card.AddAttribute(489, "style", "max-height: 170px; overflow-y: auto; overflow-x: hidden;");
            card.OpenElement(490, "table");
            card.AddAttribute(491, "class", "table table-sm table-striped");
            card.AddMarkupContent(492, "<tr><th class=\"small\">Name</th>\n<th class=\"small\" style=\"text-align: right;\">Size</th>\n<th class=\"small\" style=\"text-align: right;\"></th></tr>");
            foreach (var ticketFile in _ticketFiles)
            {
                card.OpenElement(493, "tr");
                card.AddAttribute(494, "class", "small");

                card.OpenElement(495, "td");
                card.AddAttribute(496, "style", "overflow: hidden;text-overflow: ellipsis;white-space: nowrap; max-width: 300px");
                card.OpenElement(497, "div");
                card.AddAttribute(498, "class", "small text-muted mt-1 pb-0");
                // "g" is the general short date/time pattern of the current culture. A null
                // CreatedDate leaves that part blank, before the " / " separator.
                card.AddContent(499, ticketFile.CreatedDate?.ToLocalTime().ToString("g"));
                card.AddContent(500, " / ");
                card.AddContent(501, ticketFile.AddedByName);
                card.CloseElement();
                card.AddMarkupContent(502, "\n");
                card.OpenElement(503, "a");
                // The link points at the file's own Url and opens in a new tab; the download icon
                // calls DownloadFile instead.
                card.AddAttribute(504, "href", ticketFile.Url);
                card.AddAttribute(505, "target", "_blank");
                card.AddContent(506, ticketFile.Name);
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(507, "\n");

                card.OpenElement(508, "td");
                card.AddAttribute(509, "style", "text-align: right;");
                // The size cell stays empty when FileSize has no value. Otherwise
                // FileHelper.FormatFileSize turns the byte count into display text.
                if (ticketFile.FileSize.HasValue)
                {
                    card.AddContent(510, FileHelper.FormatFileSize(ticketFile.FileSize.Value));
                }
                card.CloseElement();
                card.AddMarkupContent(511, "\n");

                card.OpenElement(512, "td");
                card.AddAttribute(513, "style", "text-align: right;");
                card.OpenComponent<HxTooltip>(514);
                card.AddComponentParameter(515, "Text", "Download / View File");
                card.AddAttribute(516, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(517);
                    tooltip.AddComponentParameter(518, "style", "margin-left: 4px; cursor: pointer;");
                    tooltip.AddComponentParameter(519, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(ticketFile.Id)));
                    tooltip.AddComponentParameter(520, "Icon", BootstrapIcon.CloudDownload);
                    tooltip.CloseComponent();
                }));
                card.CloseComponent();
                card.AddMarkupContent(521, "\n\n");
                card.OpenComponent<HxTooltip>(522);
                card.AddComponentParameter(523, "Text", "Delete File");
                card.AddAttribute(524, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(525);
                    tooltip.AddComponentParameter(526, "style", "margin-left: 4px; cursor: pointer;");
                    tooltip.AddComponentParameter(527, "Icon", BootstrapIcon.Trash);
                    // The trash icon only opens the delete modal. The list reloads through the
                    // FileDeleted callback in BuildRenderTree.
                    tooltip.AddComponentParameter(528, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteFileModal.Show(ticketFile?.Id)));
                    tooltip.CloseComponent();
                }));
                card.CloseComponent();
                card.CloseElement();

                card.CloseElement();
            }
            card.CloseElement();
            card.CloseElement();
            card.CloseElement();
            card.CloseElement();
        }

        /// <summary>
        /// Holds an add/edit billable form above a grid of the ticket's billables. The tab is
        /// enabled only for a saved ticket with a client: an existing ticket whose ClientId is null
        /// gets a disabled tab, and so does any new ticket.
        /// </summary>
        private void RenderBillablesTab(RenderTreeBuilder tabs, AuthenticationState authContext)
        {
            tabs.OpenComponent<HxTab>(551);
            tabs.AddComponentParameter(552, "Title", "Billables");
            tabs.AddComponentParameter(553, "Id", "billables");
            tabs.AddComponentParameter(554, "ContentCssClass", "sc-tab");
            tabs.AddComponentParameter(555, "Enabled", !IsNew && _ticketModel.ClientId != null);
            tabs.AddAttribute(556, "Content", (RenderFragment)(content =>
            {
                content.OpenComponent<HxCard>(557);
                content.AddAttribute(558, "HeaderTemplate", (RenderFragment)(cardHeader => cardHeader.AddContent(559, "Add Billable")));
                content.AddAttribute(560, "BodyTemplate", (RenderFragment)(cardBody => RenderBillableForm(cardBody, authContext)));
                content.CloseComponent();
                content.AddMarkupContent(718, "\n");
                content.OpenComponent<HxCard>(719);
                content.AddComponentParameter(720, "CssClass", "mt-2");
                content.AddAttribute(721, "BodyTemplate", (RenderFragment)(cardBody => RenderBillablesGrid(cardBody, authContext)));
                content.CloseComponent();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// Edits _billableModel in its own form. The form's id "billableForm" is what the submit
        /// button targets. The submit is enabled only for users with the create-billables
        /// permission. Its label reads "Add Billable" while BillableId is null, and "Save Billable"
        /// once an existing billable is loaded.
        /// </summary>
        private void RenderBillableForm(RenderTreeBuilder cardBody, AuthenticationState authContext)
        {
            cardBody.OpenComponent<EditForm>(561);
            cardBody.AddComponentParameter(562, "Model", _billableModel);
            cardBody.AddComponentParameter(563, "id", "billableForm");
            cardBody.AddComponentParameter(564, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveTicketBillable));
            cardBody.AddAttribute(565, "ChildContent", (RenderFragment<EditContext>)(billableFormContext => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(566);
                form.CloseComponent();
                form.AddMarkupContent(567, "\n");

                form.OpenElement(568, "div");
                form.AddAttribute(569, "class", "row mb-2");
                form.OpenElement(570, "div");
                form.AddAttribute(571, "class", "col-md");
                form.OpenComponent<HxInputText>(572);
                form.AddComponentParameter(573, "Label", "Memo");
                form.AddComponentParameter(574, "LabelCssClass", "small text-muted");
                form.AddComponentParameter(575, "Value", _billableModel.Name);
                form.AddComponentParameter(576, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _billableModel.Name = value; }));
                form.AddComponentParameter(577, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.Name));
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(578, "\n");

                form.OpenElement(579, "div");
                form.AddAttribute(580, "class", "row mb-2");
                form.OpenElement(581, "div");
                form.AddAttribute(582, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal?>>(583);
                // Hours take one decimal place and Rate two. Both are nullable decimals, so a
                // cleared field stores null rather than zero.
                form.AddComponentParameter(584, "Decimals", 1);
                form.AddComponentParameter(585, "Label", "Hours");
                form.AddComponentParameter(586, "style", "text-align:right;");
                form.AddComponentParameter(587, "LabelCssClass", "small text-muted");
                form.AddComponentParameter(588, "Value", _billableModel.Quantity);
                form.AddComponentParameter(589, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _billableModel.Quantity = value; }));
                form.AddComponentParameter(590, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Quantity));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(591, "\n");
                form.OpenElement(592, "div");
                form.AddAttribute(593, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal?>>(594);
                form.AddComponentParameter(595, "Decimals", 2);
                form.AddComponentParameter(596, "Label", "Rate");
                form.AddComponentParameter(597, "style", "text-align:right;");
                form.AddComponentParameter(598, "LabelCssClass", "small text-muted");
                form.AddComponentParameter(599, "Value", _billableModel.Rate);
                form.AddComponentParameter(600, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { _billableModel.Rate = value; }));
                form.AddComponentParameter(601, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Rate));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(602, "\n");
                form.OpenElement(603, "div");
                form.AddAttribute(604, "class", "col-md");
                form.OpenComponent<HxInputNumber<decimal?>>(605);
                // Total is disabled and has no ValueChanged, so it only displays
                // _billableModel.Total and never writes back to it.
                form.AddComponentParameter(606, "Enabled", false);
                form.AddComponentParameter(607, "style", "text-align:right;");
                form.AddComponentParameter(608, "Decimals", 2);
                form.AddComponentParameter(609, "Label", "Total");
                form.AddComponentParameter(610, "Value", _billableModel.Total);
                form.AddComponentParameter(611, "ValueExpression", (Expression<Func<decimal?>>)(() => _billableModel.Total));
                form.AddComponentParameter(612, "LabelCssClass", "small text-muted");
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(613, "\n");

                form.OpenElement(614, "div");
                form.AddAttribute(615, "class", "row mb-2");
                form.OpenElement(616, "div");
                form.AddAttribute(617, "class", "col-md-4");
                form.OpenComponent<HxSelect<string, DropdownItem>>(618);
                form.AddComponentParameter(619, "Label", "QB Term");
                form.AddComponentParameter(620, "Data", _qbTerms);
                form.AddComponentParameter(621, "AutoSort", false);
                form.AddComponentParameter(622, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
                form.AddComponentParameter(623, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
                form.AddComponentParameter(624, "Nullable", true);
                form.AddComponentParameter(625, "NullText", "Select...");
                form.AddComponentParameter(626, "NullDataText", "Loading...");
                form.AddComponentParameter(627, "LabelCssClass", "small text-muted");
                // The QB Term and QB Item selects each have their own enable flag,
                // _qbTermSelectEnabled and _qbItemSelectEnabled, independent of each other.
                form.AddComponentParameter(628, "Enabled", _qbTermSelectEnabled);
                form.AddComponentParameter(629, "Value", _billableModel.QbTermId);
                form.AddComponentParameter(630, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _billableModel.QbTermId = value; }));
                form.AddComponentParameter(631, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.QbTermId));
                form.AddAttribute(632, "InputGroupEndTemplate", (RenderFragment)(inputEnd =>
                {
                    inputEnd.OpenComponent<HxTooltip>(633);
                    inputEnd.AddComponentParameter(634, "Text", "Update QB Terms");
                    inputEnd.AddAttribute(635, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxButton>(636);
                        tooltip.AddComponentParameter(637, "Icon", BootstrapIcon.CloudDownload);
                        tooltip.AddComponentParameter(638, "Color", ThemeColor.Secondary);
                        // The cloud button beside the select calls LoadQbTerms(true). The QB Item
                        // select has a matching button calling LoadQbItems(true).
                        tooltip.AddComponentParameter(639, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadQbTerms(true)));
                        tooltip.CloseComponent();
                    }));
                    inputEnd.CloseComponent();
                }));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(640, "\n");
                form.OpenElement(641, "div");
                form.AddAttribute(642, "class", "col-md-8");
                form.OpenComponent<HxSelect<string, DropdownItem>>(643);
                form.AddComponentParameter(644, "Label", "QB Item");
                form.AddComponentParameter(645, "Data", _qbItems);
                form.AddComponentParameter(646, "AutoSort", false);
                form.AddComponentParameter(647, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
                form.AddComponentParameter(648, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
                form.AddComponentParameter(649, "Nullable", true);
                form.AddComponentParameter(650, "NullText", "Select an item...");
                form.AddComponentParameter(651, "NullDataText", "Loading...");
                form.AddComponentParameter(652, "LabelCssClass", "small text-muted");
                form.AddComponentParameter(653, "Enabled", _qbItemSelectEnabled);
                form.AddComponentParameter(654, "Value", _billableModel.QbItemId);
                form.AddComponentParameter(655, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _billableModel.QbItemId = value; }));
                form.AddComponentParameter(656, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.QbItemId));
                form.AddAttribute(657, "InputGroupEndTemplate", (RenderFragment)(inputEnd =>
                {
                    inputEnd.OpenComponent<HxTooltip>(658);
                    inputEnd.AddComponentParameter(659, "Text", "Update QB Items");
                    inputEnd.AddAttribute(660, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxButton>(661);
                        tooltip.AddComponentParameter(662, "Icon", BootstrapIcon.CloudDownload);
                        tooltip.AddComponentParameter(663, "Color", ThemeColor.Secondary);
                        tooltip.AddComponentParameter(664, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadQbItems(true)));
                        tooltip.CloseComponent();
                    }));
                    inputEnd.CloseComponent();
                }));
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(665, "\n");

                form.OpenElement(666, "div");
                form.AddAttribute(667, "class", "row mb-2");
                form.OpenElement(668, "div");
                form.AddAttribute(669, "class", "col-md");
                form.OpenComponent<HxInputTextArea>(670);
                form.AddComponentParameter(671, "Label", "Internal Note");
                form.AddComponentParameter(672, "rows", "3");
                form.AddComponentParameter(673, "LabelCssClass", "small text-muted");
                form.AddComponentParameter(674, "Value", _billableModel.InternalNote);
                form.AddComponentParameter(675, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _billableModel.InternalNote = value; }));
                form.AddComponentParameter(676, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.InternalNote));
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(677, "\n");

                form.OpenElement(678, "div");
                form.AddAttribute(679, "class", "row");
                form.OpenElement(680, "div");
                form.AddAttribute(681, "class", "col-md-7");
                form.OpenComponent<HxSelect<string, DropdownItem>>(682);
                form.AddComponentParameter(683, "Label", "Sprint");
                // This Sprint select writes to _billableModel.SprintId. It is separate from the
                // ticket's own sprint and, unlike the Details tab's Sprint, is not gated by
                // _projectSelectorEnabled.
                form.AddComponentParameter(684, "Data", _sprints);
                form.AddComponentParameter(685, "AutoSort", false);
                form.AddComponentParameter(686, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
                form.AddComponentParameter(687, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
                form.AddComponentParameter(688, "Nullable", true);
                form.AddComponentParameter(689, "NullText", "Select...");
                form.AddComponentParameter(690, "NullDataText", "Loading...");
                form.AddComponentParameter(691, "LabelCssClass", "text-muted small");
                form.AddComponentParameter(692, "Value", _billableModel.SprintId);
                form.AddComponentParameter(693, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _billableModel.SprintId = value; }));
                form.AddComponentParameter(694, "ValueExpression", (Expression<Func<string>>)(() => _billableModel.SprintId));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(695, "\n");
                form.OpenElement(696, "div");
                form.AddAttribute(697, "class", "col-md-5 mb-3");
                form.AddAttribute(698, "style", "text-align: right;");
                form.OpenComponent<HxButton>(699);
                form.AddComponentParameter(700, "Color", ThemeColor.Secondary);
                form.AddComponentParameter(701, "Text", "Cancel");
                // Cancel calls CancelNewBillable and is shown regardless of permissions.
                form.AddComponentParameter(702, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelNewBillable));
                form.AddComponentParameter(703, "style", "margin-top: 30px; margin-right: 8px;");
                form.CloseComponent();
                // Users lacking "Permissions.Billing.CreateTicketBillables" get the same button
                // disabled inside a tooltip explaining why. Either way, the label follows whether
                // BillableId is null.
                if (authContext.User.HasPermission("Permissions.Billing.CreateTicketBillables"))
                {
                    form.OpenComponent<HxSubmit>(704);
                    form.AddComponentParameter(705, "style", "margin-top: 30px;");
                    form.AddComponentParameter(706, "FormId", "billableForm");
                    form.AddComponentParameter(707, "Color", ThemeColor.Primary);
                    form.AddComponentParameter(708, "Text", _billableModel.BillableId == null ? "Add Billable" : "Save Billable");
                    form.CloseComponent();
                }
                else
                {
                    form.OpenComponent<HxTooltip>(709);
                    form.AddComponentParameter(710, "Text", "You don't have permission to create ticket billables");
                    form.AddAttribute(711, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxSubmit>(712);
                        tooltip.AddComponentParameter(713, "style", "margin-top: 30px;");
                        tooltip.AddComponentParameter(714, "FormId", "billableForm");
                        tooltip.AddComponentParameter(715, "Enabled", false);
                        tooltip.AddComponentParameter(716, "Color", ThemeColor.Primary);
                        tooltip.AddComponentParameter(717, "Text", _billableModel.BillableId == null ? "Add Billable" : "Save Billable");
                        tooltip.CloseComponent();
                    }));
                    form.CloseComponent();
                }
                form.CloseElement();
                form.CloseElement();
            }));
            cardBody.CloseComponent();
        }

        /// <summary>
        /// Lists billables from ReadBillables with three columns: memo with description, total as
        /// currency, and edit/delete actions. The grid's headers are hidden through the
        /// no-headers-grid rule in the style block, so the column titles here never show.
        /// </summary>
        private void RenderBillablesGrid(RenderTreeBuilder cardBody, AuthenticationState authContext)
        {
            cardBody.OpenComponent<TelerikGrid<BillableViewModel>>(722);
            cardBody.AddComponentParameter(723, "Class", "no-headers-grid");
            cardBody.AddComponentParameter(724, "Sortable", false);
            cardBody.AddComponentParameter(725, "Pageable", false);
            cardBody.AddComponentParameter(726, "Groupable", false);
            cardBody.AddComponentParameter(727, "PageSize", 25);
            cardBody.AddComponentParameter(728, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadBillables));
            cardBody.AddComponentParameter(729, "Reorderable", false);
            cardBody.AddComponentParameter(730, "SelectionMode", GridSelectionMode.None);
            cardBody.AddComponentParameter(731, "FilterMode", GridFilterMode.None);
            cardBody.AddAttribute(732, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(733);
                columns.AddComponentParameter(734, "Title", "Memo");
                columns.AddAttribute(735, "Template", (RenderFragment<object>)(billableContext =>
                {
                    var template = new BillableMemoTemplate { billableContext = billableContext };
                    return template.Render;
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(739, "\n");

                columns.OpenComponent<GridColumn>(740);
                columns.AddComponentParameter(741, "Width", "90px");
                columns.AddComponentParameter(742, "TextAlign", ColumnTextAlign.Right);
                columns.AddAttribute(743, "Template", (RenderFragment<object>)(billableContext =>
                {
                    var template = new BillableTotalTemplate { billableContext = billableContext };
                    return template.Render;
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(745, "\n");

                columns.OpenComponent<GridColumn>(746);
                columns.AddComponentParameter(747, "Title", "Actions");
                columns.AddComponentParameter(748, "Width", "90px");
                // The template returns without rendering anything when the row is not a
                // BillableViewModel. Each action is then chosen by its own permission check.
                columns.AddAttribute(749, "Template", (RenderFragment<object>)(statusColumnContext => actions =>
                {
                    var billable = statusColumnContext as BillableViewModel;
                    if (billable == null)
                    {
                        return;
                    }

                    // With "Permissions.Billing.EditTicketBillables", the pencil calls
                    // EditBillable with the row's BillableId. Without it, a dimmed pencil with no
                    // click handler shows, with a tooltip explaining why.
                    if (authContext.User.HasPermission("Permissions.Billing.EditTicketBillables"))
                    {
                        actions.OpenComponent<HxTooltip>(750);
                        actions.AddComponentParameter(751, "Text", "Edit Billable");
                        actions.AddAttribute(752, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<HxIcon>(753);
                            tooltip.AddComponentParameter(754, "Icon", BootstrapIcon.PencilFill);
                            tooltip.AddComponentParameter(755, "style", "margin-left: 8px; cursor: pointer;");
                            tooltip.AddComponentParameter(756, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditBillable(billable.BillableId)));
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }
                    else
                    {
                        actions.OpenComponent<HxTooltip>(757);
                        actions.AddComponentParameter(758, "Text", "You don't have permission to edit ticket billables");
                        actions.AddAttribute(759, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<HxIcon>(760);
                            tooltip.AddComponentParameter(761, "Icon", BootstrapIcon.PencilFill);
                            tooltip.AddComponentParameter(762, "style", "margin-left: 8px; cursor: pointer; opacity: .6;");
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }

                    // Delete follows the same rule under
                    // "Permissions.Billing.DeleteTicketBillables", so the two icons are decided
                    // independently. For example, a user with edit but not delete permission sees
                    // an active pencil next to a dimmed trash icon.
                    if (authContext.User.HasPermission("Permissions.Billing.DeleteTicketBillables"))
                    {
                        actions.OpenComponent<HxTooltip>(763);
                        actions.AddComponentParameter(764, "Text", "Delete Billable");
                        actions.AddAttribute(765, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<HxIcon>(766);
                            tooltip.AddComponentParameter(767, "Icon", BootstrapIcon.TrashFill);
                            tooltip.AddComponentParameter(768, "style", "margin-left: 8px; cursor: pointer;");
                            tooltip.AddComponentParameter(769, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteBillable(billable.BillableId)));
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }
                    else
                    {
                        actions.OpenComponent<HxTooltip>(770);
                        actions.AddComponentParameter(771, "Text", "You don't have permission to delete ticket billables");
                        actions.AddAttribute(772, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<HxIcon>(773);
                            tooltip.AddComponentParameter(774, "Icon", BootstrapIcon.TrashFill);
                            tooltip.AddComponentParameter(775, "style", "margin-left: 8px; cursor: pointer; opacity: .6;");
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }
                }));
                columns.CloseComponent();
            }));
            cardBody.AddComponentReferenceCapture(776, reference => _billablesGrid = (TelerikGrid<BillableViewModel>)reference);
            cardBody.CloseComponent();
        }

        /// <summary>
        /// Shows the ticket's log entries, one per row, through LogColumnTemplate. The tab is
        /// disabled while the ticket is new.
        /// </summary>
        private void RenderHistoryTab(RenderTreeBuilder tabs)
        {
            tabs.OpenComponent<HxTab>(778);
            tabs.AddComponentParameter(779, "Title", "History");
            tabs.AddComponentParameter(780, "Id", "history");
            tabs.AddComponentParameter(781, "ContentCssClass", "sc-tab");
            tabs.AddComponentParameter(782, "Enabled", !IsNew);
            tabs.AddAttribute(783, "Content", (RenderFragment)(content =>
            {
                content.OpenComponent<TelerikGrid<TicketLogViewModel>>(784);
                content.AddComponentParameter(785, "Class", "");
                content.AddComponentParameter(786, "Sortable", false);
                content.AddComponentParameter(787, "Pageable", false);
                content.AddComponentParameter(788, "Groupable", false);
                // Unlike the other grids, this one binds Data directly to _ticketModel.TicketLogs,
                // so it shows whatever list the model holds at render time.
                content.AddComponentParameter(789, "Data", _ticketModel.TicketLogs);
                content.AddComponentParameter(790, "Reorderable", false);
                content.AddComponentParameter(791, "SelectionMode", GridSelectionMode.None);
                content.AddComponentParameter(792, "FilterMode", GridFilterMode.None);
                content.AddAttribute(793, "GridColumns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(794);
                    columns.AddComponentParameter(795, "Title", "Log");
                    columns.AddComponentParameter(796, "Field", "Message");
                    columns.AddAttribute(797, "Template", (RenderFragment<object>)(logContext =>
                    {
                        var template = new LogColumnTemplate { logContext = logContext };
                        return template.Render;
                    }));
                    columns.CloseComponent();
                }));
                content.CloseComponent();
            }));
            tabs.CloseComponent();
        }

        /// <summary>
        /// Always rendered, even before _ticketModel loads, hence the ?. in the Delete check.
        /// Delete sits on the left, and Cancel, Save &amp; continue and Save on the right.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder footer)
        {
            footer.OpenElement(813, "div");
            footer.AddAttribute(814, "class", "w-100");
            // Delete appears only for a ticket with a non-blank Id, that is, one that has been
            // saved.
            if (!string.IsNullOrWhiteSpace(_ticketModel?.Id))
            {
                footer.OpenElement(815, "div");
                footer.AddAttribute(816, "style", "float: left;");
                footer.OpenComponent<HxButton>(817);
                footer.AddComponentParameter(818, "Text", "Delete");
                footer.AddComponentParameter(819, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async _ => await DeleteAsync()));
                footer.AddComponentParameter(820, "Color", ThemeColor.Danger);
                footer.AddComponentParameter(821, "Outline", true);
                footer.CloseComponent();
                footer.CloseElement();
            }

            footer.OpenElement(822, "div");
            footer.AddAttribute(823, "style", "float: right;");
            footer.OpenComponent<HxButton>(824);
            footer.AddComponentParameter(825, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            footer.AddComponentParameter(826, "Color", ThemeColor.Secondary);
            footer.AddAttribute(827, "ChildContent", (RenderFragment)(button => button.AddContent(828, "Cancel")));
            footer.CloseComponent();
            footer.AddMarkupContent(829, "\n");
            // Save & continue submits the "EditForm" form by id. It therefore runs
            // DataAnnotationsValidator and reaches OnValidSubmit only when the ticket model is
            // valid.
            footer.OpenComponent<HxSubmit>(830);
            footer.AddComponentParameter(831, "FormId", "EditForm");
            footer.AddComponentParameter(832, "Color", ThemeColor.Primary);
            footer.AddComponentParameter(833, "Outline", true);
            footer.AddComponentParameter(834, "Enabled", !_isUploading);
            footer.AddAttribute(835, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(836, "Save & continue")));
            footer.CloseComponent();
            footer.AddMarkupContent(837, "\n");
            // Save is a plain button calling SaveAndClose directly, not a submit. It does not pass
            // through the form's OnValidSubmit, and SaveAndClose receives only the click.
            footer.OpenComponent<HxButton>(838);
            footer.AddComponentParameter(839, "Color", ThemeColor.Primary);
            footer.AddComponentParameter(840, "Text", "Save");
            footer.AddComponentParameter(841, "Enabled", !_isUploading);
            footer.AddComponentParameter(842, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndClose));
            footer.CloseComponent();
            footer.CloseElement();
            footer.CloseElement();
        }
    }
}
