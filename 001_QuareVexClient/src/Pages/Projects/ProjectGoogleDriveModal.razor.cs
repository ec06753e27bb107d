namespace QuareVex.Client.Pages.Projects
{
    using System.Threading.Tasks;

    using Havit.Blazor.Components.Web;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Telerik.Blazor.Components;
    using Microsoft.JSInterop;
    using Microsoft.AspNetCore.Authorization;
    using Services.Api.Projects;
    using Shared.Models.Google;
    using Services.Api.Google;

    public partial class ProjectGoogleDriveModal : ComponentBase
    {
        public HxModal? _modal;

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private GoogleService GoogleService { get; set; }
        [Inject]
        private ProjectService ProjectService { get; set; }
        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        [Parameter]
        public string? ProjectId { get; set; }

        [Parameter]
        public EventCallback<string?> OnFolderAssigned { get; set; }

        [Parameter]
        public EventCallback OnCloseClicked { get; set; }

        public bool _isLoading = false;
        private int _openCount;
        private int _signInTabOpenCount;

        public TelerikTreeView? _tree { get; set; }
        public List<GoogleDriveItemViewmodel>? _drivesViewModels { get; set; }

        public string? _selectedFolderId { get; set; }
        public string? _selectedFolderName { get; set; }

        /// <summary>
        /// Resets the previous selection so Save stays disabled until a folder is picked in this
        /// session, then opens the modal before loading so the loader shows while drives are
        /// fetched.
        /// </summary>
        public async Task Show()
        {
            _selectedFolderId = null;
            _selectedFolderName = null;
            _openCount++;
            
            await _modal.ShowAsync();

            _isLoading = true;
            await GetTeamDrives();
            
        }

        public async Task Hide()
        {
            _openCount++;
            await _modal.HideAsync();
        }

        private async Task GetTeamDrives()
        {
            var openCount = _openCount;
            var authorizeResponse = await GoogleService.Authorize();
            // On an error the loader is cleared, an error is shown and no drives are loaded.
            if (authorizeResponse.Error != null)
            {
                _isLoading = false;
                MessengerService.AddError("Google Drive authorization failed.");
                return;
            }

            // Not yet authorised: opens Google sign-in in a new tab once per opening, waits 5
            // seconds and tries again. This repeats until authorisation succeeds, an error comes
            // back or the modal is closed.
            if (!authorizeResponse.IsAuthorized && authorizeResponse.RedirectUri != null)
            {
                if (_signInTabOpenCount != openCount)
                {
                    NavigateInNewTab(authorizeResponse.RedirectUri);
                    _signInTabOpenCount = openCount;
                }

                _isLoading = true;

                await Task.Delay(5000);
                if (openCount != _openCount)
                {
                    return;
                }

                await GetTeamDrives();
                return;
            }

            // Clearing the flag before the await lets the loader hide while the drive list is
            // still being fetched.
            _isLoading = false; // The user is now authorised, so we can get the team drives
            _drivesViewModels = await GoogleService.GetTeamDrives();
            // Show is called by the page, not by an event of this component, so it renders the drives itself.
            StateHasChanged();
        }

        private async void NavigateInNewTab(string? url)
        {
            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }

        public async Task CancelClicked()
        {
            await OnCloseClicked.InvokeAsync();
        }

        public async Task AssignFolder(string? folderId)
        {
            await OnFolderAssigned.InvokeAsync(folderId);
        }

        /// <summary>
        /// Any clicked item, whether a drive or a folder, becomes the selection; Save passes only
        /// its Id.
        /// </summary>
        async Task OnSelect(TreeViewItemClickEventArgs args)
        {
            if (args.Item is GoogleDriveItemViewmodel model)
            {
                _selectedFolderId = model.Id;
                _selectedFolderName = model.Name;
            }
        }

        /// <summary>
        /// Children are fetched on each expand and replace the node's previous children. Drives and
        /// folders use different service calls.
        /// </summary>
        async Task OnExpand(TreeViewExpandEventArgs args)
        {
            // fill the data source when the nodes are being expanded

            if (args.Expanded)
            {
                if (args.Item is GoogleDriveItemViewmodel drivesViewModel)
                {
                    if (drivesViewModel.IsDrive)
                    {
                        var subItems = await GoogleService.GetTeamDriveFolders(drivesViewModel.Id);

                        if (subItems != null)
                        {
                            // Nothing is added when SubItems is null, so that node stays empty.
                            drivesViewModel?.SubItems?.Clear();
                            drivesViewModel?.SubItems?.AddRange(subItems);
                        }
                    }
                    else // A folder
                    {
                        var subItems = await GoogleService.GetTeamFolderSubFolders(drivesViewModel.Id);

                        if (subItems != null)
                        {
                            drivesViewModel?.SubItems?.Clear();
                            drivesViewModel?.SubItems?.AddRange(subItems);
                        }
                    }
                }
            }
        }
    }
}
