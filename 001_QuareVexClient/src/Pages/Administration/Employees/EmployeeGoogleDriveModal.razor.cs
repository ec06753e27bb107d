/*
 * A modal dialog, shown only to users who meet the HumanResources view-employees policy, lets the
 * user browse shared Google Drives and their folders in a tree and pick one folder for an
 * employee. Show clears the selection, opens the modal and loads the drive list through
 * GoogleService. If Google is not yet authorized, it opens the sign-in page in a new tab and
 * retries every five seconds. The shared counter _openCount lets a pending retry detect that the
 * dialog was closed or reopened, and then it stops. Expanding a tree node loads that node's
 * children, while Save and Cancel only raise the parent's callbacks.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Google;
using Telerik.Blazor.Components;
using QuareVex.Client.Layouts;
using QuareVex.Shared.Models.Google;

namespace QuareVex.Client.Pages.Administration.Employees;

/// <summary>
/// The nested attribute class at the end of this type makes the component run interactively in
/// WebAssembly with prerendering turned off.
/// </summary>
[EmployeeGoogleDriveModal.WebAssemblyWithoutPrerenderingAttribute]
public class EmployeeGoogleDriveModal : ComponentBase
{
    #region Injected Services
    [Inject]
    private IJSRuntime? JSRuntime { get; set; }
    [Inject]
    private GoogleService? GoogleService { get; set; }
    [Inject]
    private StateContainer? StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    #endregion

    [Parameter] public string EmployeeId { get; set; }
    /// <summary>
    /// Raised by the Save button with the currently selected folder id.
    /// </summary>
    [Parameter] public EventCallback<string> OnFolderAssigned { get; set; }
    [Parameter] public EventCallback OnCloseClicked { get; set; }
    /// <summary>
    /// Set only by the reference capture in RenderModal, so Show and Hide need the component to
    /// have rendered for an authorized user first.
    /// </summary>
    public HxModal _modal;
    public bool _isLoading = false;
    /// <summary>
    /// Generation counter that Show and Hide both increment. Example: Show makes it 1, a retry
    /// waits, Hide makes it 2, and the retry wakes, sees 1 != 2 and stops.
    /// </summary>
    private int _openCount;
    /// <summary>
    /// Holds the _openCount value of the opening that already launched a sign-in tab. Retries
    /// within that opening reuse it and open no new tab, and reopening the dialog allows one more.
    /// </summary>
    private int _signInTabOpenCount;
    public TelerikTreeView? _tree { get; set; }
    /// <summary>
    /// Stays null until the first successful load, and the tree is not rendered while it is null.
    /// </summary>
    public List<GoogleDriveItemViewmodel> _drivesViewModels { get; set; }
    public string _selectedFolderId { get; set; }
    public string _selectedFolderName { get; set; }


    /// <summary>
    /// Clearing the selection here disables Save until a folder is picked. Incrementing the counter
    /// before loading ends any retry loop left from an earlier opening.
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

    /// <summary>
    /// The increment makes any retry still waiting stop after its delay instead of loading into a
    /// closed dialog.
    /// </summary>
    public async Task Hide()
    {
        _openCount++;
        await _modal.HideAsync();
    }

    async Task GetTeamDrives()
    {
        // Captured once per call and compared after the delay to tell whether the dialog is still
        // the same opening.
        var openCount = _openCount;
        // Get URI to redirect to
        GoogleAuthResponse authResponse = await GoogleService.Authorize();

        // On error this clears _isLoading, shows an error and returns without changing the loaded
        // drive list.
        if (authResponse.Error != null)
        {
            _isLoading = false;
            MessengerService.AddError("Google Drive authorization failed.");
            return;
        }
        // If not authorized, redirect to Google auth URI
        // otherwise, continue with the team drive request
        if (!authResponse.IsAuthorized && authResponse.RedirectUri != null)
        {
            // Sign-in opens in a new tab, once per opening, so this dialog keeps its state and can
            // keep polling.
            if (_signInTabOpenCount != openCount)
            {
                NavigateInNewTab(authResponse.RedirectUri);
                _signInTabOpenCount = openCount;
            }

            // The loader stays on during the wait even though nothing has loaded yet.
            _isLoading = true;
            // Wait 5 seconds
            await Task.Delay(5000);
            // Checks again every five seconds while the user signs in on the other tab. It repeats
            // until Authorize reports authorized or an error, or the dialog is closed, and the
            // loader stays visible the whole time.
            if (openCount != _openCount)
            {
                return;
            }
            // Each retry is a nested call that captures the counter again. That value equals
            // openCount here, because the check above has just passed.
            await GetTeamDrives();
            return;
        }
        // Also reached when Authorize reports not authorized and gives a null RedirectUri, so in
        // that case the drives are still requested.
        _isLoading = false;
        _drivesViewModels = await GoogleService.GetTeamDrives();
    }

    /// <summary>
    /// The caller does not wait for this: the method returns at its first await, and the browser's
    /// window.open opens the URL in a new tab.
    /// </summary>
    async void NavigateInNewTab(string url)
    {
        await JSRuntime.InvokeVoidAsync("open", url, "_blank");
    }

    /// <summary>
    /// Only notifies the parent and leaves the modal open, so the parent decides whether to call
    /// Hide.
    /// </summary>
    public async Task CancelClicked()
    {
        await OnCloseClicked.InvokeAsync();
    }

    /// <summary>
    /// Called by Save, which is enabled only while a folder id is selected.
    /// </summary>
    public async Task AssignFolder(string folderId)
    {
        await OnFolderAssigned.InvokeAsync(folderId);
    }

    /// <summary>
    /// A click on an item of any other type leaves the previous selection unchanged.
    /// </summary>
    async Task OnSelect(TreeViewItemClickEventArgs args)
    {
        if (args.Item is GoogleDriveItemViewmodel viewModel)
        {
            _selectedFolderId = viewModel.Id;
            _selectedFolderName = viewModel.Name;
        }
    }

    /// <summary>
    /// Children are fetched each time a node is expanded, and collapsing does nothing. Drives and
    /// folders use different service calls, chosen by IsDrive, and a null result leaves the
    /// existing SubItems as they are.
    /// </summary>
    async Task OnExpand(TreeViewExpandEventArgs args)
    {
        // Get the Expanded State
        if (args.Expanded)
        {
            // Get the selected item
            if (args.Item is GoogleDriveItemViewmodel drivesViewModel)
            {
                // If the selected item is a drive
                if (drivesViewModel.IsDrive)
                {
                    // Get the folders in this drive from the service
                    List<GoogleDriveItemViewmodel> teamGoogleDrive = await GoogleService.GetTeamDriveFolders(drivesViewModel.Id);
                    // If teamGoogleDrive is not null, add each item to the drives subitems
                    if (teamGoogleDrive != null)
                    {
                        // Fetched folders replace whatever SubItems already holds. If
                        // SubItems is null, nothing is added.
                        drivesViewModel.SubItems?.Clear();
                        drivesViewModel.SubItems?.AddRange(teamGoogleDrive);
                    }
                }
                else
                {

                    // if the selected item is a folder
                    // Get the sub folders from this folder
                    List<GoogleDriveItemViewmodel> teamGoogleDriveSubFolders = await GoogleService.GetTeamFolderSubFolders(drivesViewModel.Id);

                    // If teamGoogleDriveSubFolders is not null, add each item to the current folders subitems
                    if (teamGoogleDriveSubFolders != null)
                    {
                        // Same rule as for drives: results replace the existing SubItems, and
                        // a null SubItems list gets nothing.
                        drivesViewModel.SubItems?.Clear();
                        drivesViewModel.SubItems?.AddRange(teamGoogleDriveSubFolders);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Without a NotAuthorized template nothing renders for other users, so the modal reference is
    /// never captured for them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "Permissions.HumanResources.ViewEmployees");
        // The authentication state passed to the template is not used, and the same layout renders
        // for every authorized user.
        builder.AddComponentParameter(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => new RenderFragment(RenderLayout)));
        builder.CloseComponent();
    }

    void RenderLayout(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(3);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderModal);
        builder.CloseComponent();
    }

    void RenderModal(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxModal>(5);
        builder.AddComponentParameter(6, "Centered", (bool?)true);
        builder.AddComponentParameter(7, "CloseOnEscape", (bool?)false);
        builder.AddComponentParameter(8, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
        builder.AddComponentParameter(9, "Size", (ModalSize?)ModalSize.Small);
        builder.AddComponentParameter(10, "ShowCloseButton", (bool?)false);
        builder.AddComponentParameter(11, "HeaderTemplate", (RenderFragment)(header =>
            header.AddMarkupContent(12, "Please select a Google Drive folder for this employee.")));
        builder.AddComponentParameter(13, "BodyTemplate", (RenderFragment)RenderModalBody);
        // This is where _modal gets its value, which Show and Hide depend on.
        builder.AddComponentReferenceCapture(113, value => _modal = (HxModal)value);
        builder.CloseComponent();
    }

    void RenderModalBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "row");
        builder.AddAttribute(16, "style", "height: 500px; overflow-y: scroll;");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "col-md");

        builder.OpenComponent<TelerikLoaderContainer>(19);
        builder.AddComponentParameter(20, "Text", "Loading Google Drive folders...");
        // Bound to _isLoading, so the loader shows during both the first load and the sign-in
        // retries.
        builder.AddComponentParameter(21, "Visible", _isLoading);
        builder.CloseComponent();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "row");
        builder.AddAttribute(25, "style", "margin-top: 8px;");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "col-md");
        builder.OpenElement(28, "div");
        // The tree appears only once GetTeamDrives has assigned the drive list.
        if (_drivesViewModels != null)
        {
            builder.OpenComponent<TelerikTreeView>(29);
            // The cast lets the list be passed as the object sequence the tree's Data parameter
            // receives.
            builder.AddComponentParameter(30, "Data", (IEnumerable<object>)_drivesViewModels);
            builder.AddComponentParameter(31, "OnExpand", EventCallback.Factory.Create<TreeViewExpandEventArgs>(this, OnExpand));
            builder.AddComponentParameter(32, "OnItemClick", EventCallback.Factory.Create<TreeViewItemClickEventArgs>(this, OnSelect));
            builder.AddComponentParameter(33, "TreeViewBindings", (RenderFragment)RenderTreeBindings);
            builder.AddComponentReferenceCapture(87, value => _tree = (TelerikTreeView)value);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "row");
        builder.AddAttribute(91, "style", "margin-top: 20px;");

        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "col-md-6");
        // The name shown here and the id used by Save are set together in OnSelect, and Show
        // clears both.
        if (_selectedFolderName != null)
        {
            builder.OpenElement(94, "span");
            builder.AddAttribute(95, "class", "text-muted");
            builder.AddContent(96, "Selected folder: ");
            builder.AddContent(97, _selectedFolderName);
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(98, "<span class=\"text-muted\">Select a folder from the list above</span>");
        }
        builder.CloseElement();

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "col-md-6");
        builder.AddAttribute(102, "style", "text-align: right;");

        builder.OpenComponent<HxButton>(103);
        builder.AddComponentParameter(104, "Text", "Cancel");
        builder.AddComponentParameter(105, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelClicked));
        builder.AddComponentParameter(106, "Color", (ThemeColor?)ThemeColor.Secondary);
        builder.CloseComponent();

        builder.OpenComponent<HxButton>(108);
        builder.AddComponentParameter(109, "Text", "Save");
        builder.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AssignFolder(_selectedFolderId)));
        builder.AddComponentParameter(111, "Color", (ThemeColor?)ThemeColor.Primary);
        // Example: right after Show the id is null, so Save is disabled until an item is clicked.
        builder.AddComponentParameter(112, "Enabled", (bool?)(_selectedFolderId != null));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds eleven bindings in total: one without a Level and one each for levels 1 through 10.
    /// All of them read Name for the label and SubItems for the children.
    /// </summary>
    void RenderTreeBindings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TreeViewBinding>(34);
        builder.AddComponentParameter(35, "TextField", "Name");
        builder.AddComponentParameter(36, "ItemsField", "SubItems");
        builder.CloseComponent();

        // One binding per nesting level below the drives
        for (int level = 1; level <= 10; level++)
        {
            builder.OpenComponent<TreeViewBinding>(38);
            builder.AddComponentParameter(39, "Level", (int?)level);
            builder.AddComponentParameter(40, "TextField", "Name");
            builder.AddComponentParameter(41, "ItemsField", "SubItems");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Passing false turns off prerendering, so the component renders only in the browser.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
