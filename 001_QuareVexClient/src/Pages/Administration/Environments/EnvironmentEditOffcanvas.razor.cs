/*
 * Shows an offcanvas form to add, edit or delete one environment. AddEditAsync clears the errors
 * and loads the model first, then shows the panel, so the title and fields are set when it opens.
 * LoadDataAsync chooses between a new empty model and the fetched one. OnValidSubmit calls Create
 * or Update and, on success, hides the panel, raises OffcanvasClosed and shows a message. On
 * failure it turns the server's validation result into _additionalErrors. DeleteAsync asks for
 * confirmation and deletes. On success it raises the same OffcanvasClosed callback, so the parent
 * handles every case through one event.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Shared.Models.Environments;

namespace QuareVex.Client.Pages.Administration.Environments;

public partial class EnvironmentEditOffcanvas : ComponentBase
{
    private HxOffcanvas? _editOffcanvas;
    private List<string>? _additionalErrors = new();
    private EnvironmentEditModel? _environmentModel;
    private string? _persistentTabId = "details";

    private string? Title;

    private bool IsNew;

    private bool _saving;

    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; } = null!;

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; } = null!;

    [Inject]
    protected DevOpsService DevOpsService { get; set; } = null!;

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = null!;

    [Inject]
    protected EnvironmentService EnvironmentService { get; set; } = null!;

    [Inject]
    private StateContainer StateContainer { get; set; } = null!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = null!;

    [Parameter]
    public EventCallback OffcanvasClosed { get; set; }

    protected override async Task OnInitializedAsync()
    {
    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        // This is true while the create or update request is pending.
        _saving = true;

        if (_environmentModel != null)
        {
            // either create or update the environment
            var apiResponse = IsNew
                ? await EnvironmentService.Create(_environmentModel)
                : await EnvironmentService.Update(_environmentModel);

            if (apiResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _editOffcanvas!.HideAsync();
                await OffcanvasClosed.InvokeAsync();
                MessengerService.AddInformation(IsNew
                    ? "Environment created successfully."
                    : "Environment updated successfully.");
            }
            else
            {
                // The returned list replaces the error list, and the panel stays open so the user
                // can correct the input.
                _additionalErrors = editContext.ProcessServerValidation(apiResponse);
                MessengerService.AddError("An error has occurred. Please try again.");
            }
        }

        _saving = false;
    }

    public async Task AddEditAsync(string? environmentId = null)
    {
        _additionalErrors!.Clear();
        await LoadDataAsync(environmentId);
        await _editOffcanvas!.ShowAsync();
    }

    protected async Task LoadDataAsync(string? environmentId = null)
    {
        IsNew = environmentId == null;

        // A null result from GetById falls back to an empty model, but IsNew stays false because
        // it depends only on environmentId.
        _environmentModel = environmentId == null
            ? new EnvironmentEditModel()
            : await EnvironmentService.GetById(environmentId) ?? new EnvironmentEditModel();

        // An existing environment is titled with its name, and a new one gets a fixed label.
        Title = IsNew ? "Add Environment" : _environmentModel.Name;
        StateHasChanged();
    }

    private async Task DeleteAsync()
    {
        _additionalErrors!.Clear();
        // The ! assumes AddEditAsync has loaded a model. Cancelling the confirmation does nothing.
        if (await MessageBox.ConfirmAsync("Delete Environment",
            $"Are you sure you want to delete environment {_environmentModel!.Name}?"))
        {
            var response = await EnvironmentService.Delete(_environmentModel.Id);
            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _editOffcanvas!.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
            else
            {
                // On failure the panel stays open and shows the response's errors in place of the
                // old ones.
                _additionalErrors = response.AdditionalErrors!;
            }
        }
    }
}
