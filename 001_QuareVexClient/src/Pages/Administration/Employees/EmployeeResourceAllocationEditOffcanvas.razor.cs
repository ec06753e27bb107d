/*
 * Shows an offcanvas form that creates or edits one sprint resource allocation for an employee
 * resource. AddEditAsync clears the errors and the model and shows the panel. It then calls
 * LoadDataAsync, which fills the sprint and client lists and either starts a new model bound to
 * resourceId or fetches the stored allocation. For an existing allocation with a project, the
 * project's client is looked up and passed to SelectedClientChanged, so the project list is filled
 * and enabled. OnValidSubmit creates or updates the allocation depending on IsNew. On HTTP 200 it
 * hides the panel, raises AllocationSaved and shows a message.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Models.EmployeeResources;
using QuareVex.Shared.Models.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Employees
{
    public partial class EmployeeResourceAllocationEditOffcanvas
    {
        [Inject] protected IHxMessageBoxService MessageBox { get; set; }

        protected EmployeeSprintResourceAllocationEditModel? _editModel = null;
        private List<string> _additionalErrors = new List<string>();

        private HxOffcanvas _offcanvas;

        private bool IsNew = false;
        private string Title => IsNew ? "New Allocation" : "Edit Allocation";

        [Parameter] public EventCallback AllocationSaved { get; set; }
        [Parameter] public EventCallback AllocationDeleted { get; set; }

        public async Task AddEditAsync(string resourceId, string? allocationId = null)
        {
            _additionalErrors.Clear();
            // This drops the previous allocation's values before the panel reopens.
            this._editModel = null!;

            // The panel opens before the lists and model are loaded, so it is briefly visible
            // while _editModel is null.
            await _offcanvas.ShowAsync();
            await LoadDataAsync(resourceId, allocationId);
        }

        protected async Task LoadDataAsync(string resourceId, string? allocationId = null)
        {
            this.IsNew = allocationId == null;

            this._sprints = await SprintService.GetOpenSprintSelectors(null, 3);
            this._clients = await ClientService.GetSelector();

            // If the lookup returns null, a fresh model for the same resource is used instead.
            this._editModel = allocationId == null ?
                new EmployeeSprintResourceAllocationEditModel { EmployeeSprintResourceId = resourceId } :
                (await ResourceService.GetResourceAllocationEditModelById(allocationId) ?? new EmployeeSprintResourceAllocationEditModel { EmployeeSprintResourceId = resourceId });

            // The allocation stores only a ProjectId, so the client comes from the project itself.
            // That client then drives the project list.
            if (!IsNew && _editModel.ProjectId != null)
            {
                var project = await ProjectService.GetProjectEditModelById(_editModel.ProjectId);

                if (project != null)
                {
                    await this.SelectedClientChanged(project.ClientId);
                }
            }

            StateHasChanged();
        }

        IEnumerable<DropdownItem>? _sprints = null!;

        IEnumerable<DropdownItem> _clients = null!;
        IEnumerable<DropdownItem>? _projects = null;

        string? _selectedClientId = null;
        /// <summary>
        /// This is false until a client is chosen. Only SelectedClientChanged sets it, always to
        /// true.
        /// </summary>
        bool _projectSelectorEnabled = false;

        /// <summary>
        /// Changing the client reloads the project list and keeps the current ProjectId only when it
        /// is one of the new client's projects.
        /// </summary>
        private async Task SelectedClientChanged(string? args)
        {
            this._selectedClientId = args;

            this._projects = await ProjectService.GetSelectorByClientId(_selectedClientId);
            // The method assumes _editModel is already set. A null project list also clears
            // ProjectId, because null != true.
            if (this._projects?.Any(p => p.Value == this._editModel.ProjectId) != true)
                this._editModel.ProjectId = null;
            this._projectSelectorEnabled = true;
        }

        private async Task OnValidSubmit(EditContext editContext)
        {
            // This guards against a submit that arrives before LoadDataAsync has created the
            // model.
            if (this._editModel == null)
            {
                return;
            }

            _additionalErrors.Clear();

            HttpResponseMessage response;

            if (IsNew)
            {
                response = await ResourceService.CreateResourceAllocation(this._editModel);
            }
            else
            {
                response = await ResourceService.UpdateResourceAllocation(this._editModel);
            }

            // Only exactly 200 counts as success, so any other code, 2xx included, shows the error
            // message and keeps the panel open.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await _offcanvas.HideAsync();

                // The panel is hidden before the parent is notified, so the parent's handler runs
                // after the panel has closed.
                await AllocationSaved.InvokeAsync();

                MessengerService.AddInformation(IsNew ? "Allocation added successfully" : "Allocation updated successfully");
            }
            else
            {
                MessengerService.AddError("There was an error saving the allocation.");
            }
        }

        [Inject] private IHxMessengerService MessengerService { get; set; }

        [Inject] private EmployeeResourceService ResourceService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private SprintService SprintService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
    }
}
