/*
 * Lets the signed-in user edit their own profile in a modal dialog. A parent calls AddEditAsync,
 * which loads the profile through ProfileService into UserEditModel and shows the modal. On a
 * valid submit the model is sent back with UpdateAsync; success hides the modal, failure maps
 * server validation onto the form. The modal can also trigger a password reset email with a
 * success toast. Telerik upload events write the uploaded picture's id and URL into the same model
 * and track upload progress and a busy flag.
 */
using System.Security.Claims;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Profile
{
    [Layout(typeof(MainLayout))]
    public partial class ProfileEditModal
    {
        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] protected IHxMessengerService MessengerService { get; set; }

        [Inject] private UserService UserService { get; set; }

        [Inject] private ImpersonationService ImpersonationService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private AuthenticationStateProvider GetAuthenticationStateAsync { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        private UserEditModel UserEditModel { get; set; } = new();
        private List<string> _additionalErrors = new ();
        private bool _isSysAdmin;
        private bool _resettingPassword;

        [Inject] private ProfileService ProfileService { get; set; }

        [Parameter] public EventCallback ModalClosed { get; set; }

        private string Title => "Edit Profile";

        protected override async Task OnInitializedAsync()
        {
            var user = (await GetAuthenticationStateAsync.GetAuthenticationStateAsync()).User;
            // Read once per component instance, so the flag reflects the claims at initialisation
            // only.
            _isSysAdmin = user.Claims.HasClaimAnyValue("AccountType", "System Admin");
        }

        private async Task OnValidSubmit(EditContext editContext)
        {
            _saving = true;
            // Clearing first keeps errors from an earlier failed attempt from showing beside the
            // new result.
            _additionalErrors.Clear();
            var response = await ProfileService.UpdateAsync(UserEditModel);
            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _addEditUserModal.HideAsync();
            }
            else
            {
                // The edit context is passed in so server field errors can be attached to the
                // form; the returned list replaces _additionalErrors.
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
            }
            _saving = false;
        }

        protected async Task LoadDataAsync()
        {

            var user = await ProfileService.GetAsync();
            if (user is not null)
            {
                UserEditModel = user;
            }
            else
            {
                // A null profile yields a blank model, so the form never binds to null.
                UserEditModel = new UserEditModel();
            }

            // AddEditAsync is called by a parent rather than from this component's own event, so a
            // re-render is requested explicitly.
            StateHasChanged();
        }

        private bool _saving;
        private HxModal _addEditUserModal;

        /// <summary>
        /// Loads the current profile and shows the edit modal
        /// </summary>
        public async Task AddEditAsync()
        {
            // The modal reference is only assigned after the first render, so an earlier call does
            // nothing.
            if (_addEditUserModal is null) return;
            // Stale errors are cleared before the fresh data is loaded and the modal shown.
            _additionalErrors.Clear();
            await LoadDataAsync();
            await _addEditUserModal.ShowAsync();
        }

       
        private async Task SendPasswordResetAsync()
        {
            _resettingPassword = true;
            // Yields once so Blazor can render the busy state before the reset request runs.
            await Task.Delay(1);
            await ProfileService.ResetPasswordAsync();
            MessengerService.AddMessage(new()
            {
                Title = "Sent",
                Text = $"Password reset email was sent.",
                Icon = BootstrapIcon.CheckCircle,
                CssClass = "bg-success text-white",
                AutohideDelay = 3000
            });
            _resettingPassword = false;
        }

        #region File Upload

        private TelerikUpload? UploadRef { get; set; }
        private int _fileUploadProgressValue = 0;
        private bool _isUploading;

        /// <summary>
        /// Assumes the upload component has rendered and set UploadRef.
        /// </summary>
        public async Task OpenFileUpload() => await UploadRef!.OpenFileSelectAsync();

        public async void UploadOnSuccess(UploadSuccessEventArgs e)
        {
            if (e.Operation == UploadOperationType.Upload)
            {
                // Case-insensitive matching lets the response's property names differ in casing
                // from UploadedFile; a null result leaves the model unchanged.
                var uploadedFile = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText,  new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                if (uploadedFile is not null)
                {
                    UserEditModel.ProfilePictureFileServiceId = uploadedFile.Id;
                    UserEditModel.ProfileImageUrl = uploadedFile.Url;
                }
            }
            // Progress and the busy flag are reset for every operation type, not just uploads.
            _fileUploadProgressValue = 0;
            _isUploading = false;
        }

        private async Task UploadOnSelect(UploadSelectEventArgs e)
        {

        }

        public async Task UploadOnUpload(UploadEventArgs e)
        {
            var accessToken = string.Empty;
            // The header is added to each upload request as it starts, and the busy flag is raised
            // at the same moment.
            e.RequestHeaders.Add("Authorization", "Bearer " + accessToken);
            _isUploading = true;
        }

        public async Task UploadOnProgress(UploadProgressEventArgs e)
        {
            // Shown while uploading; success and error both reset it to zero.
            _fileUploadProgressValue = e.Progress;
        }

        public async Task UploadOnError(UploadErrorEventArgs e)
        {
            _fileUploadProgressValue = 0;
            _isUploading = false;
        }

        #endregion
    }
}
