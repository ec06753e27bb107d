/*
 * Confirmation modal that deletes one client contact. A parent calls Show with the contact id,
 * which stores the id and opens the dialog. DeleteFile then sends the delete request for that
 * stored id, raises ContactDeleted on success, posts a message either way and closes the modal.
 */
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Clients;

namespace QuareVex.Client.Pages.Clients;

public partial class DeleteClientContactModal : ComponentBase
{
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    private HxModal _deleteModal;
    /// <summary>
    /// Set only by Show, so it stays null until Show has been called once.
    /// </summary>
    private string _contactId { get; set; }

    [Parameter] public EventCallback ContactDeleted { get; set; }

    public async Task Show(string contactId)
    {
        _contactId = contactId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // Returns without closing the modal when Show was never called.
        if (_contactId == null) return;
        var response = await ClientService.DeleteClientContact(_contactId);

        // Only 200 counts as success; any other status, such as 204, gets the error message.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The parent's handler finishes before the message is posted and the modal closes.
            await ContactDeleted.InvokeAsync();
            MessengerService.AddInformation("Contact deleted successfully");
        }
        else
        {
            MessengerService.AddInformation(
                "Error deleting contact. Please try again or contact support.");
        }

        await _deleteModal.HideAsync();
    }
}
