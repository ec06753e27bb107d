/*
 * Offcanvas panel for adding or editing a project epic. AddEditAsync clears earlier errors and the
 * model, loads either an existing epic's edit model or a blank one tied to the project, and then
 * shows the panel. LoadDataAsync sets IsNew, and Save uses it to choose between create and update.
 * On a 200 response, Save reads the returned epic, hides the panel, raises EpicAdded and shows a
 * success message. Any other status is read as a map of field names to messages, and every message
 * is appended to _additionalErrors. If that body cannot be parsed, a generic error is shown
 * instead.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Projects;
using System.Net.Http.Json;

namespace QuareVex.Client.Pages.Customer.Projects;

public partial class ProjectEpicEditOffcanvas
{
    #region Parameters

    [Parameter]
    public EventCallback<ProjectEpic> EpicAdded { get; set; }

    #endregion Parameters

    #region Injections

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    #endregion Injections

    private CustomerProjectEpicEditModel _epicModel;
    private HxOffcanvas _offcanvas;
    private bool IsNew;

    private string Title => IsNew ? "New Epic" : "Edit Epic";

    private List<string> _additionalErrors = new();

    #region Public Methods

    public async Task AddEditAsync(string projectId, string epicId = null)
    {
        // Clearing first keeps errors and data from a previous opening from showing while the new
        // epic loads.
        _additionalErrors.Clear();
        _epicModel = null;

        await LoadDataAsync(projectId, epicId);

        await _offcanvas.ShowAsync();
    }

    #endregion Public Methods

    #region Private Methods

    protected async Task LoadDataAsync(string projectId, string epicId = null)
    {
        IsNew = epicId == null;

        if (epicId != null)
        {
            // A null result for the id falls back to a blank model bound to the project.
            _epicModel = await CustomerProjectService.GetEpicEditModelById(epicId)
                         ?? new()
                         {
                             ProjectId = projectId
                         };
        }
        else
        {
            _epicModel = new()
            {
                ProjectId = projectId
            };
        }

        StateHasChanged();
    }

    private async Task Save()
    {
        // Returns without a request if Save runs before any model has been loaded.
        if (_epicModel == default) return;

        var result = IsNew
            ? await CustomerProjectService.CreateProjectEpic(_epicModel)
            : await CustomerProjectService.UpdateProjectEpic(_epicModel);

        // Only exactly 200 counts as success, so a 201 or 204 takes the error branch.
        if (result.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var epic = await result.Content.ReadFromJsonAsync<ProjectEpic>();
            await _offcanvas.HideAsync();
            // EpicAdded fires for updates as well as creations, carrying the epic deserialized
            // from the response.
            await EpicAdded.InvokeAsync(epic);
            MessengerService.AddInformation(IsNew ? "Epic added successfully" : "Epic updated successfully");
        }
        else
        {
            Dictionary<string, List<string>>? errors = null;
            try
            {
                // Expects JSON such as {"Name":["Required"]}, which adds "Required" to
                // _additionalErrors.
                errors = await result.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (Exception)
            {
                MessengerService.AddError(IsNew ? "Unable to add epic" : "Unable to update epic");
            }
            // errors stays null when parsing threw, so only the generic message appears in that
            // case.
            if (errors != default)
            {
                foreach (var error in errors)
                {
                    _additionalErrors.AddRange(error.Value);
                }
            }
        }
    }
    #endregion Private Methods
}
