/*
 * Lets the user confirm and delete one employee task in a modal dialog. Show stores the task id,
 * clears any earlier error and opens the dialog. DeleteBillable then sends the delete request and
 * acts on one of three HTTP status outcomes.
 */
using System.Net;
using System.Net.Http.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Shared.Entities;

namespace QuareVex.Client.Pages.Tasks;

public partial class DeleteEmployeeTaskModal
{
    [Parameter] public string? TaskId { get; set; }
    [Parameter] public EventCallback<string> TaskDeleted { get; set; }

    [Inject] private EmployeeTaskService EmployeeTaskService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    
    private HxModal? _deleteModal;
    /// <summary>
    /// Holds the response text from a 400 reply. Show resets it to null so that a reopened dialog
    /// starts without the previous error.
    /// </summary>
    private string? _expectedError;
    
    public async Task Show(string taskId)
    {
        TaskId = taskId;
        _expectedError = null;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteBillable()
    {
        // With no id set, no request is sent and the dialog stays as it is.
        if (TaskId == null)
        {
            return;
        }

        var response = await EmployeeTaskService.DeleteEmployeeTask(TaskId);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            var task = await response.Content.ReadFromJsonAsync<EmployeeTask>();
            // The id comes from the deleted task that the server returns, so the callback receives
            // null if the body deserializes to null.
            await TaskDeleted.InvokeAsync(task?.Id);
            MessengerService.AddInformation("Task deleted successfully");
            await _deleteModal.HideAsync();
        }
        else if (response.StatusCode == HttpStatusCode.BadRequest)
        {
            // A 400 keeps the dialog open and stores the body here instead of raising a messenger
            // error.
            _expectedError = await response.Content.ReadAsStringAsync();
        }
        else
        {
            MessengerService.AddError("Error deleting task. Please try again or contact support.");
            await _deleteModal.HideAsync();
        }
    }
}
