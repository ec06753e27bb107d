/*
 * Lets the user confirm and delete one billable in a modal dialog. Show stores the billable id and
 * opens the dialog, and DeleteBillable sends the delete request and reports the result.
 */
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;

namespace QuareVex.Client.Pages.Tasks;

public partial class DeleteTaskBillableModal
{
    [Parameter] public string? BillableId { get; set; }
    [Parameter] public EventCallback BillableDeleted { get; set; }

    [Inject] private BillablesService BillablesService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    
    private HxModal? _deleteModal;

    public async Task Show(string billableId)
    {
        BillableId = billableId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteBillable()
    {
        if (BillableId == null)
        {
            return;
        }

        // Only status 200 counts as success. Any other status, 400 included, gets the same generic
        // error message.
        var response = await BillablesService.DeleteBillable(BillableId);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            await BillableDeleted.InvokeAsync();
            MessengerService.AddInformation("Billable deleted successfully");
        }
        else
        {
            MessengerService.AddError("Error deleting billable. Please try again or contact support.");
        }
        
        // The dialog closes after both success and failure; only a null BillableId leaves it open.
        await _deleteModal.HideAsync();
    }
}
