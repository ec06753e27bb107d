/*
 * Shows a large offcanvas panel in which a user creates, edits, replies to or deletes a project
 * discussion post. A caller invokes Show, which sets the header title and awaits LoadData to fill
 * the dropdown lists and the ProjectPostEditModel before opening the panel. The header, body and
 * footer are built by hand in BuildRenderTree and its render methods. They read the shared fields
 * _title, _loading, _model and the four selector lists. Input callbacks write straight back into
 * _model, and choosing a client reloads the project and client-user lists. Save and delete go
 * through ProjectService, and on HTTP 200 they report success, raise OnSave and hide the panel.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using System.Linq.Expressions;
using System.Net;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Pages.Projects
{
    /// <summary>
    /// The nested attribute below picks interactive WebAssembly rendering with prerendering turned
    /// off, so this component is not rendered on the server first.
    /// </summary>
    [PostEditOffcanvas.WebAssemblyRenderModeAttribute]
    public class PostEditOffcanvas : ComponentBase
    {

        /// <summary>
        /// Raised after a successful save or delete, before the panel hides, so the parent can
        /// reload whatever lists the posts.
        /// </summary>
        [Parameter] public EventCallback OnSave { get; set; }
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it stays null until the component
        /// has rendered once; Show, SavePost, DeletePost and Cancel all call it.
        /// </summary>
        private HxOffcanvas _offcanvas;
        /// <summary>
        /// Passed as Visible to the TelerikLoaderContainer in RenderBody; LoadData sets it true at
        /// its start and false at its end.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// The post bound to every form input. It is null before the first Show, and RenderBody and
        /// RenderFooter both check for null before reading it.
        /// </summary>
        private ProjectPostEditModel _model;
        private string _title;
        /// <summary>
        /// Dropdown items for the selects. Each item gives its display text through Name and its
        /// bound id through Value.
        /// </summary>
        private IEnumerable<DropdownItem> _clients;
        /// <summary>
        /// Starts as every project from GetSelector and is replaced by the chosen client's projects
        /// once a client is known.
        /// </summary>
        private IEnumerable<DropdownItem> _projects;
        /// <summary>
        /// Only loaded once a client is known, in LoadData or ClientSelected; the client-user
        /// multi-select stays disabled until then.
        /// </summary>
        private IEnumerable<DropdownItem> _clientUsers;
        private IEnumerable<DropdownItem> _companyUsers;

        [Inject] private UserService UserService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Public entry point. A null modelId means a new post, and a parentPostId makes the new
        /// post a reply. For example, Show(null, "p1") opens "Create Post" with client, project and
        /// title copied from post p1.
        /// </summary>
        public async Task Show(string modelId = null, string parentPostId = null)
        {
            // The title depends only on modelId, so a reply also shows "Create Post".
            _title = modelId == null ? "Create Post" : "Edit Post";
            await LoadData(modelId, parentPostId);
            // Data is awaited before the panel opens, so the form appears already filled.
            await _offcanvas.ShowAsync();
        }

        /// <summary>
        /// Rebuilds all form state on every Show, so edits left from an earlier cancelled session
        /// are discarded.
        /// </summary>
        private async Task LoadData(string modelId = null, string parentPostId = null)
        {
            _loading = true;
            // The three selectors are fetched one after another on each call; the client and
            // company-user lists do not depend on the post.
            _clients = await ClientService.GetSelector();
            _projects = await ProjectService.GetSelector();
            _companyUsers = await UserService.GetObnoliaSelector();
            // A new post starts with status OpenPendingCustomerResponse and carries the parent id;
            // an existing post is fetched by its id.
            _model = modelId == null ? new ProjectPostEditModel { Status = ProjectPostStatus.OpenPendingCustomerResponse, ParentPostId = parentPostId } : await ProjectService.GetProjectPostEditModelById(modelId);
            // This step runs for a new post and for an edited one. When both models load, it
            // overwrites ProjectId, ClientId and Title from the parent, so a parent titled
            // "Launch" gives "RE: Launch".
            if(parentPostId != null)
            {
                var parentModel = await ProjectService.GetProjectPostEditModelById(parentPostId);
                if(_model != null && parentModel != null)
                {
                    _model.ParentPostId = parentPostId;
                    _model.ProjectId = parentModel.ProjectId;
                    _model.ClientId = parentModel.ClientId;
                    _model.Title = "RE: " + parentModel.Title;
                }
            }
            // With a known client, the project list narrows to that client and the client users
            // load; otherwise the full project list from GetSelector stays in place.
            if (_model?.ClientId != null)
            {
                _projects = await ProjectService.GetSelectorByClientId(_model.ClientId);
                _clientUsers = await ClientService.GetClientUserSelector(_model.ClientId);
            }
            _loading = false;
        }

        /// <summary>
        /// Wired to EditForm.OnValidSubmit, so it runs only after the DataAnnotationsValidator
        /// passes. A null Id selects create, and any other value selects update.
        /// </summary>
        private async Task SavePost()
        {
            if (_model == null) return;

            HttpResponseMessage response;

            if (_model.Id == null)
            {
                response = await ProjectService.CreateProjectPost(_model);
            }
            else
            {
                response = await ProjectService.UpdateProjectPost(_model); ;
            }

            // Only 200 OK counts as success. Any other status, including other 2xx codes, shows
            // the error message and leaves the panel open with the user's input intact.
            if(response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Saved Successfully");
                // OnSave is awaited before hiding, so the parent's refresh starts while the panel
                // is still visible.
                await OnSave.InvokeAsync();
                await _offcanvas.HideAsync();
            }
            else
            {
                MessengerService.AddError("Failed to save Discussion Post");
            }
        }

        /// <summary>
        /// Bound to the footer Delete button, which RenderFooter only draws when the post has an
        /// Id; the guard below repeats that rule.
        /// </summary>
        private async Task DeletePost()
        {
            if(_model.Id == null) return;

            // If the user declines the confirmation, nothing is sent and no message is shown.
            var result = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this post?");
            if (result)
            {
                HttpResponseMessage response = await ProjectService.DeleteProjectPost(_model.Id);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    MessengerService.AddInformation("Discussion Post Deleted Successfully");
                    await OnSave.InvokeAsync();
                    await _offcanvas.HideAsync();
                    // Returning here keeps the failure message below from following a successful
                    // delete.
                    return;
                }
                MessengerService.AddError("Failed to delete Discussion Post");
            }

        }


        /// <summary>
        /// Handles ValueChanged from the client select, replacing two-way binding so the dependent
        /// lists can reload.
        /// </summary>
        private async Task ClientSelected(string clientId)
        {
            // Picking the null "Select..." entry sends null, which is ignored, so the model keeps
            // its previous client.
            if (clientId == null) return;
            // Example: switching from client A to client B clears the project and the assigned
            // client users, because they belonged to A; choosing A again keeps them.
            if (_model.ClientId != clientId)
            {
                _model.ProjectId = null;
                _model.AssignedClientUserIds = new List<string>();
            }
            _model.ClientId = clientId;
            _projects = await ProjectService.GetSelectorByClientId(clientId);
            _clientUsers = await ClientService.GetClientUserSelector(clientId);
        }

        /// <summary>
        /// The layout is written as RenderTreeBuilder calls. Sequence numbers are fixed per builder
        /// and let Blazor diff renders, so keep them constant when editing. Each nested fragment
        /// gets its own builder, which is why numbering restarts at 0 there.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                // The style rule sets the editor content font for elements under the
                // PostEditOffcanvas class.
                layout.AddMarkupContent(2, "<style>\r\n\r\n        .PostEditOffcanvas div.k-editor-content div.k-content {\r\n            font-family: 'Figtree', sans-serif !important;\r\n        }\r\n    </style>\r\n    ");
                layout.OpenComponent<HxOffcanvas>(3);
                layout.AddComponentParameter(4, "Size", (OffcanvasSize?)OffcanvasSize.Large);
                // A static backdrop keeps outside clicks from closing the panel, and with the
                // close button hidden the footer buttons are the visible ways out.
                layout.AddComponentParameter(5, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
                layout.AddComponentParameter(6, "ShowCloseButton", (bool?)false);
                layout.AddAttribute(7, "HeaderTemplate", (RenderFragment)RenderHeader);
                layout.AddAttribute(8, "BodyTemplate", (RenderFragment)RenderBody);
                layout.AddAttribute(9, "FooterTemplate", (RenderFragment)RenderFooter);
                // Stores the HxOffcanvas instance that Show and the footer buttons use to open and
                // hide the panel.
                layout.AddComponentReferenceCapture(10, component => _offcanvas = (HxOffcanvas)component);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, _title);
            builder.CloseElement();
        }

        /// <summary>
        /// The loader overlay comes first, then the form, which holds the validator and a card with
        /// the fields.
        /// </summary>
        private void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLoaderContainer>(0);
            builder.AddComponentParameter(1, "Visible", _loading);
            builder.AddComponentParameter(2, "Text", "Loading...");
            builder.CloseComponent();
            builder.OpenComponent<EditForm>(3);
            builder.AddComponentParameter(4, "Model", _model);
            // Submission is routed to SavePost only when validation succeeds, since this uses
            // OnValidSubmit.
            builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SavePost));
            // This id links the form to the HxSubmit button in the footer, which sits outside the
            // form element.
            builder.AddComponentParameter(6, "id", "post-edit-form");
            builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // With no model yet, the form renders empty rather than reading fields of a null
                // model.
                if (_model == null) return;
                form.OpenComponent<DataAnnotationsValidator>(8);
                form.CloseComponent();
                form.OpenComponent<HxCard>(9);
                form.AddAttribute(10, "BodyTemplate", (RenderFragment)RenderFormFields);
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reached only through the HxCard inside the form after the null check, so _model is
        /// non-null here.
        /// </summary>
        private void RenderFormFields(RenderTreeBuilder builder)
        {
            // The warning appears as soon as the Internal Post switch is turned on, because the
            // switch writes IsInternal and the form re-renders.
            if (_model.IsInternal)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-md-12");
                builder.OpenComponent<HxAlert>(4);
                builder.AddComponentParameter(5, "Color", ThemeColor.Warning);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert =>
                    alert.AddMarkupContent(7, "\r\n                                            This post is internal and will not be visible to clients.\r\n                                        ")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Client and project
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row mb-3");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-6");
            builder.OpenComponent<HxSelect<string, DropdownItem>>(14);
            builder.AddComponentParameter(15, "Label", "Client");
            builder.AddComponentParameter(16, "Data", _clients);
            builder.AddComponentParameter(17, "AutoSort", false);
            builder.AddComponentParameter(18, "Value", _model.ClientId);
            // ValueExpression tells the input and validator which model field this select is bound
            // to.
            builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => _model.ClientId));
            // Changing the client reloads the project and client-user lists. The project and client
            // user values already chosen are cleared when the client differs.
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, ClientSelected));
            builder.AddComponentParameter(21, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(22, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            // Nullable adds the NullText entry, and choosing it sends null to ClientSelected.
            builder.AddComponentParameter(23, "Nullable", (bool?)true);
            builder.AddComponentParameter(24, "NullText", "Select...");
            builder.AddComponentParameter(25, "NullDataText", "Loading...");
            builder.AddComponentParameter(26, "LabelCssClass", "small text-muted");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-md-6");
            builder.OpenComponent<HxSelect<string, DropdownItem>>(29);
            builder.AddComponentParameter(30, "Label", "Project");
            builder.AddComponentParameter(31, "Data", _projects);
            builder.AddComponentParameter(32, "AutoSort", false);
            builder.AddComponentParameter(33, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(34, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(35, "Nullable", (bool?)true);
            // While no client is set, the empty entry points the user to the client select first.
            builder.AddComponentParameter(36, "NullText", _model.ClientId == null ? "<-- Select a client" : "Select...");
            builder.AddComponentParameter(37, "NullDataText", "Loading...");
            builder.AddComponentParameter(38, "LabelCssClass", "small text-muted");
            // The project select stays disabled until a client is chosen, because its list depends
            // on the client.
            builder.AddComponentParameter(39, "Enabled", (bool?)(_model.ClientId != null));
            builder.AddComponentParameter(40, "Value", _model.ProjectId);
            builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.ProjectId = value));
            builder.AddComponentParameter(42, "ValueExpression", (Expression<Func<string>>)(() => _model.ProjectId));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Assigned users
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "row mb-3");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "col-md-6");
            // Client users depend on the client, so this multi-select is disabled without one;
            // while its list is null it shows NullDataText.
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(54);
            builder.AddComponentParameter(55, "Data", _clientUsers);
            builder.AddComponentParameter(56, "AutoSort", false);
            builder.AddComponentParameter(57, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(58, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(59, "EmptyText", "Select users...");
            builder.AddComponentParameter(60, "Enabled", (bool?)(_model.ClientId != null));
            builder.AddComponentParameter(61, "NullDataText", "Select a client...");
            builder.AddComponentParameter(62, "Label", "Assigned Client Users");
            builder.AddComponentParameter(63, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(64, "Value", _model.AssignedClientUserIds);
            builder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.AssignedClientUserIds = value));
            builder.AddComponentParameter(66, "ValueExpression", (Expression<Func<List<string>>>)(() => _model.AssignedClientUserIds));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "col-md-6");
            // Company users come from GetObnoliaSelector in LoadData and do not depend on the
            // client, so this select is always enabled.
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(69);
            builder.AddComponentParameter(70, "Data", _companyUsers);
            builder.AddComponentParameter(71, "AutoSort", false);
            builder.AddComponentParameter(72, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
            builder.AddComponentParameter(73, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
            builder.AddComponentParameter(74, "EmptyText", "Select users...");
            builder.AddComponentParameter(75, "NullDataText", "Select...");
            builder.AddComponentParameter(76, "Label", "Assigned Company Users");
            builder.AddComponentParameter(77, "LabelCssClass", "text-muted small");
            builder.AddComponentParameter(78, "Value", _model.AssignedCompanyUserIds);
            builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.AssignedCompanyUserIds = value));
            builder.AddComponentParameter(80, "ValueExpression", (Expression<Func<List<string>>>)(() => _model.AssignedCompanyUserIds));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Title
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "row mb-3");
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(94);
            builder.AddComponentParameter(95, "Label", "Post Title");
            builder.AddComponentParameter(96, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(97, "Value", _model.Title);
            builder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Title = value));
            builder.AddComponentParameter(99, "ValueExpression", (Expression<Func<string>>)(() => _model.Title));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Body
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "row mb-3");
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "col-md-12");
            builder.AddMarkupContent(104, "<label class=\"small text-muted\">Body</label>\r\n                                    ");
            builder.OpenComponent<TelerikEditor>(105);
            // Div mode renders the editor content inside the page rather than an iframe, so page
            // styles such as the font rule above can reach it.
            builder.AddComponentParameter(106, "EditMode", EditorEditMode.Div);
            builder.AddComponentParameter(107, "Height", "400px");
            builder.AddComponentParameter(108, "Value", _model.Body);
            builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Body = value));
            builder.AddComponentParameter(110, "ValueExpression", (Expression<Func<string>>)(() => _model.Body));
            builder.AddAttribute(111, "EditorSettings", (RenderFragment)(settings =>
            {
                // These paste settings strip Word-specific classes, styles, HTML comments and all
                // attributes from pasted content, and turn Word lists into HTML lists.
                settings.OpenComponent<EditorPasteSettings>(112);
                settings.AddComponentParameter(113, "ConvertMsLists", true);
                settings.AddComponentParameter(114, "RemoveMsClasses", true);
                settings.AddComponentParameter(115, "RemoveMsStyles", true);
                settings.AddComponentParameter(116, "RemoveHtmlComments", true);
                settings.AddComponentParameter(117, "RemoveAllAttributes", true);
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Switches
            builder.OpenElement(120, "div");
            // The three switches write straight into the model's flags, and the values are sent
            // with the rest of the model on save.
            builder.AddAttribute(121, "class", "row mb-3");
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "col-md");
            builder.OpenElement(124, "div");
            builder.OpenComponent<HxSwitch>(125);
            builder.AddComponentParameter(126, "Text", "Internal Post");
            builder.AddComponentParameter(127, "TextCssClass", "small text-muted");
            builder.AddComponentParameter(128, "Value", _model.IsInternal);
            builder.AddComponentParameter(129, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.IsInternal = value));
            builder.AddComponentParameter(130, "ValueExpression", (Expression<Func<bool>>)(() => _model.IsInternal));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(131, "div");
            builder.OpenComponent<HxSwitch>(132);
            builder.AddComponentParameter(133, "Text", "Slack Company Users");
            builder.AddComponentParameter(134, "TextCssClass", "small text-muted");
            builder.AddComponentParameter(135, "Value", _model.SlackCompanyUsers);
            builder.AddComponentParameter(136, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.SlackCompanyUsers = value));
            builder.AddComponentParameter(137, "ValueExpression", (Expression<Func<bool>>)(() => _model.SlackCompanyUsers));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(138, "div");
            builder.OpenComponent<HxSwitch>(139);
            builder.AddComponentParameter(140, "Text", "Email Client Users");
            builder.AddComponentParameter(141, "TextCssClass", "small text-muted");
            builder.AddComponentParameter(142, "Value", _model.EmailClientUsers);
            builder.AddComponentParameter(143, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.EmailClientUsers = value));
            builder.AddComponentParameter(144, "ValueExpression", (Expression<Func<bool>>)(() => _model.EmailClientUsers));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The footer holds Delete on the left for saved posts, and Cancel and Save on the right.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100");
            // A new post has no Id, so there is nothing to delete and the button is omitted.
            if (_model?.Id != null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "style", "float: left;");
                builder.OpenComponent<HxButton>(4);
                builder.AddComponentParameter(5, "Color", (ThemeColor?)ThemeColor.Danger);
                builder.AddComponentParameter(6, "Icon", BootstrapIcon.Trash);
                builder.AddComponentParameter(7, "Text", "Delete");
                builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeletePost));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "float: right;");
            builder.OpenComponent<HxButton>(12);
            builder.AddComponentParameter(13, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddComponentParameter(14, "Text", "Cancel");
            // Cancel only hides the panel. Unsaved edits stay in _model until the next Show
            // reloads it.
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
            builder.AddComponentParameter(16, "style", "margin-right: 8px;");
            builder.CloseComponent();
            // HxSubmit targets the form by FormId, so Save triggers validation and then SavePost
            // even though it sits in the footer.
            builder.OpenComponent<HxSubmit>(17);
            builder.AddComponentParameter(18, "FormId", "post-edit-form");
            builder.AddComponentParameter(19, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(20, "Text", "Save");
            builder.AddComponentParameter(21, "Icon", BootstrapIcon.Floppy);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Supplies the render mode used by the attribute on the class; prerender false keeps this
        /// component from running on the server.
        /// </summary>
        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
