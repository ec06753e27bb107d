/*
 * Asks the user to confirm deleting a project story comment in a small, centred modal, and deletes
 * it through the project API when they confirm. A parent holds a reference to this component and
 * calls Show with a comment id. Show stores the id and opens the modal. The Delete button then
 * runs DeleteComment, which reads the stored id and raises CommentDeleted on a 200 reply. It then
 * posts a messenger notice for either outcome and hides the modal.
 */
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;

namespace QuareVex.Client.Pages.Projects;

[ProjectStoryCommentDeleteModal.__PrivateComponentRenderModeAttribute]
public class ProjectStoryCommentDeleteModal : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree when the modal first renders; until then it
    /// is null, so calling Show earlier throws a NullReferenceException.
    /// </summary>
    private HxModal _deleteModal;

    [Parameter]
    public string? CommentId { get; set; }

    [Parameter]
    public EventCallback CommentDeleted { get; set; }

    public async Task Show(string commentId)
    {
        // Kept in the parameter property so DeleteComment can read it after the click; if the
        // parent also binds CommentId, its next render replaces this value.
        CommentId = commentId;

        await _deleteModal.ShowAsync();
    }

    public async Task DeleteComment()
    {

        // This early return also skips HideAsync, so the modal stays open.
        if (CommentId == null)
            return;

        var response = await ProjectService.DeleteProjectStoryComment(CommentId);

        // Only exactly 200 counts as success; a 204 No Content reply, for example, takes the error
        // branch and the parent is not notified.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // Awaited before the notice and before hiding, so the parent's refresh runs while the
            // modal is still shown.
            await CommentDeleted.InvokeAsync();

            MessengerService.AddInformation("Comment deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");
        }

        await _deleteModal.HideAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders; keep
    /// them constant and unique when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            // A static backdrop, no Escape close and no close button leave Cancel and Delete as
            // the user's ways to close the dialog.
            layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Small);
            layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">Are you sure you wish to delete this comment?</p></div></div>");

                // Both buttons share one d-grid column, so they stack at full width with Cancel
                // above Delete.
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, "Text", "Cancel");
                bodyBuilder.AddComponentParameter(18, "Color", (ThemeColor?)ThemeColor.Secondary);
                // Cancel only hides the modal; CommentId keeps its value until the next Show.
                bodyBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, "Text", "Delete");
                bodyBuilder.AddComponentParameter(23, "Color", (ThemeColor?)ThemeColor.Danger);
                bodyBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteComment));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Stores the rendered modal instance that Show and both button handlers call.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Makes the component run interactively in WebAssembly with prerendering off, so it renders
    /// only in the browser.
    /// </summary>
    private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
    {
        private static IComponentRenderMode ModeImpl => new InteractiveWebAssemblyRenderMode(prerender: false);

        public override IComponentRenderMode Mode
        {
            get
            {
                return ModeImpl;
            }
        }
    }
}
