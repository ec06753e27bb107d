/*
 * Shows a confirmation dialog that deletes one billable through BillablesService once the user
 * confirms. The caller calls Show with the billable id, which stores the id and opens the modal.
 * The Delete button then runs DeleteBillable, which sends the request, raises BillableDeleted on a
 * 200 response, posts a message in either case and hides the modal. The HxModal reference is
 * captured during rendering, so Show and DeleteBillable need the component to have rendered at
 * least once.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services.Api.Billables;
using System.Net;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.StatementsOfWork
{
    [DeleteSowBillableModal.WebAssemblyNoPrerenderAttribute]
    public class DeleteSowBillableModal : ComponentBase
    {
        // Services
        [Inject] private BillablesService BillablesService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        // Parameters
        [Parameter] public string? BillableId { get; set; }
        [Parameter] public EventCallback BillableDeleted { get; set; }

        // Setup local variables
        private HxModal _modal { get; set; }

        /// <summary>
        /// Stores the id on the component so that DeleteBillable, run later by the Delete button,
        /// knows which billable to remove, and then opens the dialog.
        /// </summary>
        public async Task Show(string billableId)
        {
            BillableId = billableId;
            await _modal.ShowAsync();
        }

        public async Task DeleteBillable()
        {
            // A null id returns at once, without calling the service or hiding the modal, so the
            // dialog stays open.
            if (BillableId == null)
            {
                return;
            }

            var response = await BillablesService.DeleteBillable(BillableId);
            // Only 200 OK counts as success, so a 204 or 404 takes the error branch. The callback
            // is awaited before the message is added, so the parent is notified first.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await BillableDeleted.InvokeAsync();
                MessengerService.AddInformation("Billable deleted successfully");
            }
            else
            {
                MessengerService.AddInformation("Error deleting billable. Please try again or contact support.");
            }
            // Hides the dialog after either outcome. Together with the Cancel button, this is the
            // only way the dialog closes.
            await _modal.HideAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxModal>(0);
            builder.AddComponentParameter(1, "Centered", (bool?)true);
            // Escape is ignored, the static backdrop ignores clicks outside the dialog and no
            // close button is shown, so the user must pick Cancel or Delete.
            builder.AddComponentParameter(2, "CloseOnEscape", (bool?)false);
            builder.AddComponentParameter(3, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            builder.AddComponentParameter(4, "Size", (ModalSize?)ModalSize.Regular);
            builder.AddComponentParameter(5, "ShowCloseButton", (bool?)false);
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)BuildBody);
            // Keeps the rendered HxModal in _modal; Show, DeleteBillable and the Cancel button all
            // go through this reference.
            builder.AddComponentReferenceCapture(7, component => _modal = (HxModal)component);
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this billable?</p></div></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-grid gap-2");

            builder.OpenComponent<HxButton>(7);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Color", (ThemeColor?)ThemeColor.Secondary);
            // Because the callback is created with this as the receiver, the component re-renders
            // after the handler completes.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _modal.HideAsync()));
            builder.CloseComponent();

            // Adds whitespace between the two buttons inside the d-grid container, which stacks
            // them as full-width rows with a gap.
            builder.AddMarkupContent(11, "\n");

            builder.OpenComponent<HxButton>(12);
            builder.AddComponentParameter(13, "Text", "Delete");
            builder.AddComponentParameter(14, "Color", (ThemeColor?)ThemeColor.Danger);
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DeleteBillable)));
            builder.CloseComponent();

            // Closes the three divs opened above, in reverse order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A nested render mode attribute applied to this component; passing false turns off
        /// prerendering, so the component renders interactively in WebAssembly.
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
