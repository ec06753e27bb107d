/*
 * Confirmation dialog for deleting one project note. Show stores the note id and opens the modal,
 * then DeleteNote sends the delete request, tells the parent through NoteDeleted only when the
 * status is OK, shows a message either way and closes the modal.
 */
namespace QuareVex.Client.Pages.Projects
{
    using System.Net;
    using System.Threading.Tasks;
    
    using Havit.Blazor.Components.Web;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Authorization;
    using Services.Api.Projects;

    public partial class ProjectNoteDeleteModal : ComponentBase
    {
        private HxModal? _deleteModal;

        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        [Parameter]
        public string? NoteId { get; set; }

        [Parameter] public EventCallback NoteDeleted { get; set; }

        public async Task Show(string noteId)
        {   
            NoteId = noteId;
            await _deleteModal.ShowAsync();
        }

        public async Task DeleteNote()
        {
            // With no id set, it returns before any request and leaves the modal open.
            if (NoteId is null)
            {
                return;
            }

            var result = await ProjectService.DeleteProjectNote(NoteId);
            // Only 200 OK counts as success; every other status takes the error message.
            if (result.StatusCode == HttpStatusCode.OK)
            {
                // The parent is notified before the message appears and before the modal closes.
                await NoteDeleted.InvokeAsync();

                MessengerService.AddInformation("Note deleted successfully");

            }
            else
            {
                MessengerService.AddInformation("Error deleting note. Please try again or contact support.");
            }

            // This runs after both success and failure.
            await _deleteModal.HideAsync();
        }
    }
}
