/*
 * Shows a dialog that emails one QuickBooks invoice to an address that is either looked up or
 * typed in. Show clears the email, error and button state, stores the invoice id and opens the
 * captured HxModal. It then awaits GetClientEmail, which asks QuickbooksService for the client
 * linked to the QuickBooks customer id. While neither an email nor an error is set, the body shows
 * a spinner. A found email fills an editable field; a failed lookup shows the error together with
 * a field for an ad hoc address. The ClientEmail and AdhocEmail setters re-check the address to
 * enable the Email button. EmailInvoice sends to the client email, or to the ad hoc one when there
 * is none, and then hides the dialog.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Quickbooks;
using System.Net;
using System.Linq.Expressions;
using QuareVex.Shared.Helpers;

namespace QuareVex.Client.Pages.Billing
{
    [QuickbooksEmailInvoiceModal.WebAssemblyNoPrerender]
    public class QuickbooksEmailInvoiceModal : ComponentBase
    {
        [Parameter]
        public string? InvoiceId { get; set; }

        /// <summary>
        /// BuildRenderTree branches on whether this field is null. Null shows the spinner or the
        /// error with the ad hoc field; any other value shows the client email field.
        /// </summary>
        private string? _clientEmail { get; set; }
        /// <summary>
        /// The getter turns null into an empty string for the input. The setter stores the edited
        /// value and sets _emailButtonEnabled from RegexHelper.IsValidEmail, so the button follows
        /// the latest edit.
        /// </summary>
        private string? ClientEmail
        {
            get { return _clientEmail ?? ""; }
            set
            {
                _clientEmail = value;
                _emailButtonEnabled = RegexHelper.IsValidEmail(_clientEmail);
            }
        }
        /// <summary>
        /// Holds the address typed after a failed lookup. EmailInvoice uses it only when
        /// _clientEmail is null.
        /// </summary>
        private string? _adhocEmail { get; set; }
        /// <summary>
        /// Works like ClientEmail: it shows an empty string in place of null, and each edit
        /// re-validates the address and sets the Email button state from that result alone.
        /// </summary>
        private string? AdhocEmail
        {
            get { return _adhocEmail ?? ""; }
            set
            {
                _adhocEmail = value;
                _emailButtonEnabled = RegexHelper.IsValidEmail(_adhocEmail);
            }
        }
        /// <summary>
        /// Set only when the lookup returns no client or a client with no contact email. Together
        /// with _clientEmail it selects which body branch is rendered.
        /// </summary>
        private string? _errorMessage { get; set; }

        [Inject]
        private QuickbooksService QuickbooksService { get; set; }
        [Inject]
        private IHxMessengerService MessengerService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }



        /// <summary>
        /// Reference to the HxModal, captured while rendering. Show, EmailInvoice and Cancel all
        /// call it, so each needs at least one render first.
        /// </summary>
        private HxModal? _deleteModal;
        /// <summary>
        /// Feeds the Email button's Enabled parameter. It stays false until a lookup finds an email
        /// or a typed address passes RegexHelper.IsValidEmail.
        /// </summary>
        private bool _emailButtonEnabled = false;

        public async Task Show(string invoiceId, string quickbooksCustomerId)
        {
            // Clearing these fields before opening makes a reopened dialog show the spinner rather
            // than the previous invoice's address or error.
            _clientEmail = null;
            _errorMessage = null;
            _emailButtonEnabled = false;
            InvoiceId = invoiceId;
            // The dialog opens before the lookup starts, so the spinner is visible while
            // GetClientEmail waits on the service.
            await _deleteModal.ShowAsync();
            await GetClientEmail(quickbooksCustomerId);
        }

        public async Task EmailInvoice()
        {
            if (InvoiceId == null) return;
            // For example, if the lookup found an address, that address is sent even when an ad
            // hoc one was typed earlier. After a failed lookup _clientEmail is null, so the typed
            // address is used.
            var emailTo = _clientEmail ?? _adhocEmail;
            var res = await QuickbooksService.EmailInvoiceToClient(InvoiceId, emailTo);
            // Only an exact 200 OK counts as success. Both outcomes post through AddInformation
            // before the dialog is hidden.
            if (res.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Invoice emailed successfully");
            }
            else
            {
                MessengerService.AddInformation("Error emailing invoice. Please try again or contact support.");
            }
            await _deleteModal.HideAsync();
        }

        /// <summary>
        /// Called from Show after the dialog is already open, and it updates fields that decide
        /// which body branch renders.
        /// </summary>
        private async Task GetClientEmail(string quickbooksCustomerId)
        {
            // Without an invoice id the lookup is skipped. Neither field is set, so the spinner
            // branch stays on screen.
            if (InvoiceId == null) return;
            var client = await QuickbooksService.GetClientFromQuickbooksId(quickbooksCustomerId);
            // A client whose ContactEmail is empty is handled the same way as a missing client and
            // goes to the error branch.
            if (client != null && !string.IsNullOrEmpty(client.ContactEmail))
            {
                _clientEmail = client.ContactEmail;
                // The found address enables the button directly, without passing through
                // RegexHelper.IsValidEmail as typed edits do.
                _emailButtonEnabled = true;
            }
            else
            {
                _errorMessage = "Email not found. This may indicate that the Quickbooks invoice is not associated with a client account.";
            }
            // Requests a re-render of this component so the spinner is replaced by the email field
            // or by the error and ad hoc field.
            StateHasChanged();
        }

        /// <summary>
        /// The body is a TelerikLayout-wrapped HxModal with a static backdrop and no Escape
        /// handling or close button. The integer sequence numbers identify each call site for
        /// Blazor's diffing and must stay fixed and unique.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<HxModal>(2);
                layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
                layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
                layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
                layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
                layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
                layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenElement(9, "div");
                    bodyBuilder.AddAttribute(10, "class", "row");
                    bodyBuilder.OpenElement(11, "div");
                    bodyBuilder.AddAttribute(12, "class", "col-md");
                    bodyBuilder.AddAttribute(13, "style", "text-align: center;");
                    // Three states follow from two fields. When both are null, the spinner shows.
                    // When only _errorMessage is set, the error and ad hoc field show. When
                    // _clientEmail is set, the editable Send To field shows regardless of the
                    // error.
                    if (_clientEmail == null)
                    {
                        if (_errorMessage != null)
                        {
                            bodyBuilder.OpenElement(14, "div");
                            bodyBuilder.AddAttribute(15, "class", "row");
                            bodyBuilder.OpenElement(16, "div");
                            bodyBuilder.AddAttribute(17, "class", "col-md");
                            bodyBuilder.AddAttribute(18, "style", "text-align:center;");
                            bodyBuilder.OpenElement(19, "p");
                            bodyBuilder.AddAttribute(20, "class", "text-primary small");
                            bodyBuilder.AddContent(21, _errorMessage);
                            bodyBuilder.CloseElement();
                            bodyBuilder.AddMarkupContent(22, "<p class=\"small\">You can enter a valid email address below.</p>");
                            bodyBuilder.CloseElement();
                            bodyBuilder.CloseElement();

                            bodyBuilder.OpenElement(23, "div");
                            bodyBuilder.AddAttribute(24, "class", "row");
                            bodyBuilder.OpenElement(25, "div");
                            bodyBuilder.AddAttribute(26, "class", "col-md");
                            bodyBuilder.OpenElement(27, "div");
                            bodyBuilder.AddAttribute(28, "class", "col-md");
                            bodyBuilder.OpenComponent<HxInputText>(29);
                            bodyBuilder.AddComponentParameter(30, "Type", InputType.Email);
                            bodyBuilder.AddComponentParameter(31, "Label", "Send To:");
                            // OnChange binding writes AdhocEmail on the input's change event
                            // rather than on each keystroke, so the Email button updates once the
                            // field is committed.
                            bodyBuilder.AddComponentParameter(32, "BindEvent", BindEvent.OnChange);
                            bodyBuilder.AddComponentParameter(33, "Value", AdhocEmail);
                            bodyBuilder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { AdhocEmail = value; }));
                            bodyBuilder.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => AdhocEmail));
                            bodyBuilder.CloseComponent();
                            bodyBuilder.CloseElement();
                            bodyBuilder.CloseElement();
                            bodyBuilder.CloseElement();
                        }
                        else
                        {
                            bodyBuilder.OpenElement(36, "div");
                            bodyBuilder.AddAttribute(37, "class", "row");
                            bodyBuilder.OpenElement(38, "div");
                            bodyBuilder.AddAttribute(39, "class", "col-md");
                            bodyBuilder.AddAttribute(40, "style", "text-align:center; margin: 20px;");
                            bodyBuilder.OpenComponent<HxSpinner>(41);
                            bodyBuilder.AddComponentParameter(42, "Color", ThemeColor.Primary);
                            bodyBuilder.CloseComponent();
                            bodyBuilder.CloseElement();
                            bodyBuilder.CloseElement();
                            bodyBuilder.AddMarkupContent(43, "<div class=\"row\"><div class=\"col-md\" style=\"text-align:center;\"><span class=\"text-muted small\">Verifying customer email address...</span></div></div>");
                        }
                    }
                    else
                    {
                        bodyBuilder.OpenElement(44, "div");
                        bodyBuilder.AddAttribute(45, "class", "row");
                        bodyBuilder.AddAttribute(46, "style", "margin-top: 20px;");
                        bodyBuilder.OpenElement(47, "div");
                        bodyBuilder.AddAttribute(48, "class", "col-md");
                        bodyBuilder.OpenComponent<HxInputText>(49);
                        bodyBuilder.AddComponentParameter(50, "Type", InputType.Email);
                        bodyBuilder.AddComponentParameter(51, "Label", "Send To:");
                        bodyBuilder.AddComponentParameter(52, "BindEvent", BindEvent.OnChange);
                        bodyBuilder.AddComponentParameter(53, "Value", ClientEmail);
                        // Edits go through the ClientEmail setter, so changing the found address
                        // to something invalid disables the Email button.
                        bodyBuilder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { ClientEmail = value; }));
                        bodyBuilder.AddComponentParameter(55, "ValueExpression", (Expression<Func<string>>)(() => ClientEmail));
                        bodyBuilder.CloseComponent();
                        bodyBuilder.CloseElement();
                        bodyBuilder.CloseElement();
                    }
                    bodyBuilder.CloseElement();

                    bodyBuilder.OpenElement(56, "div");
                    bodyBuilder.AddAttribute(57, "class", "row");
                    bodyBuilder.AddAttribute(58, "style", "margin-top: 20px;");

                    bodyBuilder.OpenElement(59, "div");
                    bodyBuilder.AddAttribute(60, "class", "col-md");
                    bodyBuilder.OpenElement(61, "div");
                    bodyBuilder.AddAttribute(62, "class", "d-grid gap-2");
                    bodyBuilder.OpenComponent<HxButton>(63);
                    bodyBuilder.AddComponentParameter(64, "Text", "Cancel");
                    bodyBuilder.AddComponentParameter(65, "Color", (ThemeColor?)ThemeColor.Secondary);
                    // Cancel only hides the dialog. The stored email and error are cleared the
                    // next time Show runs.
                    bodyBuilder.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                    bodyBuilder.CloseComponent();
                    bodyBuilder.CloseElement();
                    bodyBuilder.CloseElement();

                    bodyBuilder.OpenElement(67, "div");
                    bodyBuilder.AddAttribute(68, "class", "col-md");
                    bodyBuilder.OpenElement(69, "div");
                    bodyBuilder.AddAttribute(70, "class", "d-grid gap-2");
                    bodyBuilder.OpenComponent<HxButton>(71);
                    bodyBuilder.AddComponentParameter(72, "Text", "Email");
                    bodyBuilder.AddComponentParameter(73, "Color", (ThemeColor?)ThemeColor.Success);
                    bodyBuilder.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EmailInvoice));
                    // Read on every render, so the button reflects the latest setter or lookup
                    // result.
                    bodyBuilder.AddComponentParameter(75, "Enabled", (bool?)_emailButtonEnabled);
                    bodyBuilder.CloseComponent();
                    bodyBuilder.CloseElement();
                    bodyBuilder.CloseElement();

                    bodyBuilder.CloseElement();
                    bodyBuilder.CloseElement();
                }));
                // This is where _deleteModal gets its value, once the HxModal instance exists.
                layoutBuilder.AddComponentReferenceCapture(76, component => _deleteModal = (HxModal)component);
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a new InteractiveWebAssemblyRenderMode with prerender set to false each time
        /// Mode is read, and the attribute at the top of the class applies it.
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
