/*
 * Confirms and performs deletion of one ticket file. Show stores the file id and opens the modal.
 * DeleteFile then sends the delete request, raises FileDeleted only on an OK status, posts a
 * message either way and closes the modal.
 */
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Mindscape.Raygun4Net;
using Havit;

namespace QuareVex.Client.Pages.Customer.Tickets;

public partial class TicketFileDeleteModal

{
    [Parameter] public string? FileId { get; set; }
    [Parameter] public EventCallback FileDeleted { get; set; }
    HxModal _deleteModal = null!;
    
    public async Task Show(string fileId)
    {
        FileId = fileId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        if (FileId == null) return;
        var response = await CustomerTicketService.DeleteTicketFile(FileId);
        // Only status 200 counts as success; any other code, including other 2xx codes, takes the
        // error branch and the parent is not notified.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            await FileDeleted.InvokeAsync();
            MessengerService.AddInformation("File deleted successfully");
        }
        else
        {
            MessengerService.AddInformation("Error deleting file. Please try again or contact support.");
        }
        await _deleteModal.HideAsync();
    }
}
