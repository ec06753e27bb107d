/*
 * Code-behind for a Blazor modal that confirms and deletes one ticket comment. A parent calls Show
 * with the comment id, which stores it in CommentId and opens the modal. DeleteComment then sends
 * the delete request, raises CommentDeleted on success, reports the outcome through the messenger
 * and hides the modal.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;

namespace QuareVex.Client.Pages.Customer.Tickets;

public partial class TicketCommentDeleteModal
{
    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; } = default!;

    [Inject]
    private CustomerTicketService CustomerTicketService { get; set; } = default!;

    [Inject]
    private UtilitiesService UtilitiesService { get; set; } = default!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = default!;

    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;

    [Parameter]
    public string? CommentId { get; set; }

    [Parameter]
    public EventCallback CommentDeleted { get; set; }

    private HxModal _deleteModal = default!;

    public async Task Show(string commentId)
    {
        CommentId = commentId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteComment()
    {
        // With no id set, no request is sent and the method returns before HideAsync, so the modal
        // stays open.
        if (CommentId == null)
            return;

        var response = await CustomerTicketService.DeleteTicketComment(CommentId);
        // Only 200 OK counts as success; any other status, including 204, takes the else branch
        // and CommentDeleted is not raised.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await CommentDeleted.InvokeAsync();
            MessengerService.AddInformation("Comment deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");
        }

        // The modal is hidden after both success and failure, so the user sees the message rather
        // than a retry prompt.
        await _deleteModal.HideAsync();
    }
}
