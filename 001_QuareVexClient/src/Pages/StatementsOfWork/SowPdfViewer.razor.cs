/*
 * Shows the generated PDF of one statement of work in a Telerik viewer and, while the record has
 * no ObnoliaSignature, a side form for signing it. On first initialization PreviewPdf loads the
 * edit model for the route's SowId. It then fills the signature model with the current time and an
 * IP address obtained through JavaScript, fetches the PDF bytes from SowService, and stores them
 * in FileData for the viewer. BuildRenderTree puts all content behind an AuthorizeView using the
 * "Company User" policy; authorized users see a loader until the model arrives, then the viewer
 * and, when unsigned, the form. The toolbar's Refresh button reloads only the bytes through
 * RefreshPdf, and a valid form submit posts the signature model through SaveSignature.
 */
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
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models.StatementsOfWork;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    /// <summary>
    /// The attribute below sets interactive WebAssembly rendering with prerendering off, so
    /// lifecycle methods and JS interop run in the browser rather than during a server prerender.
    /// </summary>
    [Route("/statementsofwork/pdf/{sowId}")]
    [Layout(typeof(MainLayout))]
    [SowPdfViewer.NoPrerenderWebAssemblyRenderMode]
    public class SowPdfViewer : ComponentBase
    {
        /// <summary>
        /// Bound from the {sowId} route segment and passed unchanged to SowService.GetSowEditModel.
        /// </summary>
        [Parameter]
        public string SowId { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private SowService SowService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildAuthorizedContent each time the viewer renders.
        /// RefreshPdf calls Rebind on it, and the Refresh button that triggers that call lives
        /// inside the viewer's own toolbar.
        /// </summary>
        public TelerikPdfViewer PdfViewerRef { get; set; }

        private TelerikSignature _signature { get; set; }

        /// <summary>
        /// Raw PDF bytes handed to the viewer's Data parameter; reset to null before each fetch and
        /// left null if the fetch fails.
        /// </summary>
        public byte[] FileData { get; set; }

        /// <summary>
        /// Stays null until GetSowEditModel returns a value; while null, BuildAuthorizedContent
        /// shows only the loader, and RefreshPdf does nothing.
        /// </summary>
        private SowEditModel _model;

        /// <summary>
        /// Turned on only after a successful first load of an unsigned record; BuildSignatureForm
        /// renders the signature pad only while this is true.
        /// </summary>
        private bool _showSignature = false;

        /// <summary>
        /// Starts as an empty instance so the EditForm always has a model; PreviewPdf replaces it
        /// with one carrying SowId, DateSigned and IpAddress when the record is unsigned.
        /// </summary>
        private SowSignatureEditModel _signatureModel = new SowSignatureEditModel();

        /// <summary>
        /// Bootstrap grid width of the viewer column: 12 fills the row when signed, while 9 leaves
        /// exactly the 3 columns that _signatureCssClass takes, since 9 + 3 = 12.
        /// </summary>
        private string _viewerCssClass = "col-md-12";

        private string _signatureCssClass = "col-md-3";

        /// <summary>
        /// Adds nothing to the base behaviour; loading runs only from OnInitializedAsync, so a new
        /// SowId on the same instance does not run PreviewPdf again.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await PreviewPdf();
        }

        public async Task PreviewPdf()
        {
            // A null model ends the method at once, so FileData stays null and the page keeps
            // showing the "Building PDF" loader.
            _model = await SowService.GetSowEditModel(SowId);

            if (_model == null)
            {
                return;
            }

            _viewerCssClass = _model?.ObnoliaSignature != null ? "col-md-12" : "col-md-9";

            // Cleared before the request so the viewer gets null instead of bytes from an earlier
            // load while the new request is in flight.
            FileData = null;

            if (_model.ObnoliaSignature == null)
            {
                _signatureModel = new SowSignatureEditModel
                {
                    SowId = _model.Id,
                    DateSigned = DateTime.Now,
                    IpAddress = await GetIpAddress()
                };
            }

            HttpResponseMessage result = await SowService.CreateSowByteArray(_model.Id);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                // The body is JSON; System.Text.Json reads a byte[] from a base64 string, so the
                // server's array comes back as the file's bytes.
                byte[] responseContent = await result.Content.ReadFromJsonAsync<byte[]>();

                FileData = responseContent;

                // This render happens before _showSignature is set, so the pad first appears on
                // the render that follows once initialization completes.
                StateHasChanged();

                if (_model.ObnoliaSignature == null)
                {
                    _showSignature = true;
                }
            }
            else
            {
                // On failure the response body is read as plain text and appended to the fixed
                // prefix. An empty body leaves just the prefix.
                string errorMessage = await result.Content.ReadAsStringAsync();

                MessengerService.AddError("Error loading PDF. " + errorMessage);
            }
        }

        private async Task RefreshPdf()
        {
            if (_model == null)
            {
                return;
            }

            FileData = null;

            HttpResponseMessage result = await SowService.CreateSowByteArray(_model.Id);

            if (result.StatusCode == HttpStatusCode.OK)
            {
                byte[] responseContent = await result.Content.ReadFromJsonAsync<byte[]>();

                FileData = responseContent;

                // Rebind makes the already-rendered viewer reload from the new FileData; unlike
                // PreviewPdf, this path leaves the signature model and _showSignature untouched.
                PdfViewerRef.Rebind();

                StateHasChanged();
            }
            else
            {
                string errorMessage = await result.Content.ReadAsStringAsync();

                // Failure handling matches PreviewPdf: the plain-text response body follows the
                // fixed prefix, and FileData stays null.
                MessengerService.AddError("Error loading PDF. " + errorMessage);
            }
        }


        [Inject]
        public IJSRuntime jsRuntime { get; set; }

        public async Task<string> GetIpAddress()
        {
            try
            {
                // Calls a browser-side JavaScript function named getIpAddress and expects a string
                // back.
                var locException = await jsRuntime.InvokeAsync<string>("getIpAddress").ConfigureAwait(true);
                return locException;
            }
            catch (Exception)
            {
                // Any failure, including a missing function or a network error inside it, yields
                // an empty string instead of breaking PreviewPdf.
                return string.Empty;
            }
        }

        private async Task SaveSignature()
        {
            // Invoked from the EditForm's OnValidSubmit, so DataAnnotationsValidator has already
            // accepted _signatureModel by the time this runs.
            if (_signatureModel == null)
            {
                return;
            }

            HttpResponseMessage result = await SowService.AddSowSignature(_signatureModel);

            // Only a 200 status counts as success; any other status, such as 201 or 204, shows the
            // failure message. Neither branch reloads the model or hides the form.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Signature saved successfully");
            }
            else
            {
                MessengerService.AddError("Signature save failed");
            }
        }

        private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
        {
            // Sets the name of the downloaded file. SowNumber 42 gives "SOW-42-" followed by the
            // local date as eight digits, year then month then day.
            args.FileName = $"SOW-{_model.SowNumber}-{DateTime.Now:yyyyMMdd}";
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames between renders;
        /// they must stay constant per source position and never be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                layoutBuilder.AddComponentParameter(3, "Policy", "Company User");
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => BuildAuthorizedContent));
                // Users who fail the policy get a RedirectTo component with Url "/" in place of
                // the page content.
                layoutBuilder.AddAttribute(131, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
                {
                    notAuthorizedBuilder.OpenComponent<RedirectTo>(132);
                    notAuthorizedBuilder.AddComponentParameter(133, "Url", "/");
                    notAuthorizedBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out a row holding the viewer column and, for unsigned records, the signature
        /// column, whose widths come from the CSS class fields set in PreviewPdf.
        /// </summary>
        private void BuildAuthorizedContent(RenderTreeBuilder builder)
        {
            if (_model == null)
            {
                builder.OpenComponent<TelerikLoaderContainer>(129);
                builder.AddComponentParameter(130, "Text", "Building PDF");
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.AddAttribute(7, "style", "margin-top: 8px;");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", _viewerCssClass);
            builder.OpenComponent<TelerikPdfViewer>(10);
            builder.AddComponentParameter(11, "Width", "100%");
            builder.AddComponentParameter(12, "Height", "92vh");
            // FileData is null until a load succeeds and is null again while RefreshPdf is
            // fetching.
            builder.AddComponentParameter(13, "Data", FileData);
            builder.AddComponentParameter(14, "Zoom", 1m);
            // OnPdfDownload only changes the file name in the event args; the download tool in the
            // toolbar raises it.
            builder.AddComponentParameter(15, "OnDownload", EventCallback.Factory.Create<PdfViewerDownloadEventArgs>(this, OnPdfDownload));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildPdfToolBar);
            // Captures the live viewer instance on each render so RefreshPdf can call Rebind on
            // it.
            builder.AddComponentReferenceCapture(44, value => PdfViewerRef = (TelerikPdfViewer)value);
            builder.CloseComponent();
            builder.CloseElement();

            // The signature panel is rendered only while the document has no ObnoliaSignature.
            // This matches the column split chosen in PreviewPdf.
            if (_model?.ObnoliaSignature == null)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", _signatureCssClass);
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "row");
                builder.OpenComponent<EditForm>(49);
                builder.AddComponentParameter(50, "Model", _signatureModel);
                builder.AddComponentParameter(51, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSignature));
                // The form's content ignores the EditContext argument and builds the fields
                // straight from _signatureModel.
                builder.AddAttribute(52, "ChildContent", (RenderFragment<EditContext>)(context => BuildSignatureForm));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the viewer's toolbar from left to right: a custom Refresh button, a separator,
        /// download and print, a spacer, the pager, another spacer, then zoom, selection and
        /// search.
        /// </summary>
        private void BuildPdfToolBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PdfViewerToolBar>(17);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(toolBuilder =>
            {
                toolBuilder.OpenComponent<PdfViewerToolBarCustomTool>(19);
                toolBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(customBuilder =>
                {
                    customBuilder.OpenComponent<HxButton>(21);
                    customBuilder.AddComponentParameter(22, "Color", (ThemeColor?)ThemeColor.Primary);
                    customBuilder.AddComponentParameter(23, "Text", "Refresh");
                    customBuilder.AddComponentParameter(24, "Icon", (IconBase)BootstrapIcon.Recycle);
                    // Wires the button to RefreshPdf, which fetches the bytes again from
                    // SowService.CreateSowByteArray.
                    customBuilder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshPdf));
                    customBuilder.CloseComponent();
                }));
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarSeparator>(27);
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarDownloadTool>(29);
                toolBuilder.CloseComponent();
                toolBuilder.OpenComponent<PdfViewerToolBarPrintTool>(31);
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarSpacer>(33);
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarPagerTool>(35);
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarSpacer>(37);
                toolBuilder.CloseComponent();

                toolBuilder.OpenComponent<PdfViewerToolBarZoomTool>(39);
                toolBuilder.CloseComponent();
                toolBuilder.OpenComponent<PdfViewerToolBarSelectionTool>(41);
                toolBuilder.CloseComponent();
                toolBuilder.OpenComponent<PdfViewerToolBarSearchTool>(43);
                toolBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildSignatureForm(RenderTreeBuilder builder)
        {
            // Checks data-annotation attributes on _signatureModel; until they pass, OnValidSubmit
            // does not run and ValidationMessage shows the errors.
            builder.OpenComponent<DataAnnotationsValidator>(53);
            builder.CloseComponent();
            builder.AddMarkupContent(55, "<div class=\"col-md\"><h4>Digital Signature</h4></div>\r\n");

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "row");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "col-md");
            builder.OpenComponent<HxInputText>(60);
            builder.AddComponentParameter(61, "Label", "Please type your full name");
            builder.AddComponentParameter(62, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(63, "Value", _signatureModel.TypedName);
            // Two-way binding by hand: ValueChanged writes the typed text back to the model, and
            // ValueExpression lets validation find the TypedName field.
            builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _signatureModel.TypedName = value; }));
            builder.AddComponentParameter(65, "ValueExpression", (Expression<Func<string>>)(() => _signatureModel.TypedName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "row");
            builder.AddAttribute(69, "style", "margin-top: 8px;");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "col-md");
            builder.OpenComponent<HxInputText>(72);
            builder.AddComponentParameter(73, "Label", "Position / Title");
            builder.AddComponentParameter(74, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(75, "Value", _signatureModel.Title);
            builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _signatureModel.Title = value; }));
            builder.AddComponentParameter(77, "ValueExpression", (Expression<Func<string>>)(() => _signatureModel.Title));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "row");
            builder.AddAttribute(81, "style", "margin-top: 8px;");
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "col-md");
            builder.OpenComponent<HxInputText>(84);
            // Display-only date field: it is disabled and has no ValueChanged, so DateSignedString
            // changes only through the model.
            builder.AddComponentParameter(85, "Value", _signatureModel.DateSignedString);
            builder.AddComponentParameter(86, "ValueExpression", (Expression<Func<string>>)(() => _signatureModel.DateSignedString));
            builder.AddComponentParameter(87, "Label", "Date");
            builder.AddComponentParameter(88, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(89, "Enabled", (bool?)false);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "col-md");
            builder.OpenComponent<HxInputText>(93);
            builder.AddComponentParameter(94, "Label", "IP Address");
            builder.AddComponentParameter(95, "LabelCssClass", "small text-muted");
            builder.AddComponentParameter(96, "Enabled", (bool?)false);
            // Disabled, so the value shown is the one PreviewPdf filled in from GetIpAddress.
            builder.AddComponentParameter(97, "Value", _signatureModel.IpAddress);
            builder.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _signatureModel.IpAddress = value; }));
            builder.AddComponentParameter(99, "ValueExpression", (Expression<Func<string>>)(() => _signatureModel.IpAddress));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "row");
            builder.AddAttribute(103, "style", "margin-top: 8px;");
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "col-md");
            // The pad appears only after a successful first PDF load of an unsigned record. If the
            // load fails, the rest of the form still shows but the pad does not.
            if (_showSignature)
            {
                builder.OpenComponent<TelerikSignature>(106);
                builder.AddComponentParameter(107, "Width", "400px");
                builder.AddComponentParameter(108, "Height", "150px");
                // The pad's value is a string stored in SigBase64, bound both ways like the text
                // inputs.
                builder.AddComponentParameter(109, "Value", _signatureModel.SigBase64);
                builder.AddComponentParameter(110, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _signatureModel.SigBase64 = value; }));
                builder.AddComponentParameter(111, "ValueExpression", (Expression<Func<string>>)(() => _signatureModel.SigBase64));
                builder.AddComponentReferenceCapture(112, value => _signature = (TelerikSignature)value);
                builder.CloseComponent();

                builder.OpenComponent<ValidationMessage<string>>(114);
                // Shows validation errors tied to SigBase64 right under the pad.
                builder.AddComponentParameter(115, "For", (Expression<Func<string>>)(() => _signatureModel.SigBase64));
                builder.AddAttribute(116, "class", "small text-danger");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(118, "<div class=\"row\" style=\"margin-top: 8px;\"><div class=\"col-md\"><p class=\"text-muted small\">\r\n                                                By clicking 'Complete Signature' you agree to the terms and conditions of this Statement of Work.\r\n                                            </p></div></div>\r\n");

            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "row");
            builder.AddAttribute(121, "style", "margin-top: 8px;");
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "col-md");
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "d-grid gap-2");
            // Submits the EditForm, which validates and then calls SaveSignature; it is the only
            // way the signature gets posted.
            builder.OpenComponent<HxSubmit>(126);
            builder.AddComponentParameter(127, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(128, "Text", "Complete Signature");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns off prerendering for this interactive WebAssembly render mode.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
