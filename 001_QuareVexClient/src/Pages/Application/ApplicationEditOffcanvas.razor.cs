/*
 * Shows an offcanvas form for one application, opened by the host through AddEditAsync. Client and
 * team-project choices load once at init, while the repository list follows the model's team
 * project. Saving calls Create or Update depending on IsNew. After a successful save or delete the
 * panel hides and OffcanvasClosed fires so the host can refresh. A failure leaves the panel open
 * with the server's errors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.Application
{
    /// <summary>
    /// Creates, edits and deletes an application: the fields Application.ApplyChangesFrom takes
    /// from the edit model.
    /// </summary>
    public partial class ApplicationEditOffcanvas
    {
        [Inject] private ApplicationService ApplicationService { get; set; } = null!;
        [Inject] private ClientService ClientService { get; set; } = null!;
        [Inject] private DevOpsService DevOpsService { get; set; } = null!;
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] protected IHxMessageBoxService MessageBox { get; set; }
        [Parameter] public EventCallback OffcanvasClosed { get; set; }

        private HxOffcanvas _editOffcanvas;
        /// <summary>
        /// Server errors that don't belong to a single field. Cleared on every open and replaced
        /// after a failed save or delete.
        /// </summary>
        private List<string> _additionalErrors = new List<string>();
        private ApplicationEditModel _applicationModel;
        private IEnumerable<DropdownItem> _clientItems;
        private IEnumerable<DropdownItem> _teamProjects;
        private IEnumerable<DropdownItem> _repositories;
        /// <summary>
        /// Read once at init. When false, team projects and repositories are never fetched, so
        /// those selectors stay empty.
        /// </summary>
        private bool _devOpsEnabled;

        private string Title;
        private bool IsNew;
        private bool _saving;

        protected override async Task OnInitializedAsync()
        {
            _clientItems = await ClientService.GetSelector();
            _devOpsEnabled = await DevOpsService.IsEnabled();
            if (_devOpsEnabled)
            {
                _teamProjects = await DevOpsService.GetTeamProjectsSelector();
            }
        }

        /// <summary>
        /// A null applicationId opens a blank, active application.
        /// </summary>
        public async Task AddEditAsync(string applicationId)
        {
            _additionalErrors.Clear();
            IsNew = applicationId == null;
            // The model is cleared before the panel shows so it never displays the previous
            // application while the new one loads.
            _applicationModel = null;
            await _editOffcanvas.ShowAsync();

            // IsNew, set above, is read again on submit to choose Create or Update, so it must
            // match the model loaded here.
            _applicationModel = IsNew ? new ApplicationEditModel { IsActive = true } : await ApplicationService.GetById(applicationId);
            Title = IsNew ? "Add Application" : _applicationModel.Name;
            // Repositories belong to a team project, so they are only fetched when DevOps is on
            // and the loaded model already has one. Otherwise the list is null.
            _repositories = _devOpsEnabled && _applicationModel.DevOpsTeamProjectId != null
                ? await DevOpsService.GetRepositoriesSelector(_applicationModel.DevOpsTeamProjectId) : null;

            // AddEditAsync is called from the host through a component reference, and this request
            // is what makes the loaded model and title appear.
            StateHasChanged();
        }

        private async Task TeamProjectChangedAsync(string value)
        {
            _applicationModel.DevOpsTeamProjectId = value;
            // The old repository came from the previous project's list, so it is dropped. A null
            // team project also leaves the repository list null.
            _applicationModel.DevOpsRepositoryId = null;
            _repositories = value == null ? null : await DevOpsService.GetRepositoriesSelector(value);
        }

        private async Task OnValidSubmit(EditContext editContext)
        {
            _saving = true;

            var response = IsNew ? await ApplicationService.Create(_applicationModel) : await ApplicationService.Update(_applicationModel);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _editOffcanvas.HideAsync();
                await OffcanvasClosed.InvokeAsync();
                MessengerService.AddInformation(IsNew ? "Application created successfully." : "Application updated successfully.");
            }
            else
            {
                // On failure, field-level messages go onto the edit context and the rest come back
                // as the general error list.
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
            }

            _saving = false;
        }

        private async Task DeleteAsync()
        {
            _saving = true;
            _additionalErrors.Clear();

            // If the user declines the confirmation, nothing is sent and only _saving is reset.
            if (await MessageBox.ConfirmAsync("Delete Application", $"Are you sure you want to delete application {_applicationModel.Name}?"))
            {
                var response = await ApplicationService.Delete(_applicationModel.Id);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await _editOffcanvas.HideAsync();
                    await OffcanvasClosed.InvokeAsync();
                }
                else
                {
                    // Delete failures have no form fields to map to, so the response's own error
                    // list is shown as is.
                    _additionalErrors = response.AdditionalErrors;
                }
            }

            _saving = false;
        }
    }
}
