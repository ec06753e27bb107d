/*
 * Deletes one sprint review after confirmation in a modal dialog. A parent calls Show to open the
 * modal, and Delete then sends the delete request for Id, tells the parent only on a success
 * status, posts a message either way, and closes the modal.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.SprintReviews;

namespace QuareVex.Client.Pages.Projects;

public partial class DeleteSprintReviewModal
{
    [Inject] private SprintReviewService SprintReviewService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    
    [Parameter] public string Id { get; set; }
    
    [Parameter] public EventCallback SprintReviewDeleted { get; set; }
    
    private HxModal _modal;

    public async Task Show()
    {
        await _modal.ShowAsync();
    }
    
    public async Task Delete()
    {
        var response = await SprintReviewService.Delete(Id);
        
        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            // The parent's callback is awaited before the message and the hide, so its refresh
            // finishes first.
            await SprintReviewDeleted.InvokeAsync();
            MessengerService.AddInformation("Sprint Review deleted successfully");
        }
        else
        {
            MessengerService.AddInformation(
                "Error deleting Sprint Review. Please try again or contact support.");
        }

        // Runs after both outcomes, so the modal closes even when deletion fails.
        await _modal.HideAsync();
    }
}
