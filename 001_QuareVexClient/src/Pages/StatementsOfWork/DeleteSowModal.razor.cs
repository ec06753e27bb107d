/*
 * Shows a confirmation dialog that deactivates a statement of work through SowService when the
 * user presses Delete. Unlike a per-row dialog, Show takes no argument: the id comes from the
 * SowId parameter that the parent sets. DeleteSow sends the request, awaits SowDeleted on a 200
 * response, posts a message either way and hides the modal. The modal is rendered as the
 * ChildContent of TelerikLayout, and its reference is captured at render time. For that reason,
 * calls to Show need the component to have rendered once.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.StatementsOfWork;
using System.Net;
using Telerik.Blazor.Components;
using static Microsoft.AspNetCore.Components.Routing.FocusOnNavigate;


namespace QuareVex.Client.Pages.StatementsOfWork
{
    [DeleteSowModal.WebAssemblyNoPrerenderAttribute]
    public class DeleteSowModal : ComponentBase
    {
        // Services
        [Inject] private SowService SowService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        // Parameters
        [Parameter] public string? SowId { get; set; }
        [Parameter] public EventCallback SowDeleted { get; set; }

        // Setup local variables
        private HxModal _modal { get; set; }

        /// <summary>
        /// Only opens the dialog; SowId must already be set by the parent, because nothing here
        /// assigns it.
        /// </summary>
        public async Task Show()
        {
            await _modal.ShowAsync();
        }

        public async Task DeleteSow()
        {
            // The service call is DeactivateSow, although the messages and the button speak of
            // deleting.
            var response = await SowService.DeactivateSow(SowId);
            // Any status other than 200 OK, for example 204, shows the error message. On success,
            // the parent's SowDeleted handler runs before the message appears.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await SowDeleted.InvokeAsync();
                MessengerService.AddInformation("SOW deleted successfully");
            }
            else
            {
                MessengerService.AddInformation("Error deleting SOW. Please try again or contact support.");
            }
            // Hides the dialog after success or failure alike, so the user does not have to press
            // Cancel.
            await _modal.HideAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Wraps the modal in TelerikLayout and passes the modal markup in as its ChildContent
            // fragment.
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildModal);
            builder.CloseComponent();
        }

        private void BuildModal(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxModal>(0);
            builder.AddComponentParameter(1, "Centered", (bool?)true);
            // Escape, outside clicks and the close button are all disabled, so Cancel or Delete
            // are the only ways out of the dialog.
            builder.AddComponentParameter(2, "CloseOnEscape", (bool?)false);
            builder.AddComponentParameter(3, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            builder.AddComponentParameter(4, "Size", (ModalSize?)ModalSize.Regular);
            builder.AddComponentParameter(5, "ShowCloseButton", (bool?)false);
            builder.AddAttribute(6, "BodyTemplate", (RenderFragment)BuildBody);
            // Assigns _modal each time the HxModal is rendered; Show, DeleteSow and Cancel depend
            // on this reference.
            builder.AddComponentReferenceCapture(7, component => _modal = (HxModal)component);
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this statement of work?</p></div></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-grid gap-2");

            builder.OpenComponent<HxButton>(7);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Color", (ThemeColor?)ThemeColor.Secondary);
            // Cancel only hides the dialog and leaves SowId unchanged; the callback's receiver is
            // this component, so it re-renders afterwards.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _modal.HideAsync()));
            builder.CloseComponent();

            builder.AddMarkupContent(11, "\n");

            builder.OpenComponent<HxButton>(12);
            builder.AddComponentParameter(13, "Text", "Delete");
            builder.AddComponentParameter(14, "Color", (ThemeColor?)ThemeColor.Danger);
            // The method group is wrapped in Func<Task> so that the awaited DeleteSow completes
            // before the component re-renders.
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(DeleteSow)));
            builder.CloseComponent();

            // Closes the d-grid, col-md and row divs, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// A nested attribute that selects interactive WebAssembly rendering with prerendering
        /// disabled (the false argument).
        /// </summary>
        private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
