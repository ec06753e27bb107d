/*
 * Shows a centered confirmation dialog before a ticket comment is deleted, and deletes the comment
 * through the ticket service once the user confirms. A parent calls Show with a comment id, which
 * stores the id and opens the modal captured during rendering. The Delete button runs
 * DeleteComment, which sends the request and notifies the parent through CommentDeleted only when
 * the response is OK. It posts a message in either case and then hides the modal. Show can only
 * work after the first render, because the modal reference is assigned by the reference capture in
 * BuildRenderTree.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using System.Net;
using System.Net.Http.Json;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Client.Services.Api.Utilities;

namespace QuareVex.Client.Pages.Tickets;

/// <summary>
/// The nested attribute runs this component interactively in WebAssembly with prerendering turned
/// off.
/// </summary>
[TicketCommentDeleteModal.WebAssemblyWithoutPrerenderingAttribute]
public class TicketCommentDeleteModal : ComponentBase
{
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private UtilitiesService UtilitiesService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    
    /// <summary>
    /// Assigned by the component reference capture in BuildRenderTree, so it stays null until the
    /// first render has completed.
    /// </summary>
    private HxModal? _deleteModal;
    [Parameter] public string? CommentId { get; set; }
    [Parameter] public EventCallback CommentDeleted { get; set; }

    public async Task Show(string commentId)
    {
        // Replaces any CommentId a parent set as a parameter, so the id passed here is the one
        // DeleteComment uses.
        CommentId = commentId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteComment()
    {
        // With no id set, nothing is sent to the service and the modal stays open.
        if (CommentId == null)
        {
            return;
        }

        var deleteResponse = await TicketService.DeleteTicketComment(CommentId);
        
        // Only status 200 counts as success; any other status, including other 2xx codes such as
        // 204, takes the error branch.
        if (deleteResponse.StatusCode == HttpStatusCode.OK)
        {
            // The parent is notified before the message is posted and before the modal closes.
            await CommentDeleted.InvokeAsync();
            MessengerService.AddInformation("Comment deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");
        }
        
        // Reached from both branches, so the modal closes after success and after failure alike.
        await _deleteModal.HideAsync();
    }

    /// <summary>
    /// Hand-built render tree: a layout wraps an HxModal whose body holds the prompt and two
    /// stacked buttons. The sequence numbers are fixed literals so Blazor's diffing can match
    /// frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<HxModal>(2);
            layoutBuilder.AddComponentParameter(3, "Centered", (bool?)true);
            // A static backdrop, no Escape handling and no close button leave the two buttons as
            // the user's only way to close the dialog.
            layoutBuilder.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
            layoutBuilder.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
            layoutBuilder.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Regular);
            layoutBuilder.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
            layoutBuilder.AddAttribute(8, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(9, "<div class=\"row\"><div class=\"col-md\" style=\"text-align: center;\"><p style=\"font-size: 1.2em;\">\r\n                        Are you sure you wish to delete this comment?\r\n                    </p></div></div>\r\n            ");
                bodyBuilder.OpenElement(10, "div");
                bodyBuilder.AddAttribute(11, "class", "row");
                bodyBuilder.OpenElement(12, "div");
                bodyBuilder.AddAttribute(13, "class", "col-md");
                bodyBuilder.OpenElement(14, "div");
                bodyBuilder.AddAttribute(15, "class", "d-grid gap-2");

                bodyBuilder.OpenComponent<HxButton>(16);
                bodyBuilder.AddComponentParameter(17, "Text", "Cancel");
                bodyBuilder.AddComponentParameter(18, "Color", (ThemeColor?)ThemeColor.Secondary);
                // Cancel only hides the modal and keeps CommentId until the next Show.
                bodyBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteModal.HideAsync()));
                bodyBuilder.CloseComponent();

                bodyBuilder.AddMarkupContent(20, "\r\n                        ");

                bodyBuilder.OpenComponent<HxButton>(21);
                bodyBuilder.AddComponentParameter(22, "Text", "Delete");
                bodyBuilder.AddComponentParameter(23, "Color", (ThemeColor?)ThemeColor.Danger);
                bodyBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteComment));
                bodyBuilder.CloseComponent();

                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }));
            // This capture is what assigns _deleteModal, which Show, DeleteComment and the Cancel
            // button all depend on.
            layoutBuilder.AddComponentReferenceCapture(25, reference => _deleteModal = (HxModal)reference);
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
