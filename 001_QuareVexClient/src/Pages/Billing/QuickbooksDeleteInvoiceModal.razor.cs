/*
 * Shows a centered confirmation dialog that deletes one QuickBooks invoice through
 * QuickbooksService. A parent keeps a reference to this component and calls Show with an invoice
 * id. Show stores the id and opens the HxModal that was captured during rendering. The Delete
 * button runs DeleteInvoice, which calls the service, notifies the parent through FileDeleted on a
 * 200 OK response, posts a message in either case and hides the dialog. Show relies on the
 * captured modal reference, so it works only after the component has rendered once.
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
    /// <summary>
    /// Applies the nested attribute at the end of the class, which selects interactive WebAssembly
    /// rendering with prerendering turned off.
    /// </summary>
    [QuickbooksDeleteInvoiceModal.WebAssemblyNoPrerender]
    public class QuickbooksDeleteInvoiceModal : ComponentBase
    {
        /// <summary>
        /// Set by the parent as a parameter or by Show. DeleteInvoice returns without calling the
        /// service while it is null.
        /// </summary>
        [Parameter]
        public string? InvoiceId { get; set; }
        /// <summary>
        /// Invoked only after the service answers 200 OK, so the parent can react to a completed
        /// deletion.
        /// </summary>
        [Parameter]
        public EventCallback FileDeleted { get; set; }
        [Inject]
        private QuickbooksService QuickbooksService { get; set; }
        [Inject]
        private IHxMessengerService MessengerService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }



        /// <summary>
        /// Filled by the reference capture in BuildRenderTree and null before the first render.
        /// Show, DeleteInvoice and the Cancel button all dereference it.
        /// </summary>
        private HxModal? _deleteModal;

        public async Task Show(string invoiceId)
        {
            InvoiceId = invoiceId;
            await _deleteModal.ShowAsync();
        }

        public async Task DeleteInvoice()
        {
            if (InvoiceId == null) return;
            var res = await QuickbooksService.DeleteInvoice(InvoiceId, true);
            // Only an exact 200 OK takes the success path. Any other status, including other 2xx
            // codes, shows the error message.
            if (res.StatusCode == HttpStatusCode.OK)
            {
                // The parent's callback is awaited before the success message is posted, so its
                // handler finishes first.
                await FileDeleted.InvokeAsync();
                MessengerService.AddInformation("Invoice deleted successfully");
            }
            else
            {
                MessengerService.AddInformation("Error deleting invoice. Please try again or contact support.");
            }
            // Runs after either outcome, so the dialog closes whether or not the delete succeeded.
            await _deleteModal.HideAsync();
        }

        /// <summary>
        /// A TelerikLayout wraps an HxModal that has a static backdrop, no Escape handling and no
        /// close button, so the user leaves it through Cancel or Delete. The integer sequence
        /// numbers identify each call site for Blazor's diffing and must stay fixed and unique when
        /// this tree is edited.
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
                    bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this invoice?</p></div></div>");
                    bodyBuilder.AddMarkupContent(10, "<div class=\"row\" style=\"margin-top: 8px;\"><div class=\"col-md\" style=\"text-align: center;\"><span class=\"text-muted small\">Deleting this invoice will remove it from Quickbooks and it will not be recoverable. This will also remove the invoice information from the associated billables.</span></div></div>");
                    bodyBuilder.OpenElement(11, "div");
                    bodyBuilder.AddAttribute(12, "class", "row");
                    bodyBuilder.AddAttribute(13, "style", "margin-top: 8px;");

                    bodyBuilder.OpenElement(14, "div");
                    bodyBuilder.AddAttribute(15, "class", "col-md");
                    bodyBuilder.OpenElement(16, "div");
                    bodyBuilder.AddAttribute(17, "class", "d-grid gap-2");
                    bodyBuilder.OpenComponent<HxButton>(18);
                    bodyBuilder.AddComponentParameter(19, "Text", "Cancel");
                    bodyBuilder.AddComponentParameter(20, "Color", (ThemeColor?)ThemeColor.Secondary);
                    // Cancel only hides the dialog. InvoiceId keeps its value until the next Show.
                    bodyBuilder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                    bodyBuilder.CloseComponent();
                    bodyBuilder.CloseElement();
                    bodyBuilder.CloseElement();

                    bodyBuilder.OpenElement(22, "div");
                    bodyBuilder.AddAttribute(23, "class", "col-md");
                    bodyBuilder.OpenElement(24, "div");
                    bodyBuilder.AddAttribute(25, "class", "d-grid gap-2");
                    bodyBuilder.OpenComponent<HxButton>(26);
                    bodyBuilder.AddComponentParameter(27, "Text", "Delete");
                    bodyBuilder.AddComponentParameter(28, "Color", (ThemeColor?)ThemeColor.Danger);
                    // Passing the method group lets Blazor await DeleteInvoice and re-render this
                    // component once it completes.
                    bodyBuilder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteInvoice));
                    bodyBuilder.CloseComponent();
                    bodyBuilder.CloseElement();
                    bodyBuilder.CloseElement();

                    bodyBuilder.CloseElement();
                }));
                // This is where _deleteModal gets its value, once the HxModal instance exists.
                layoutBuilder.AddComponentReferenceCapture(30, component => _deleteModal = (HxModal)component);
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a new InteractiveWebAssemblyRenderMode with prerender set to false each time
        /// Mode is read.
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
