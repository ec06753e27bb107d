/*
 * Confirmation modal that deletes one client file, following the same flow as the contact modal.
 * Show stores the file id in the FileId parameter and opens the dialog. DeleteFile sends the
 * delete request for that id, raises FileDeleted only on a 200 response, and posts a success or
 * error message. It closes the modal after either outcome.
 */
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Clients;

namespace QuareVex.Client.Pages.Clients;

public partial class DeleteClientFileModal : ComponentBase
{
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    private HxModal _deleteModal;

    [Parameter] public string FileId { get; set; }

    [Parameter] public EventCallback FileDeleted { get; set; }

    public async Task Show(string fileId)
    {
        // Writes the parameter property directly, so whichever value was last assigned, by Show or
        // by the parent, is the one deleted.
        FileId = fileId;

        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // A null id ends the call early and leaves the dialog open.
        if (FileId == null) return;
        var response = await ClientService.DeleteClientFile(FileId);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            await FileDeleted.InvokeAsync();
            MessengerService.AddInformation("File deleted successfully");
        }
        else
        {
            MessengerService.AddInformation(
                "Error deleting file. Please try again or contact support.");
        }

        // Reached after both branches, so a failed delete also closes the dialog.
        await _deleteModal.HideAsync();
    }
}
