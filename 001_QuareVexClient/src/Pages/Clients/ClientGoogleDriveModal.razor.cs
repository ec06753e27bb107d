/*
 * A Blazor modal that lets the user pick a Google Drive folder for a client and hands the chosen
 * folder id back to the parent. The parent calls Show, which clears the previous selection, opens
 * the modal and polls GoogleService until authorization succeeds, then loads the shared drives
 * into a Telerik tree. Expanding a tree node fetches its child folders on demand, and clicking a
 * node records it as the selection. Save passes the selected id to OnFolderAssigned, while Cancel
 * raises OnCloseClicked. Show, Hide and the polling loop share _openCount, so a loop started for
 * an earlier opening stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BlazorAnimate;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using Mindscape.Raygun4Net;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Models.Clients;
using Telerik.Blazor.Components;
using QuareVex.Client.Services.Api.Google;
using QuareVex.Shared.Models.Google;
using Blazored.LocalStorage;

namespace QuareVex.Client.Pages.Clients
{
    [ClientGoogleDriveModal.WebAssemblyWithoutPrerenderingAttribute]
    public class ClientGoogleDriveModal : ComponentBase
    {
        public HxModal _modal;
        public bool _isLoading;
        /// <summary>
        /// Counts each Show and Hide. GetTeamDrives compares it before each retry and stops once it
        /// has changed. Example: Show sets it to 1 and Hide sets it to 2, so a retry that captured
        /// 1 returns after its delay.
        /// </summary>
        private int _openCount;
        /// <summary>
        /// Holds the _openCount value of the opening for which a sign-in tab was last opened. This
        /// keeps the retries of one opening from opening another tab on each pass.
        /// </summary>
        private int _signInTabOpenCount;
        public TelerikTreeView _tree { get; set; }
        /// <summary>
        /// Null until drives first load, and BuildModalBody renders the tree only once it is set.
        /// Each item carries its children in SubItems, which OnExpand fills.
        /// </summary>
        public List<GoogleDriveItemViewmodel> _drivesViewModels { get; set; }
        /// <summary>
        /// Set by OnSelect and cleared by Show. Save is enabled only while this is non-null.
        /// </summary>
        public string? _selectedFolderId { get; set; }
        public string? _selectedFolderName { get; set; }

        [Parameter]
        public string ClientId { get; set; }
        [Parameter]
        public EventCallback<string> OnFolderAssigned { get; set; }
        [Parameter]
        public EventCallback OnCloseClicked { get; set; }

        public async Task Show()
        {
            // Clearing the selection first means Save starts disabled, so a folder chosen during
            // an earlier opening cannot be assigned.
            _selectedFolderId = null;
            _selectedFolderName = null;
            await _modal.ShowAsync();
            // Incrementing before loading gives this opening its own number, which ends any
            // polling loop still waiting from an earlier opening.
            _openCount++;
            _isLoading = true;
            await GetTeamDrives();
            // Show is called by the parent, not from this component's own UI event, so the loaded
            // drives are drawn only when this component re-renders.
            StateHasChanged();
        }

        public async Task Hide()
        {
            // Changing the count makes a pending GetTeamDrives retry return after its 5-second
            // wait instead of polling again.
            _openCount++;
            await _modal.HideAsync();
        }

        /// <summary>
        /// Loops until the drive service reports the user as authorized: the first pass opens a
        /// sign-in tab, and every pass waits 5 seconds and retries while the modal stays open.
        /// </summary>
        private async Task GetTeamDrives()
        {
            // Records the opening this pass belongs to. After the delay it is compared again to
            // tell whether Show or Hide has run in the meantime.
            var openCount = _openCount;
            var authorized = await GoogleService.Authorize();
            // On an authorization error the loader is cleared and an error message is shown.
            if (authorized.Error != null)
            {
                _isLoading = false;
                MessengerService.AddError("Google Drive authorization failed.");
                return;
            }

            // A result that is not authorized but has a redirect URI means the user must sign in
            // in the browser. Any other result, including one that is not authorized and has no
            // redirect URI, goes on to load the drives.
            if (!authorized.IsAuthorized && authorized.RedirectUri != null)
            {
                if (_signInTabOpenCount != openCount)
                {
                    // NavigateInNewTab is async void and is not awaited, so the wait below starts
                    // without waiting for the tab to open.
                    NavigateInNewTab(authorized.RedirectUri);
                    _signInTabOpenCount = openCount;
                }
                _isLoading = true;

                // Gives the user 5 seconds in the sign-in tab before authorization is checked
                // again.
                await Task.Delay(5000);
                if (openCount != _openCount)
                {
                    return;
                }
                // Each retry is a nested awaited call. Show therefore completes only when
                // authorization succeeds, an error is reported, or Show or Hide runs again.
                await GetTeamDrives();
                return;
            }

            _isLoading = false;
            _drivesViewModels = await GoogleService.GetTeamDrives();
        }

        private async void NavigateInNewTab(string url)
        {
            // Calls the browser's window.open with the _blank target, so the URL opens in a new
            // tab or window.
            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }

        public async Task CancelClicked()
        {
            // Only notifies the parent. The modal stays open unless Hide is called.
            await OnCloseClicked.InvokeAsync();
        }

        public async Task AssignFolder(string folderId)
        {
            // Passes the id to the parent without hiding the modal. The Save button enables this
            // only while a folder is selected.
            await OnFolderAssigned!.InvokeAsync(folderId);
        }

        async Task OnSelect(TreeViewItemClickEventArgs args)
        {
            // Clicks on items of any other type leave the current selection unchanged.
            if (args.Item is GoogleDriveItemViewmodel item)
            {
                _selectedFolderId = item.Id;
                _selectedFolderName = item.Name;
            }
        }

        /// <summary>
        /// Children are fetched on every expand and replace the contents of SubItems. When SubItems
        /// is null nothing is added and the
        /// fetched list is thrown away.
        /// </summary>
        async Task OnExpand(TreeViewExpandEventArgs args)
        {
            // Collapsing a node does nothing, and children already loaded stay in place.
            if (args.Expanded)
            {
                if (args.Item is GoogleDriveItemViewmodel drivesViewModel)
                {
                    if (drivesViewModel.IsDrive)
                    {
                        // A drive and a folder need different service calls to list their
                        // children.
                        var subFolders = await GoogleService.GetTeamDriveFolders(drivesViewModel.Id);

                        if (subFolders != null)
                        {

                            drivesViewModel.SubItems?.Clear();
                            drivesViewModel.SubItems?.AddRange(subFolders);
                        }
                    }
                    else
                    {
                        var drives = await GoogleService.GetTeamFolderSubFolders(drivesViewModel.Id);
                        if (drives != null)
                        {
                            drivesViewModel.SubItems?.Clear();
                            drivesViewModel.SubItems?.AddRange(drives);
                        }
                    }
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutContent =>
            {
                layoutContent.OpenComponent<HxModal>(2);
                // With a static backdrop, Escape disabled and no header close button, the user
                // cannot dismiss the modal directly. It closes only when Hide is called.
                layoutContent.AddComponentParameter(3, "Centered", (bool?)true);
                layoutContent.AddComponentParameter(4, "CloseOnEscape", (bool?)false);
                layoutContent.AddComponentParameter(5, "Backdrop", (ModalBackdrop?)ModalBackdrop.Static);
                layoutContent.AddComponentParameter(6, "Size", (ModalSize?)ModalSize.Small);
                layoutContent.AddComponentParameter(7, "ShowCloseButton", (bool?)false);
                layoutContent.AddAttribute(8, "HeaderTemplate", (RenderFragment)(header =>
                    header.AddMarkupContent(9, "Please select a Google Drive folder for this client.")));
                layoutContent.AddAttribute(10, "BodyTemplate", (RenderFragment)BuildModalBody);
                // Show and Hide use the captured HxModal, so the component must have rendered once
                // before either is called.
                layoutContent.AddComponentReferenceCapture(110, value => _modal = (HxModal)value);
                layoutContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildModalBody(RenderTreeBuilder body)
        {
            body.OpenElement(11, "div");
            body.AddAttribute(12, "class", "row");
            body.AddAttribute(13, "style", "height: 500px; overflow-y: scroll;");
            body.OpenElement(14, "div");
            body.AddAttribute(15, "class", "col-md");

            body.OpenComponent<TelerikLoaderContainer>(16);
            body.AddComponentParameter(17, "Text", "Loading Google Drive folders...");
            // Follows _isLoading, which stays true while the sign-in polling loop keeps retrying.
            body.AddComponentParameter(18, "Visible", _isLoading);
            body.CloseComponent();

            body.OpenElement(20, "div");
            body.AddAttribute(21, "class", "row");
            body.AddAttribute(22, "style", "margin-top: 8px;");
            body.OpenElement(23, "div");
            body.AddAttribute(24, "class", "col-md");
            body.OpenElement(25, "div");
            // The tree is left out until drives have loaded at least once, so an authorization
            // error on the first opening leaves this area empty.
            if (_drivesViewModels != null)
            {
                body.OpenComponent<TelerikTreeView>(26);
                body.AddComponentParameter(27, "Data", (IEnumerable<object>)_drivesViewModels);
                body.AddComponentParameter(28, "OnExpand", EventCallback.Factory.Create<TreeViewExpandEventArgs>(this, OnExpand));
                body.AddComponentParameter(29, "OnItemClick", EventCallback.Factory.Create<TreeViewItemClickEventArgs>(this, OnSelect));
                body.AddAttribute(30, "TreeViewBindings", (RenderFragment)BuildTreeBindings);
                body.AddComponentReferenceCapture(84, value => _tree = (TelerikTreeView)value);
                body.CloseComponent();
            }
            // These three calls close the inner divs opened above. The next two close the col-md
            // and row that wrap the loader.
            body.CloseElement();
            body.CloseElement();
            body.CloseElement();

            body.CloseElement();
            body.CloseElement();

            body.OpenElement(86, "div");
            body.AddAttribute(87, "class", "row");
            body.AddAttribute(88, "style", "margin-top: 20px;");

            body.OpenElement(89, "div");
            body.AddAttribute(90, "class", "col-md-6");
            if (_selectedFolderName != null)
            {
                body.OpenElement(91, "span");
                body.AddAttribute(92, "class", "text-muted");
                body.AddContent(93, "Selected folder: ");
                body.AddContent(94, _selectedFolderName);
                body.CloseElement();
            }
            else
            {
                body.AddMarkupContent(95, "<span class=\"text-muted\">Select a folder from the list above</span>");
            }
            body.CloseElement();

            body.OpenElement(97, "div");
            body.AddAttribute(98, "class", "col-md-6");
            body.AddAttribute(99, "style", "text-align: right;");

            body.OpenComponent<HxButton>(100);
            body.AddComponentParameter(101, "Text", "Cancel");
            body.AddComponentParameter(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelClicked));
            body.AddComponentParameter(103, "Color", (ThemeColor?)ThemeColor.Secondary);
            body.CloseComponent();

            body.OpenComponent<HxButton>(105);
            body.AddComponentParameter(106, "Text", "Save");
            // The lambda reads _selectedFolderId at click time, so it assigns whichever folder is
            // selected at that moment.
            body.AddComponentParameter(107, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AssignFolder(_selectedFolderId)));
            body.AddComponentParameter(108, "Color", (ThemeColor?)ThemeColor.Primary);
            body.AddComponentParameter(109, "Enabled", (bool?)(_selectedFolderId != null));
            body.CloseComponent();

            body.CloseElement();
            body.CloseElement();
        }

        /// <summary>
        /// Registers one binding without a Level plus one binding for each level from 1 to 10, 11
        /// in all. Each binding shows Name and takes its children from SubItems.
        /// </summary>
        private static void BuildTreeBindings(RenderTreeBuilder bindings)
        {
            bindings.OpenComponent<TreeViewBinding>(31);
            bindings.AddComponentParameter(32, "TextField", "Name");
            bindings.AddComponentParameter(33, "ItemsField", "SubItems");
            bindings.CloseComponent();

            // Reusing sequence number 35 inside the loop works because every iteration emits the
            // same structure.
            for (var level = 1; level <= 10; level++)
            {
                bindings.OpenComponent<TreeViewBinding>(35);
                bindings.AddComponentParameter(36, "Level", (int?)level);
                bindings.AddComponentParameter(37, "TextField", "Name");
                bindings.AddComponentParameter(38, "ItemsField", "SubItems");
                bindings.CloseComponent();
            }
        }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private GoogleService GoogleService { get; set; }
        [Inject]
        private ProjectService ProjectService { get; set; }
        [Inject]
        private IHxMessengerService MessengerService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Gives the component interactive WebAssembly rendering with prerendering off. It
        /// therefore runs only in the browser, where the JS calls and drive requests are made.
        /// </summary>
        private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }


}
