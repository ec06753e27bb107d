/*
 * Shows a small, centred confirmation dialog for deleting one project story comment, run only in
 * the browser through WebAssembly with prerendering off. A parent calls Show with the comment id,
 * which stores the id and opens the HxModal captured during rendering. The Delete button runs
 * DeleteComment, which asks CustomerProjectService to delete that id. DeleteComment raises
 * CommentDeleted only on a 200 OK response, posts a message either way and closes the dialog. Show
 * must not be called before the first render, because the modal reference is assigned by the
 * render tree.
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
/// Applies the nested attribute declared at the bottom of the class, which turns prerendering off.
/// </summary>
[ClientOnlyRenderMode]
public class ProjectStoryCommentDeleteModal : ComponentBase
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
    public string? CommentId { get; set; }

    [Parameter]
    public EventCallback CommentDeleted { get; set; }

    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree and null until the first render, so
    /// Show or DeleteComment called earlier throws a NullReferenceException at the null-forgiving
    /// access.
    /// </summary>
    private HxModal? _deleteModal;

    public async Task Show(string commentId)
    {
        // Sets the parameter property directly; if a parent also passes CommentId, Blazor may
        // overwrite this value on the parent's next render.
        CommentId = commentId;
        await _deleteModal!.ShowAsync();
    }

    public async Task DeleteComment()
    {
        // With no id nothing is sent and the dialog stays open, because the HideAsync call at the
        // end is skipped by this early return.
        if (CommentId == null)
        {
            return;
        }

        var request = await CustomerProjectService.DeleteProjectStoryComment(CommentId);

        // Only 200 OK counts as success; any other status, for example 204 No Content, takes the
        // error branch.
        if (request.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // The parent's handler is awaited before the message is added and before the dialog
            // hides.
            await CommentDeleted.InvokeAsync();

            MessengerService.AddInformation("Comment deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");
        }

        // Reached on both success and failure, so the dialog closes either way.
        await _deleteModal!.HideAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so Blazor's diffing can match frames between
        // renders; reusing one or computing them at run time would break that matching.
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, nameof(HxModal.Centered), (bool?)true);
            // Escape is ignored, the static backdrop ignores outside clicks and the close button
            // is hidden, leaving Cancel and Delete as the only ways to close the dialog.
            layoutBuilder.AddComponentParameter(4, nameof(HxModal.CloseOnEscape), (bool?)false);
            layoutBuilder.AddComponentParameter(5, nameof(HxModal.Backdrop), (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, nameof(HxModal.Size), (ModalSize?)ModalSize.Small);
            layoutBuilder.AddComponentParameter(7, nameof(HxModal.ShowCloseButton), (bool?)false);
            layoutBuilder.AddAttribute(8, nameof(HxModal.BodyTemplate), (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">\r\n                    Are you sure you wish to delete this comment?\r\n                </p></div></div>\r\n        ");
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, nameof(HxButton.Text), "Cancel");
                bodyBuilder.AddComponentParameter(18, nameof(HxButton.Color), (ThemeColor?)ThemeColor.Secondary);
                // Cancel only hides the dialog; CommentId keeps its last value until Show sets a
                // new one.
                bodyBuilder.AddComponentParameter(19, nameof(HxButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal!.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                    ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, nameof(HxButton.Text), "Delete");
                bodyBuilder.AddComponentParameter(23, nameof(HxButton.Color), (ThemeColor?)ThemeColor.Danger);
                // Wrapping the method with this as receiver makes the component re-render after
                // DeleteComment completes.
                bodyBuilder.AddComponentParameter(24, nameof(HxButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, DeleteComment));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // Runs when the HxModal instance is attached, giving Show and DeleteComment their
            // handle to it.
            layoutBuilder.AddComponentReferenceCapture(25, value => _deleteModal = (HxModal)value);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private sealed class ClientOnlyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Returns a new mode object on every read.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
