/*
 * Confirmation modal for deleting a project file. Show stores the file id and opens the modal.
 * DeleteFile sends the delete request, then raises FileDeleted and shows a success message on a
 * 200 response, or shows a failure message otherwise. The modal is hidden after either outcome.
 */
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Entities;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Pages.Customer.Projects;

public partial class ProjectFileDeleteModal
{
    #region Parameters

    [Parameter]
    public string FileId { get; set; }

    [Parameter]
    public EventCallback FileDeleted { get; set; }

    #endregion Parameters

    #region Injections

    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    #endregion Injections

    private HxModal _deleteModal;

    #region Public Methods

    public async Task Show(string fileId)
    {
        // Show overwrites the FileId parameter, so one modal instance can serve any file.
        FileId = fileId;
        await _deleteModal.ShowAsync();
    }

    public async Task DeleteFile()
    {
        // With no id set, nothing is sent and the modal stays open.
        if (FileId == default) return;

        var result = await CustomerProjectService.DeleteProjectFile(FileId);

        // Only exactly 200 counts as success; other 2xx codes take the failure branch.
        if (result.StatusCode == System.Net.HttpStatusCode.OK)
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

    #endregion Public Methods
}
