/*
 * Blazor component that composes and sends a statement-of-work email from a side panel, with
 * optional extra attachments. A parent calls AddEditAsync, which builds a fresh email model, opens
 * the offcanvas, then loads the client's contacts and users in parallel to fill the recipient
 * choices. Each successful upload through the Telerik upload control is registered as a SOW file
 * record, and the Ids of those records become the email's attachment ids when the form is
 * submitted. The upload and send handlers share one flag that disables the Send button while
 * either is in progress. The markup is built by hand in BuildRenderTree and is shown only to users
 * who pass the "Company User" policy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.ClientContacts;
using QuareVex.Shared.Models.StatementsOfWork;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    /// <summary>
    /// Runs the component interactively in WebAssembly with prerendering turned off (the false
    /// passed at the nested attribute class below).
    /// </summary>
    [SowEmailOffcanvas.WebAssemblyWithoutPrerenderingAttribute]
    public class SowEmailOffcanvas : ComponentBase
    {
        [Inject]
        private IHxMessengerService MessengerService { get; set; }
        [Inject]
        private UserService UserService { get; set; }
        [Inject]
        private ClientService ClientService { get; set; }
        [Inject]
        private SowService SowService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Filled by the reference capture in RenderOffcanvas, so it is null until the first
        /// render, and AddEditAsync must not be called before then.
        /// </summary>
        private HxOffcanvas _offcanvas;
        /// <summary>
        /// Null until AddEditAsync runs; while null, the body renders nothing and SendEmail returns
        /// at once.
        /// </summary>
        private SowEmailModel _model;
        /// <summary>
        /// Options for the recipient multi-select: the email passed to AddEditAsync, then contact
        /// emails, then user emails, with duplicates removed.
        /// </summary>
        private List<string> _availabaleEmails;
        /// <summary>
        /// Bound to the Send button's Enabled attribute, so clearing it blocks a second submit
        /// while an upload or send is in progress.
        /// </summary>
        private bool _sendEnabled = true;

        private TelerikUpload _upload;
        /// <summary>
        /// Server-created file records for this email; their Id values become AttachmentIds on send
        /// and are the keys DeleteFile removes by.
        /// </summary>
        private List<StatementOfWorkFile> _sowFiles;

        /// <summary>
        /// Replaced by LoadClientContacts; the empty starting list lets the recipient build select
        /// from it before any load has run.
        /// </summary>
        private List<ClientContactViewModel> _clientContacts = new List<ClientContactViewModel>();
        private List<UserViewModel> _clientUsers = new List<UserViewModel>();

        /// <summary>
        /// Copied into the email model and into every file record created from an upload.
        /// </summary>
        [Parameter]
        public string SowId { get; set; }
        /// <summary>
        /// Key for both the contacts lookup and the client users lookup.
        /// </summary>
        [Parameter]
        public string ClientId { get; set; }
        /// <summary>
        /// Only used to build the default subject line.
        /// </summary>
        [Parameter]
        public string SowNumber { get; set; }
        /// <summary>
        /// Raised only after the server answers OK to the send request, before the panel is hidden.
        /// </summary>
        [Parameter]
        public EventCallback OnSent { get; set; }

        /// <summary>
        /// The toolbar list must exist before the first render, because RenderEmailForm passes it
        /// straight to the editor's Tools attribute.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await BuildTaskEditorMenu();

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Groups the editor toolbar into three button groups: character styling, lists, and links.
        /// Inserting at 0, 1 and 2 into a new empty list gives the same order as appending, and
        /// that list order is the order the groups appear on the toolbar.
        /// </summary>
        private async Task BuildTaskEditorMenu()
        {
            _editorCustomTools = new List<IEditorTool>();

            // Group the built-in buttons for character styling in their own button group
            var editorButtonGroup = new EditorButtonGroup(
                new Bold(),
                new Italic(),
                new Underline()
            );

            _editorCustomTools.Insert(0, editorButtonGroup);
            var editorButtonGroup2 = new EditorButtonGroup(
                new OrderedList(),
                new UnorderedList()
            );

            _editorCustomTools.Insert(1, editorButtonGroup2);

            var editorButtonGroup3 = new EditorButtonGroup(
                new CreateLink(),
                new Unlink()
            );

            _editorCustomTools.Insert(2, editorButtonGroup3);
        }

        /// <summary>
        /// Entry point used by the parent to open the panel for one contact. Each call discards
        /// earlier attachments and edits and starts a new model, e.g. SowNumber "42" gives the
        /// subject "Statement of Work #42 is attached", with the given email as the only
        /// preselected recipient.
        /// </summary>
        public async Task AddEditAsync(string clientContactEmail)
        {
            _sowFiles = new List<StatementOfWorkFile>();

            _model = new SowEmailModel()
            {
                SowId = SowId,
                Targets = new List<string>(1) { clientContactEmail },
                Subject = $"Statement of Work #{SowNumber} is attached",
                Body = "Please find the attached Statement of Work we have prepared for you. If you have any questions or concerns, please click the button below to visit Brightline Support and create a ticket. If everything looks good, you can log into Brightline Support and digitally sign the Statement of Work."
            };

            // The panel is shown before the lookups finish, so the form appears at once and the
            // recipient options fill in when LoadDataAsync completes.
            await _offcanvas.ShowAsync();
            await LoadDataAsync(clientContactEmail); 
        }

        protected async Task LoadDataAsync(string clientContactEmail)
        {
            // Seeding with the contact's email keeps it first in the options list and makes sure
            // the preselected recipient is one of the choices even if neither lookup returns it.
            _availabaleEmails = new List<string>(new[] { clientContactEmail });
            // Both lookups run concurrently and each writes its own field; if either throws, the
            // exception escapes here and the merge and redraw below are skipped.
            await Task.WhenAll(
                LoadClientContacts(),
                LoadClientUsers()
            );

            _availabaleEmails.AddRange(_clientContacts.Select(x => x.Email));
            _availabaleEmails.AddRange(_clientUsers.Select(x => x.Email));
            _availabaleEmails = _availabaleEmails.Distinct().ToList();

            // This method is reached from a parent's call rather than from one of this component's
            // own event handlers, so a redraw is requested explicitly to show the new options.
            StateHasChanged();
        }

        private async Task LoadClientContacts()
        {
            _clientContacts = await ClientService.GetClientContactViewModels(ClientId);
        }

        private async Task LoadClientUsers()
        {
            _clientUsers = await UserService.GetClientUsers(ClientId);
        }

        /// <summary>
        /// Called through the form's OnValidSubmit, so data-annotation validation on the model has
        /// already passed when it runs.
        /// </summary>
        public async Task SendEmail()
        {
            if (_model is null)
            {
                return;
            }

            // Disables Send before the request so a double click cannot post the email twice.
            _sendEnabled = false;

            // Attachments are taken from the uploaded file records at send time, so files removed
            // with DeleteFile are left out.
            _model.AttachmentIds = _sowFiles.Select(x => x.Id).ToList();
            var result = await SowService.SendSOWEmail(_model);

            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("SOW sent successfully");
                await OnSent.InvokeAsync();
                await _offcanvas?.HideAsync();
            }
            else
            {
                MessengerService.AddError("Failed to send SOW");
                // Only the failure path turns Send back on, so the user can retry after the error
                // message.
                _sendEnabled = true;
            }
        }

        /// <summary>
        /// Handles the upload control's success event. For an upload, it reads the JSON reply from
        /// the upload endpoint, records it as a SOW file linked to SowId, and keeps the server's
        /// copy; other operations only re-enable Send.
        /// </summary>
        public async Task UploadOnSuccess(UploadSuccessEventArgs e)
        {
            if (e.Operation == UploadOperationType.Upload)
            {
                // Parse the response from the file upload
                var response = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new System.Text.Json.JsonSerializerOptions()
                {
                    PropertyNameCaseInsensitive = true
                });
                // A JSON body of null deserializes to null, in which case no file record is
                // created.
                if (response is not null)
                {
                    // Id from the upload reply is kept as AzureFileId, while the record's own Id
                    // comes from the server reply read below.
                    var file = new StatementOfWorkFile()
                    {
                        FileName = response.FileName,
                        ContentType = response.ContentType,
                        FileSizeInBytes = response.FileSizeInBytes,
                        OriginalFileName = response.OriginalFileName,
                        OriginalFolderName = response.OriginalFolderName,
                        Url = response.Url,
                        SowId = SowId,
                        AzureFileId = response.Id,
                    };

                    var result = await SowService.CreateSowFile(file);

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The created record carries the server-assigned Id that SendEmail and
                        // DeleteFile rely on, so the local object built above is not stored.
                        var createdFile = await result.Content.ReadFromJsonAsync<StatementOfWorkFile>();
                        if (createdFile is not null)
                        {
                            _sowFiles.Add(createdFile);
                        }
                    }
                }
            }

            // Runs whatever the outcome of the record creation, ending the lock UploadOnUpload set
            // when the upload started.
            _sendEnabled = true;
        }

        private async Task UploadOnSelect(UploadSelectEventArgs e)
        {

        }

        /// <summary>
        /// Ends the lock set in UploadOnUpload when the upload fails, so a failed upload does not
        /// leave Send disabled.
        /// </summary>
        public async Task UploadOnError(UploadErrorEventArgs e)
        {
            _sendEnabled = true;
        }

        /// <summary>
        /// Removes the file record on the server first and drops it from the list only on an OK
        /// reply, so the attachment list keeps matching the server on failure.
        /// </summary>
        private async Task DeleteFile(string fileId)
        {
            var response = await SowService.DeleteSowFile(fileId);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("File removed successfully");

                _sowFiles.RemoveAll(x => x.Id == fileId);
            }
            else
            {
                MessengerService.AddError("Failed to remove file");
            }
        }

        public async Task UploadOnUpload(UploadEventArgs e)
        {
#pragma warning disable CS8600
#pragma warning disable CS8604
            string token = null;
#pragma warning restore CS8600
#pragma warning restore CS8604

            // Adds an Authorization header to the upload control's own HTTP request.
            e.RequestHeaders.Add("Authorization", $"Bearer {token}");

            // Send stays disabled until the OnSuccess or OnError handler runs, so an email cannot
            // go out while a file is still uploading.
            _sendEnabled = false;
        }

        public List<IEditorTool> _editorCustomTools { get; set; }

        /// <summary>
        /// Wraps everything in the layout and an AuthorizeView for the "Company User" policy:
        /// authorized users get the offcanvas, anyone else is redirected to "/". Each
        /// RenderFragment lambda numbers its frames from 0, and Blazor uses these fixed sequence
        /// numbers to diff renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                layoutBuilder.AddAttribute(3, "Policy", "Company User");
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderOffcanvas));
                layoutBuilder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => RenderRedirect));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderRedirect(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RedirectTo>(0);
            builder.AddAttribute(1, "Url", "/");
            builder.CloseComponent();
        }

        private void RenderOffcanvas(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, @"<style>
                .SowEmailEditOffcanvas div.k-editor-content div.k-content {
                    font-family: 'Figtree', sans-serif !important;
                }
            </style>");

            builder.OpenComponent<HxOffcanvas>(1);
            builder.AddAttribute(2, "Size", (OffcanvasSize?)OffcanvasSize.Large);
            builder.AddAttribute(3, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
            builder.AddAttribute(4, "ShowCloseButton", (bool?)false);
            builder.AddAttribute(5, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddMarkupContent(0, "<span>Email SOW</span>");
            }));
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)RenderOffcanvasBody);
            builder.AddAttribute(7, "FooterTemplate", (RenderFragment)RenderOffcanvasFooter);
            // Stores the offcanvas instance so AddEditAsync, SendEmail and the Cancel button can
            // show and hide it.
            builder.AddComponentReferenceCapture(8, reference => _offcanvas = (HxOffcanvas)reference);
            builder.CloseComponent();
        }

        private void RenderOffcanvasBody(RenderTreeBuilder builder)
        {
            // Nothing renders in the body until AddEditAsync has set the model, because the form
            // fields bind to _model directly.
            if (_model is null || _offcanvas is null)
            {
                return;
            }

            builder.OpenComponent<HxCard>(0);
            builder.AddAttribute(1, "CssClass", "");
            builder.AddAttribute(2, "BodyTemplate", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<EditForm>(0);
                cardBuilder.AddAttribute(1, "Model", (object)_model);
                cardBuilder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendEmail));
                // The Send button lives in the footer, outside this form, and reaches it through
                // this id via its FormId attribute.
                cardBuilder.AddAttribute(3, "id", "sendEmailForm");
                cardBuilder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => RenderEmailForm));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderEmailForm(RenderTreeBuilder builder)
        {
            // Applies the model's data-annotation rules, so invalid input stops OnValidSubmit and
            // SendEmail never runs.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row gy-3");

            // Recipients
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-12");
            builder.OpenComponent<HxMultiSelect<string, string>>(5);
            builder.AddAttribute(6, "Label", "Recipients");
            builder.AddAttribute(7, "LabelCssClass", "small text-muted");
            builder.AddAttribute(8, "Data", (IEnumerable<string>)_availabaleEmails);
            builder.AddAttribute(9, "TextSelector", new System.Func<string, string>(email => email));
            builder.AddAttribute(10, "ValueSelector", new System.Func<string, string>(email => email));
            // Value, ValueChanged and ValueExpression form a two-way binding; the expression tells
            // validation which model field error messages belong to.
            builder.AddAttribute(11, "Value", _model.Targets);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.Targets = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<System.Func<List<string>>>)(() => _model.Targets));
            builder.CloseComponent();
            builder.CloseElement();

            // Subject
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md-12");
            builder.OpenComponent<HxInputText>(16);
            builder.AddAttribute(17, "Label", "Subject");
            builder.AddAttribute(18, "LabelCssClass", "small text-muted");
            builder.AddAttribute(19, "Value", _model.Subject);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Subject = value));
            builder.AddAttribute(21, "ValueExpression", (Expression<System.Func<string>>)(() => _model.Subject));
            builder.CloseComponent();
            builder.CloseElement();

            // Body
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-12");
            builder.AddMarkupContent(24, "<label class=\"small text-muted\">Body</label>");
            builder.OpenComponent<TelerikEditor>(25);
            builder.AddAttribute(26, "Height", "400px");
            builder.AddAttribute(27, "Width", "100%");
            // Div mode puts the editable content in the page DOM instead of an iframe, so
            // page-level CSS such as the style block at the top of RenderOffcanvas can reach it.
            builder.AddAttribute(28, "EditMode", Telerik.Blazor.EditorEditMode.Div);
            builder.AddAttribute(29, "Tools", _editorCustomTools);
            builder.AddAttribute(30, "Value", _model.Body);
            builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Body = value));
            builder.AddAttribute(32, "ValueExpression", (Expression<System.Func<string>>)(() => _model.Body));
            builder.CloseComponent();
            builder.CloseElement();

            // Attached files
            if (_sowFiles != null && _sowFiles.Count > 0)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "col-md-12");
                builder.AddMarkupContent(35, "<label class=\"small text-muted\">Attached Files</label>");
                builder.OpenComponent<HxListGroup>(36);
                builder.AddAttribute(37, "ChildContent", (RenderFragment)RenderAttachedFiles);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Upload
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-md-12");
            builder.AddMarkupContent(40, "<label class=\"small text-muted\">Upload Additional Attachments</label>");
            builder.OpenComponent<TelerikUpload>(41);
            builder.AddAttribute(42, "SaveUrl", "/api/file/UploadSecureFile");
            builder.AddAttribute(43, "RemoveUrl", "/api/Offers/RemoveUpc");
            builder.AddAttribute(44, "SaveField", "file");
            builder.AddAttribute(45, "RemoveField", "fileToRemove");
            // The limit is in bytes: 1,024,000,000 bytes is about 976.6 MiB.
            builder.AddAttribute(46, "MaxFileSize", (long?)1024000000L);
            // One file per selection, so each success event carries exactly one uploaded file.
            builder.AddAttribute(47, "Multiple", false);
            builder.AddAttribute(48, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
            builder.AddAttribute(49, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
            builder.AddAttribute(50, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
            builder.AddAttribute(51, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
            builder.AddAttribute(52, "Class", "");
            builder.AddComponentReferenceCapture(53, reference => _upload = (TelerikUpload)reference);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderAttachedFiles(RenderTreeBuilder builder)
        {
            // Each pass gets its own file variable, so each trash icon's click handler deletes the
            // record for its own row.
            foreach (var file in _sowFiles)
            {
                builder.OpenComponent<HxListGroupItem>(0);
                builder.AddAttribute(1, "CssClass", "d-flex justify-content-between align-items-start");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenElement(0, "span");
                    itemBuilder.AddContent(1, file.OriginalFileName);
                    itemBuilder.CloseElement();

                    itemBuilder.OpenElement(2, "div");
                    itemBuilder.OpenElement(3, "span");
                    itemBuilder.AddContent(4, FileHelper.FormatFileSize(file.FileSizeInBytes));
                    itemBuilder.CloseElement();

                    itemBuilder.OpenComponent<HxTooltip>(5);
                    itemBuilder.AddAttribute(6, "Text", "Remove attachment from email");
                    itemBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<HxIcon>(0);
                        tooltipBuilder.AddAttribute(1, "Icon", (IconBase)BootstrapIcon.Trash);
                        tooltipBuilder.AddAttribute(2, "style", "margin-left: 8px;");
                        tooltipBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteFile(file.Id)));
                        tooltipBuilder.CloseComponent();
                    }));
                    itemBuilder.CloseComponent();
                    itemBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        private void RenderOffcanvasFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100");
            builder.AddMarkupContent(2, "<div style=\"float: left;\"><span class=\"small text-muted\">** This will also change the status to Submitted</span></div>");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "float: right;");

            builder.OpenComponent<HxButton>(5);
            builder.AddAttribute(6, "Color", (ThemeColor?)ThemeColor.Secondary);
            builder.AddAttribute(7, "Text", "Cancel");
            // Hides the panel without clearing the model or files; the next AddEditAsync replaces
            // both anyway.
            builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _offcanvas.HideAsync()));
            builder.CloseComponent();

            // Submits the form with id "sendEmailForm", which runs validation and then SendEmail.
            builder.OpenComponent<HxSubmit>(9);
            builder.AddAttribute(10, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(11, "Icon", (IconBase)BootstrapIcon.Envelope);
            builder.AddAttribute(12, "Text", "Send");
            builder.AddAttribute(13, "FormId", "sendEmailForm");
            builder.AddAttribute(14, "Enabled", (bool?)_sendEnabled);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns prerendering off, so the component renders only once the
            /// WebAssembly runtime is running in the browser.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
