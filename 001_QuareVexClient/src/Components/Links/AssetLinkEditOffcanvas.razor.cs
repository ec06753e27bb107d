/*
 * Edits, creates and deletes a single link in a side panel whose markup is built by hand with
 * render-tree calls. A parent calls AddEditAsync, which either loads an existing link through
 * LinkService or builds a new model from the owner-id parameters, then opens the panel through the
 * reference captured while rendering. Submitting runs data-annotation checks, then Save creates or
 * updates according to IsNew; on failure it gathers the server's messages into _additionalErrors,
 * which the details tab displays. A successful save or a confirmed successful delete closes the
 * panel and raises LinkSaved. The panel renders only for users who pass the "Company User" policy,
 * and everyone else is redirected to the root.
 */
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
using QuareVex.Client.Services.Api.Links;
using QuareVex.Shared.Models.Links;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace QuareVex.Client.Components.Links
{
    [WebAssemblyWithoutPrerender]
    public partial class AssetLinkEditOffcanvas : ComponentBase
    {
        /// <summary>
        /// Assigned by the reference capture in RenderOffcanvas, so it stays unset until that
        /// fragment has rendered, which happens only for users who pass the policy check.
        /// AddEditAsync and the Cancel button both rely on it.
        /// </summary>
        private HxOffcanvas _offcanvas = default!;
        /// <summary>
        /// Null from the reset in AddEditAsync until LoadDataAsync finishes, and null again after a
        /// failed load. Save checks for this case.
        /// </summary>
        private AssetLinkEditModel _model = default!;
        private List<string> _additionalErrors = new List<string>();
        /// <summary>
        /// Set only by LoadDataAsync. It chooses Create or Update in Save, the header title and the
        /// wording of the success toast.
        /// </summary>
        private bool IsNew { get; set; } = false;
        private string Title => IsNew ? "New Link" : "Edit Link";

        #region Injects

        /// <summary>
        /// Shows toasts for a failed load, a successful save and a failed delete. MessageBox below
        /// is used only for the delete confirmation.
        /// </summary>
        [Inject]
        private IHxMessengerService MessengerService { get; set; } = default!;

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; } = default!;

        [Inject]
        private LinkService LinkService { get; set; } = default!;

        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = default!;

        #endregion

        #region Parameters

        [Parameter]
        public EventCallback LinkSaved { get; set; }

        /// <summary>
        /// The six owner ids are copied only into a newly built model. When an existing link is
        /// edited, the loaded model's own values are used instead.
        /// </summary>
        [Parameter]
        public string? ClientId { get; set; } = null!;

        [Parameter]
        public string? ProjectId { get; set; } = null!;

        [Parameter]
        public string? EpicId { get; set; } = null!;

        [Parameter]
        public string? StoryId { get; set; } = null!;

        [Parameter]
        public string? TaskId { get; set; } = null!;

        [Parameter]
        public string? UserId { get; set; } = null!;

        #endregion

        protected override async Task OnInitializedAsync()
        { }

        /// <summary>
        /// Entry point for the parent. Pass a link id to edit that link, or nothing to create a new
        /// one.
        /// </summary>
        public async Task AddEditAsync(string? linkId = null)
        {
            _additionalErrors.Clear();
            // The previous model is cleared first, so a failed load shows up as null in the check
            // below instead of leaving the last link's data in place.
            _model = null!;

            await LoadDataAsync(linkId);
            if (_model == null)
            {
                MessengerService.AddError($"Link could not be loaded");
                return;
            }
            await _offcanvas.ShowAsync();
        }


        protected async Task LoadDataAsync(string? linkId = null)
        {
            // Only a null id means "new". An empty string still counts as an edit and is sent to
            // GetLinkEditModel.
            this.IsNew = (linkId == null);

            if (linkId != null)
            {
                // A null result from the service is kept as null. AddEditAsync then does not open
                // the panel.
                _model = await LinkService.GetLinkEditModel(linkId) ?? null!;
            }
            else
            {
                _model = new AssetLinkEditModel()
                {
                    ClientId = this.ClientId,
                    ProjectId = this.ProjectId,
                    EpicId = this.EpicId,
                    StoryId = this.StoryId,
                    TaskId = this.TaskId,
                    UserId = this.UserId
                };
            }

            // Re-renders with the new model before the panel is shown. Because EditForm receives a
            // different Model instance, it builds a fresh EditContext, so validation messages from
            // the previous link are dropped.
            StateHasChanged();
        }

        private async Task Save()
        {
            if (_model == null)
            {
                return;
            }

            _additionalErrors.Clear();

            // IsNew still holds the value set when the panel was loaded, so a new link goes to
            // Create and a loaded one goes to Update.
            var response = IsNew ? await LinkService.Create(this._model) : await LinkService.Update(this._model);

            // Check response
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Only status 200 counts as success; every other status goes to the error branch.
                // The panel is hidden before LinkSaved fires, and the toast wording follows IsNew.
                await _offcanvas.HideAsync();
                await LinkSaved.InvokeAsync();

                MessengerService.AddInformation(IsNew ? $"Link added successfully" : $"Link updated successfully");
            }
            else
            {
                // The error body is read as a map from field name to messages, and only the
                // messages are kept. For example, {"Url":["Invalid"],"Title":["Required"]}
                // produces two lines in the details tab, and the panel stays open.
                var data = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                if (data != null)
                {
                    foreach (var kvp in data)
                    {
                        _additionalErrors.AddRange(kvp.Value);
                    }
                }
            }
        }

        private async Task DeleteAsync()
        {
            _additionalErrors.Clear();

            // If the user declines, nothing is sent and the panel stays open.
            var confirmed = await MessageBox.ConfirmAsync("Delete Link", $"Are you sure you want to delete link {_model.Title}?");
            if (confirmed)
            {
                var response = await LinkService.Delete(_model.Id);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    await _offcanvas.HideAsync();
                    // Success raises the same LinkSaved callback as a save, so the parent handles
                    // both outcomes through one handler. A failure leaves the panel open and shows
                    // a toast.
                    await LinkSaved.InvokeAsync();
                }
                else
                {
                    MessengerService.AddError($"Link could not be deleted");
                }
            }
        }

        #region Rendering

        /// <summary>
        /// The render tree is written by hand. Each sequence number is a fixed literal that marks
        /// one source position for Blazor's diffing, and the literals are unique across this
        /// component. Keep them as literals and never compute them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                // Defines the sc-tab class, which the Details tab uses as its content class. The
                // tab fills the viewport height minus 230px and scrolls vertically.
                layout.AddMarkupContent(2,
                    "<style>\r\n" +
                    "        .sc-tab {\r\n" +
                    "            height: calc(100vh - 230px);\r\n" +
                    "            overflow-y: auto;\r\n" +
                    "            overflow-x: hidden;\r\n" +
                    "        }\r\n" +
                    "    </style>\r\n    ");

                layout.OpenComponent<AuthorizeView>(3);
                layout.AddAttribute(4, "Policy", "Company User");
                // The authentication state is ignored. The RenderOffcanvas method group converts
                // directly to the RenderFragment that is returned.
                layout.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderOffcanvas));
                layout.AddAttribute(97, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
                {
                    redirect.OpenComponent<RedirectTo>(98);
                    redirect.AddAttribute(99, "Url", "/");
                    redirect.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderOffcanvas(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxOffcanvas>(6);
            // The casts to nullable types match the HxOffcanvas parameter types, because Blazor
            // rejects a parameter value whose runtime type differs. A static backdrop keeps clicks
            // outside the panel from closing it.
            builder.AddAttribute(7, "Size", (OffcanvasSize?)OffcanvasSize.Large);
            builder.AddAttribute(8, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
            builder.AddAttribute(9, "HeaderTemplate", (RenderFragment)(header =>
            {
                header.OpenElement(10, "h5");
                header.AddAttribute(11, "class", "mb-0");
                header.AddContent(12, Title);
                header.CloseElement();
            }));
            builder.AddAttribute(13, "BodyTemplate", (RenderFragment)(body =>
            {
                body.OpenComponent<EditForm>(14);
                body.AddAttribute(15, "Model", (object)_model);
                // Save runs only after DataAnnotationsValidator reports no errors, so server-side
                // messages appear only once the client-side checks have passed.
                body.AddAttribute(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
                body.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
                body.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(96, value => _offcanvas = (HxOffcanvas)value);
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(18);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n\r\n                        ");

            builder.OpenComponent<HxTabPanel>(20);
            builder.AddAttribute(21, "NavVariant", NavVariant.Underline);
            // Only the active tab's content is rendered. With a single "details" tab, that is
            // always RenderDetailsTab.
            builder.AddAttribute(22, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
            builder.AddAttribute(23, "InitialActiveTabId", "details");
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<HxTab>(25);
                tabs.AddAttribute(26, "Title", "Details");
                tabs.AddAttribute(27, "Id", "details");
                tabs.AddAttribute(28, "ContentCssClass", "sc-tab");
                tabs.AddAttribute(29, "Content", (RenderFragment)RenderDetailsTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(71, "\r\n\r\n                        ");

            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "row");
            builder.AddAttribute(74, "style", "margin-top: 8px;");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "col-md");

            // The Delete button appears only when the model has a non-blank Id, that is, for a
            // link that has an identifier.
            if (!string.IsNullOrWhiteSpace(_model?.Id))
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "style", "float: left;");
                builder.OpenComponent<HxButton>(79);
                builder.AddAttribute(80, "Text", "Delete");
                builder.AddAttribute(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                builder.AddAttribute(82, "Color", (ThemeColor?)ThemeColor.Danger);
                builder.AddAttribute(83, "Outline", (bool?)true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "style", "float: right;");
            builder.OpenComponent<HxButton>(86);
            // Cancel closes the panel without saving. Any unsaved edits in _model are replaced the
            // next time AddEditAsync loads or builds a model.
            builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
            builder.AddAttribute(88, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddAttribute(89, "ChildContent", (RenderFragment)(content => content.AddContent(90, "Cancel")));
            builder.CloseComponent();
            builder.AddMarkupContent(91, "\r\n                                    ");
            // HxSubmit submits the enclosing EditForm, which triggers validation and then Save.
            builder.OpenComponent<HxSubmit>(92);
            builder.AddAttribute(93, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(94, "ChildContent", (RenderFragment)(content => content.AddContent(95, "Save")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            // Bootstrap shows an invalid-feedback block only when it follows an is-invalid
            // sibling. This empty marker div forces the server error list to be visible, and the
            // list is simply empty when there are no errors.
            builder.AddMarkupContent(31, "<div class=\"is-invalid\"></div>\r\n                                        ");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "invalid-feedback");
            // Every message reuses sequence numbers 34 and 35, since they come from the same
            // source position.
            foreach (var error in _additionalErrors)
            {
                builder.OpenElement(34, "div");
                builder.AddContent(35, error);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n\r\n                                    ");

            builder.OpenComponent<HxCard>(37);
            builder.AddAttribute(38, "CssClass", "");
            builder.AddAttribute(39, "BodyTemplate", (RenderFragment)RenderFields);
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "row gy-2");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(44);
            builder.AddAttribute(45, "Label", "Link Title");
            builder.AddAttribute(46, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(47, "LabelCssClass", "small text-muted");
            builder.AddAttribute(48, "Value", _model.Title);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.Title = value));
            // ValueExpression tells the form which model field this input binds to. That lets a
            // data-annotation error on Title appear under this input and mark it invalid.
            builder.AddAttribute(50, "ValueExpression", (Expression<Func<string>>)(() => _model.Title));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\r\n\r\n                                                ");

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(54);
            builder.AddAttribute(55, "Label", "Link Url");
            builder.AddAttribute(56, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode.Regular);
            builder.AddAttribute(57, "LabelCssClass", "small text-muted");
            builder.AddAttribute(58, "Value", _model.Url);
            builder.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.Url = value));
            builder.AddAttribute(60, "ValueExpression", (Expression<Func<string>>)(() => _model.Url));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\r\n\r\n                                                ");

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "col-md-12");
            builder.OpenComponent<HxInputTextArea>(64);
            builder.AddAttribute(65, "rows", "4");
            builder.AddAttribute(66, "Label", "Description (optional)");
            builder.AddAttribute(67, "LabelCssClass", "small text-muted");
            builder.AddAttribute(68, "Value", _model.Description);
            builder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _model.Description = value));
            builder.AddAttribute(70, "ValueExpression", (Expression<Func<string>>)(() => _model.Description));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion

        private sealed class WebAssemblyWithoutPrerenderAttribute : RenderModeAttribute
        {
            /// <summary>
            /// With prerendering off, the server produces no initial HTML for this component. It
            /// first renders when the WebAssembly runtime runs it in the browser.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
