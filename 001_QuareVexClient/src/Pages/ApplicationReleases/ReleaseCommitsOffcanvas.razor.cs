/*
 * Loads one release's merge status, work items and deployments into a side panel, and lets the
 * user merge into the release or into a single deployment. ShowAsync stores the release id, awaits
 * LoadDataAsync, then opens the panel. The merge handlers ask for confirmation, call
 * DevOpsService, and on success hide the panel and raise OffcanvasClosed for the parent. On
 * failure they keep the panel open and store the returned errors. The story list from the loaded
 * work items can also be copied to the clipboard.
 */
using System.Collections.Generic;
using System.Security.Claims;
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Components;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.ApplicationReleases;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Environments;
using QuareVex.Shared.Models.Users;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace QuareVex.Client.Pages.ApplicationReleases;

public partial class ReleaseCommitsOffcanvas
{
    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] protected IHxMessageBoxService MessageBox { get; set; }
    [Inject] protected DevOpsService DevOpsService { get; set; }
    [Inject] protected EnvironmentService EnvironmentService { get; set; }
    [Inject] protected ClientService ClientService { get; set; }
    [Inject] protected ApplicationReleaseService ApplicationReleaseService { get; set; }
    [Inject] protected UserService UserService { get; set; }

    [Parameter] public EventCallback OffcanvasClosed { get; set; }

    /// <summary>
    /// Filled by LoadDataAsync from GetReleaseWorkItems; CopyStoryListAsync reads its Stories.
    /// </summary>
    private ApplicationReleaseWorkItemsModel _model;
    private TelerikGrid<ApplicationReleaseCommitsGridViewModel> _grid;
    /// <summary>
    /// True from before the confirmation dialog until the merge handler ends, including when the
    /// user cancels.
    /// </summary>
    private bool _saving = false;
    /// <summary>
    /// Both set from the tuple returned by CanMergeDevelopIntoRelease: Item1 says whether the merge
    /// is allowed, Item2 gives the reason when it is not.
    /// </summary>
    private bool _canMerge = false;
    private string _cantMergeReason;

    private HxOffcanvas _editOffcanvas;

    /// <summary>
    /// Set by ShowAsync and read by ReadItems, LoadDataAsync's release merge check and
    /// MergeCommitsIntoRelease.
    /// </summary>
    private string _releaseId { get; set; }
    private ApplicationReleaseEditModel _release;

    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();

    private TelerikGrid<ProjectStory> _storiesGrid = new TelerikGrid<ProjectStory>();
    private bool _initialLoad = true;
    /// <summary>
    /// Replaced, not appended to, with the AdditionalErrors of a failed merge response.
    /// </summary>
    private List<string> _additionalErrors = new List<string>();
    private string _persistentTabId = "details";

    protected override async Task OnInitializedAsync()
    { 
    }

    /// <summary>
    /// Sends the grid's request together with the current release id, so paging and sorting are
    /// applied per release. _initialLoad is cleared after the first read.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        var filter = new ApplicationReleaseCommitsGridFilterModel
        {
            ReleaseId = _releaseId,
            DataSourceRequest = args.Request,
        };

        var result = (await ApplicationReleaseService.GetMissingCommitsGrid(filter)).ToTelerikDataClientResult(args);
        
        _initialLoad = false;
    }

    public async Task ShowAsync(string releaseId)
    {
        // Set before LoadDataAsync because its release merge check reads this field, not its
        // parameter. Clearing _release first drops the previous release while the new one loads.
        _releaseId = releaseId;
        _release = null;
        await LoadDataAsync(releaseId);

        await _editOffcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string releaseId)
    {
        // The loads run one after another: the release merge check, then work items, then the
        // release with its deployments.
        var mergeResult = await DevOpsService.CanMergeDevelopIntoRelease(_releaseId);
        _canMerge = mergeResult.Item1;
        _cantMergeReason = mergeResult.Item2;

        _model = await ApplicationReleaseService.GetReleaseWorkItems(releaseId);

        _release = await ApplicationReleaseService.GetById(releaseId);

        // Makes one CanMergeDevelopIntoDeployment request per deployment, each awaited in turn, so
        // three deployments add three calls before rendering.
        foreach (var model in _release.Deployments)
        {
            var depModel = model;
            var depMergeResult = await DevOpsService.CanMergeDevelopIntoDeployment(model.Id);
            depModel.CanMerge = depMergeResult;
        }

        // Re-renders once, after every load and check has finished.
        StateHasChanged();
    }

    private async Task MergeCommitsIntoRelease()
    {
        _saving = true;

        if (await MessageBox.ConfirmAsync("Merge Changes", "Are you sure you want to merge all these changes into the current release?"))
        {
            var result = await DevOpsService.MergeDevelopIntoRelease(_releaseId);

            if (result.HttpResponseMessage.IsSuccessStatusCode)
            {
                // Hides the panel before invoking OffcanvasClosed, so the parent reacts only after
                // a successful merge.
                await _editOffcanvas.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
            else
            {
                _additionalErrors = result.AdditionalErrors;
            }
        }

        _saving = false;
    }


    /// <summary>
    /// Same flow as MergeCommitsIntoRelease, but for one deployment; deploymentName appears only in
    /// the confirmation text.
    /// </summary>
    private async Task MergeCommitsIntoDeployment(string deploymentId, string deploymentName)
    {
        _saving = true;

        if (await MessageBox.ConfirmAsync("Merge Changes", $"Are you sure you want to merge changes into {deploymentName}?"))
        {
            var result = await DevOpsService.MergeDevelopIntoDeployment(deploymentId);

            if (result.HttpResponseMessage.IsSuccessStatusCode)
            {
                
                await _editOffcanvas.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
            else
            {
                _additionalErrors = result.AdditionalErrors;
            }
        }

        _saving = false;
    }

    private async Task CopyStoryListAsync()
    {
        var stories = "";

        // Each story becomes one line ending in a newline: stories 12 "Login" and 15 "Logout" give
        // "12 - Login\n15 - Logout\n". An empty list yields an empty string.
        foreach (var story in _model.Stories)
        {
            stories += $"{story.StoryNumber} - {story.Name}\n";
        }

        // Writes through the browser Clipboard API by JS interop; the information message is added
        // only after this call returns.
        await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", stories);

        MessengerService.AddInformation("Items copied to clipboard");
    }
}
