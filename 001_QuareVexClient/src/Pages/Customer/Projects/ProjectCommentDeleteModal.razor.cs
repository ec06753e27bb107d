/*
 * Lets the user confirm and delete one project comment. A caller first calls Show with the comment
 * id, which stores the id and opens the modal. DeleteComment then sends the delete request, raises
 * CommentDeleted only on an OK status, posts a message either way and closes the modal.
 */
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Customer;
using Microsoft.AspNetCore.Components;
using Havit.Blazor.Components.Web;
using QuareVex.Client.Layouts;
using Havit.Blazor.Components.Web.Bootstrap;

namespace QuareVex.Client.Pages.Customer.Projects;
public partial class ProjectCommentDeleteModal
{
    [Inject] private CustomerProjectService CustomerProjectService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    HxModal _deleteModal;

    [Parameter] public string? CommentId { get; set; }

    [Parameter] public EventCallback CommentDeleted { get; set; }

    public async Task Show(string commentId)
    {
        this.CommentId = commentId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteComment()
    {
        // Stops DeleteComment from sending a request before Show has set an id.
        if (CommentId == null) return;

        var result = await CustomerProjectService.DeleteProjectComment(CommentId);

        if (result.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await CommentDeleted.InvokeAsync();

            MessengerService.AddInformation("Comment deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");
        }

        // The modal closes whether or not the delete succeeded.
        await _deleteModal.HideAsync();
    }
}
