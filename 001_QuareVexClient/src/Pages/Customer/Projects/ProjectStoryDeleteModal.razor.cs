/*
 * Shows a small, centred confirmation dialog for deleting one project story, run only in the
 * browser through WebAssembly with prerendering off. A parent opens it with Show, passing the
 * story id, which is stored before the HxModal captured at render time is displayed. Pressing
 * Delete calls DeleteStory, which sends the id to CustomerProjectService.DeleteStory, notifies the
 * parent through StoryDeleted only when the status is 200 OK, adds a success or error message and
 * then hides the dialog. Cancel just hides it. The modal reference exists only after the first
 * render, so Show depends on the component having rendered.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using System.Security.Claims;

namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// Uses the nested attribute below, so the component is interactive in WebAssembly without a server
/// prerender.
/// </summary>
[ClientOnlyRenderMode]
public class ProjectStoryDeleteModal : ComponentBase
{
    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; } = null!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = null!;

    [Inject]
    private StateContainer StateContainer { get; set; } = null!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = null!;

    [Parameter]
    public string? StoryId { get; set; }

    [Parameter]
    public EventCallback StoryDeleted { get; set; }

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree; until then it is null and the
    /// null-forgiving accesses in Show and DeleteStory would throw.
    /// </summary>
    private HxModal? _deleteModal;

    public async Task Show(string storyId)
    {
        // Written directly rather than through the parent, so a parent that also supplies StoryId
        // can replace it when it re-renders.
        StoryId = storyId;
        await _deleteModal!.ShowAsync();
    }

    public async Task DeleteStory()
    {
        // A missing id returns before the request and before HideAsync, leaving the dialog open.
        if (StoryId == null)
        {
            return;
        }

        var request = await CustomerProjectService.DeleteStory(StoryId);

        // Success means exactly 200 OK; a 204 or any error status shows the error message and
        // skips StoryDeleted.
        if (request.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The parent's callback finishes before the message is posted and before the dialog
            // closes.
            await StoryDeleted.InvokeAsync();

            MessengerService.AddInformation("Story deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting story. Please try again or contact support.");
        }

        // Shared by both branches, so the dialog hides whether or not the delete worked.
        await _deleteModal!.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The literal sequence numbers must stay stable and unique for Blazor's diffing to pair
        // frames across renders.
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, nameof(HxModal.Centered), (bool?)true);
            // With Escape, backdrop clicks and the close button all disabled, the dialog closes
            // only through Cancel or Delete.
            layoutBuilder.AddComponentParameter(4, nameof(HxModal.CloseOnEscape), (bool?)false);
            layoutBuilder.AddComponentParameter(5, nameof(HxModal.Backdrop), (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, nameof(HxModal.Size), (ModalSize?)ModalSize.Small);
            layoutBuilder.AddComponentParameter(7, nameof(HxModal.ShowCloseButton), (bool?)false);
            layoutBuilder.AddAttribute(8, nameof(HxModal.BodyTemplate), (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">\r\n                        Are you sure you wish to delete this story?\r\n                    </p></div></div>\r\n            ");
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, nameof(HxButton.Text), "Cancel");
                bodyBuilder.AddComponentParameter(18, nameof(HxButton.Color), (ThemeColor?)ThemeColor.Secondary);
                // Cancel hides the dialog without clearing StoryId.
                bodyBuilder.AddComponentParameter(19, nameof(HxButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal!.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                        ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, nameof(HxButton.Text), "Delete");
                bodyBuilder.AddComponentParameter(23, nameof(HxButton.Color), (ThemeColor?)ThemeColor.Danger);
                // Creating the callback with this as receiver re-renders this component after
                // DeleteStory finishes.
                bodyBuilder.AddComponentParameter(24, nameof(HxButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, DeleteStory));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Stores the HxModal instance once it is attached, which Show and DeleteStory need.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private sealed class ClientOnlyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Each read builds a new mode object.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
