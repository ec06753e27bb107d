/*
 * Drives an offcanvas form that creates, edits and deletes an application release, together with
 * its list of per-application deployments. A parent opens it through AddEditAsync, which starts
 * blank or loads a release by id, or through AddFromApplicationAsync, which prefills the form from
 * one application. Both reset the pending deployment selection and load the application and test
 * suite dropdowns for the release's client. On submit, IsNew chooses Create or Update. Success
 * hides the panel, raises OffcanvasClosed and shows a message, while failure fills
 * _additionalErrors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Pages.ApplicationReleases
{
    public partial class ReleaseEditOffcanvas
    {
        [Inject] private UserService UserService { get; set; }
        [Inject] private ApplicationReleaseService ApplicationReleaseService { get; set; } = null!;
        [Inject] private ClientService ClientService { get; set; } = null!;
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
        [Inject] protected IHxMessageBoxService MessageBox { get; set; }
        [Inject] protected DevOpsService DevOpsService { get; set; }
        [Inject] protected ApplicationService ApplicationService { get; set; }
        [Inject] protected TestSuiteService TestSuiteService { get; set; }
        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
        [Parameter] public EventCallback OffcanvasClosed { get; set; }

        private HxOffcanvas _editOffcanvas;
        private List<string> _additionalErrors = new List<string>();
        private ApplicationReleaseEditModel _releaseModel;
        private IEnumerable<DropdownItem> _clientItems;
        private string _persistentTabId = "details";
        private IEnumerable<DropdownItem> _testSuites;
        private IEnumerable<DropdownItem> _applications;
        private IEnumerable<DropdownItem> _deploymentTypes;

        private string Title;
        private bool IsNew;
        private bool _saving = false;

        /// <summary>
        /// The pending selection for the next deployment row, held apart from the model;
        /// AddDeployment reads both values and then clears them.
        /// </summary>
        private string _applicationId;
        private string _deploymentType;

        protected override async Task OnInitializedAsync()
        {
            // The client list loads once per component instance, not on each opening of the panel.
            _clientItems = await ClientService.GetSelector();
            _deploymentTypes = new List<DropdownItem>()
            {
                new DropdownItem() { Name ="Release", Value="Release"},
                new DropdownItem() { Name ="Hotfix", Value="Hotfix"}
            };
        }

        private async Task OnValidSubmit(EditContext editContext)
        {
            // _saving stays true across the awaited API call and is reset at the end on both the
            // success and failure paths.
            _saving = true;

            // With no model loaded, nothing is sent and only the _saving flag toggles.
            if (_releaseModel != null)
            {
                ApiResponse<QuareVex.Shared.Entities.Application> response;
                // IsNew is set by LoadDataAsync or AddFromApplicationAsync, so it reflects how the
                // panel was last opened.
                if (IsNew)
                {
                    response = await ApplicationReleaseService.Create(_releaseModel);
                }
                else
                {
                    response = await ApplicationReleaseService.Update(_releaseModel);
                }

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    // The order is: the panel hides, then the parent is notified, then the message
                    // is shown.
                    await _editOffcanvas.HideAsync();

                    await OffcanvasClosed.InvokeAsync();

                    MessengerService.AddInformation(IsNew ? "Release created successfully." : "Release updated successfully.");
                }
                else
                {
                    // The helper gets both the edit context and the response, and the list it
                    // returns replaces _additionalErrors.
                    _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
                }
            }

            _saving = false;
        }

        public async Task AddEditAsync(string releaseId = null)
        {
            // Errors and the pending selection from a previous session are cleared first, so they
            // don't show on reopening.
            _additionalErrors.Clear();
            _applicationId = null;
            _deploymentType = null;
            // The panel is shown before the data loads, so it opens first and its content fills in
            // once LoadDataAsync finishes.
            await _editOffcanvas.ShowAsync();

            await LoadDataAsync(releaseId);
        }

        public async Task AddFromApplicationAsync(string applicationId)
        {
            _additionalErrors.Clear();
            // The application is preselected as the pending deployment application.
            _applicationId = applicationId;
            _deploymentType = null;
            var application = await ApplicationService.GetById(applicationId);
            IsNew = true;
            _releaseModel = new ApplicationReleaseEditModel();
            _releaseModel.ClientId = application.ClientId;
            // The name is the application's name plus " Release - " and local time formatted as
            // yyyyMMdd, a dash, then hhmm; in .NET, hh is the 12-hour clock.
            _releaseModel.Name = application.Name + " Release - " + DateTime.Now.ToString("yyyyMMdd")+"-" + DateTime.Now.ToString("hhmm");
            Title = "Add Release";

            if (_releaseModel.ClientId != null)
            {
                _applications = await ApplicationService.GetSelectorByClientId(_releaseModel.ClientId);
                _testSuites = await TestSuiteService.GetSelectorByClientId(_releaseModel.ClientId, _releaseModel.TestSuiteId);
            }

            // The component re-renders with the new model before the panel is shown.
            StateHasChanged();
            await _editOffcanvas.ShowAsync();

        }

        protected async Task LoadDataAsync(string releaseId = null)
        {
            IsNew = releaseId == null;

            // A null id gives an empty model. If GetById returns null, a new empty model is used
            // while IsNew stays false, so Title becomes that model's Name and saving calls Update.
            _releaseModel = releaseId == null ? new ApplicationReleaseEditModel() : await ApplicationReleaseService.GetById(releaseId) ?? new ApplicationReleaseEditModel();

            Title = IsNew ? "Add Release" : _releaseModel.Name;

            // Without a ClientId the dropdowns are not reloaded, and whatever lists an earlier
            // opening loaded remain.
            if (_releaseModel.ClientId != null)
            {
                _applications = await ApplicationService.GetSelectorByClientId(_releaseModel.ClientId);
                _testSuites = await TestSuiteService.GetSelectorByClientId(_releaseModel.ClientId, _releaseModel.TestSuiteId);
            }

            StateHasChanged();
        }

        private async Task DeleteAsync()
        {
            _saving = true;
            _additionalErrors.Clear();

            // If the user declines, only the error list is cleared and _saving toggles back.
            if (await MessageBox.ConfirmAsync("Delete Release", $"Are you sure you want to delete release {_releaseModel.Name}?  This will delete any deployment resources that have been created."))
            {
                var response = await ApplicationReleaseService.Delete(_releaseModel.Id);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await _editOffcanvas.HideAsync();

                    await OffcanvasClosed.InvokeAsync();
                }
                else
                {
                    // Unlike the submit path, delete errors are taken straight from the response
                    // without mapping them onto the edit context.
                    _additionalErrors = response.AdditionalErrors;
                }
            }

            _saving = false;
        }


        private async Task ApplicationChangedAsync(string applicationId)
        {
            _applicationId = applicationId;
            // Choosing another application clears the deployment type, so a type must be picked
            // again for it.
            _deploymentType = null;

        }

        private async Task ClientChangedAsync(string value)
        {
            _releaseModel.ClientId = value;
            // The application list, the pending selection and the test suite all belong to the
            // previous client, so they are cleared before any reload; _applications stays null
            // while the new list is awaited.
            _applications = null;
            _applicationId = null;
            _deploymentType = null;
            _releaseModel.TestSuiteId = null;

            // An empty client gives an empty application list and returns early, leaving
            // _testSuites as it was.
            if (string.IsNullOrEmpty(value))
            {
                _applications = new List<DropdownItem>();
                return;
            }

            _applications = await ApplicationService.GetSelectorByClientId(value);

            // No current test suite is passed, since TestSuiteId was just cleared.
            _testSuites = await TestSuiteService.GetSelectorByClientId(value, null);

        }

        private async Task DeploymentTypeChangedAsync(string value)
        {
            _deploymentType = value;
        }

        private async Task RemoveDeployment(ApplicationReleaseDeploymentEditModel deploymentEditModel)
        {
            if (_releaseModel == null)
            {
                return;
            }
            // The row is removed by reference, so it must be the same instance that is held in
            // Deployments.
            _releaseModel.Deployments.Remove(deploymentEditModel);
        }
        private async Task AddDeployment()
        {
            if (_releaseModel == null)
            {
                return;
            }

            // Each application appears at most once among the deployments; a repeated add for the
            // same application id is ignored.
            if (_releaseModel.Deployments.Any(m => m.ApplicationId == _applicationId))
            {
                return;
            }

            _releaseModel.Deployments.Add(new ApplicationReleaseDeploymentEditModel()
            {
                ApplicationId = _applicationId,
                ApplicationName = _applications.FirstOrDefault(m => m.Value == _applicationId).Name,
                DeploymentType = _deploymentType
            });

            // The selection is cleared so the next deployment starts from empty choices.
            _applicationId = null;
            _deploymentType = null;
        }

    }
}
