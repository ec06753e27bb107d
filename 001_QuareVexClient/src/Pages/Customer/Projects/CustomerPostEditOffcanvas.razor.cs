/*
 * A Blazor offcanvas panel for creating, editing and deleting a customer project discussion post.
 * Show sets the title, then LoadData fetches the project dropdown items and either builds a new
 * model or fetches an existing one, and only after that is the panel opened. SavePost and
 * DeletePost work on that loaded _model. On a 200 response they show a message, invoke OnSave and
 * hide the panel; on any other status they show an error and leave the panel open.
 */
#pragma warning disable BL0005
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security.Claims;
using Telerik.Blazor.Components;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Users;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Customer;

namespace QuareVex.Client.Pages.Customer.Projects {
    public partial class CustomerPostEditOffcanvas {
        #region Parameters 

        /// <summary>
        /// Raised only after a save or delete returns 200, so the parent can refresh; failures
        /// never raise it.
        /// </summary>
        [Parameter]
        public EventCallback OnSave { get; set; }

        #endregion

        #region Injections

        [Inject]
        private CustomerProjectService CustomerProjectService { get; set; }

        [Inject]
        private IHxMessageBoxService MessageBoxService { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Opened by Show and closed only on the success paths of SavePost and DeletePost.
        /// </summary>
        private HxOffcanvas _offcanvas;
        private bool _loading = false;
        /// <summary>
        /// Null until LoadData has run. SavePost returns without doing anything while it is null,
        /// and an unset Id on it means the post is created rather than updated.
        /// </summary>
        private CustomerProjectPostEditModel? _model;
        private string _title;
        private IEnumerable<DropdownItem>? _projects;

        #endregion

        #region Public Methods/Functions

        /// <summary>
        /// A null modelId gives the "Create Post" title and a blank model. The data is loaded
        /// before ShowAsync, so the panel opens with its fields already filled.
        /// </summary>
        public async Task Show(string? modelId = null) {
            _title = modelId == null ? "Create Post" : "Edit Post";
            await LoadData(modelId);

            await _offcanvas.ShowAsync();
        }

        #endregion

        #region Private Methods/Functions

        private async Task LoadData(string? modelId = null) {
            _loading = true;
            _projects = await CustomerProjectService.GetClientProjectsDropdowns();

            // A new post starts as Published and with no Id, which later routes SavePost to
            // CreateProjectPost.
            _model = 
                modelId == null
                    ? new CustomerProjectPostEditModel() {
                        Status = ProjectPostStatus.Published,
                    }
                    : await CustomerProjectService.GetProjectPostEditModelById(
                        modelId);

            _loading = false;
        }

        private async Task SavePost() {
            if(_model == null) return;

            HttpResponseMessage result =
                _model.Id == null
                    ? await CustomerProjectService.CreateProjectPost(_model) 
                    : await CustomerProjectService.UpdateProjectPost(_model);

            // Only an exact 200 counts as success; any other status, such as 201 or 204, takes the
            // error branch.
            if(result.StatusCode == HttpStatusCode.OK) {
                MessengerService.AddInformation("Discussion Post Saved Successfully");
                await OnSave.InvokeAsync();
                await _offcanvas.HideAsync();
            }
            else {
                MessengerService.AddError("Failed to save Discussion Post");
            }
        }

        private async Task DeletePost() {
            if(_model.Id == null) return;

            bool confirm = 
                await MessageBoxService.ConfirmAsync("Are you sure you want to delete this post?");

            // If the user declines, nothing is sent and the panel stays open.
            if(confirm) {
                HttpResponseMessage result = 
                    await CustomerProjectService.DeleteProjectPost(_model.Id);

                if(result.StatusCode == HttpStatusCode.OK) {
                    MessengerService.AddInformation("Discussion Post Deleted Successfully");
                    await OnSave.InvokeAsync();
                    await _offcanvas.HideAsync();
                }
                else {
                    MessengerService.AddError("Failed to delete Discussion Post");
                }
            }
        }

        #endregion
    }
}
