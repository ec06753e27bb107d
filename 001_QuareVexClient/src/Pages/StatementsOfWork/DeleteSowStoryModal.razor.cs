/*
 * Confirms and performs deletion of a statement-of-work story in a modal dialog. Show records the
 * chosen story, clears earlier state, opens the modal and then loads the linked project story's
 * edit model when the story has one. DeleteSowStory sends the delete request through SowService,
 * and on success reports the deleted story's id through SowStoryDeleted and closes the modal.
 */
using System;
using System.Threading.Tasks;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.StatementsOfWork;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using Task = System.Threading.Tasks.Task;
using System.Net;

namespace QuareVex.Client.Pages.StatementsOfWork;

public partial class DeleteSowStoryModal : ComponentBase
{
    /// <summary>
    /// True while a delete request is in flight; DeleteSowStory sets and then clears it.
    /// </summary>
    private bool _isBusy = false;

    [Parameter] public EventCallback<string> SowStoryDeleted { get; set; }


    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private SowService SowService { get; set; }  
    [Inject] private StateContainer StateContainer { get; set; } 
    [Inject] private IAuthorizationService AuthService { get; set; }

    private HxModal _modal;

    private SowStoryViewModel _sowStoryViewModel = null;

    private ProjectStoryEditModel _projectStoryEditModel = null;
    private bool _deleteProjectStory = false;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    public async Task Show(SowStoryViewModel storyViewModel)
    {
        // Resetting the per-story fields keeps data from a previously shown story from carrying
        // over into this one.
        _sowStoryViewModel = storyViewModel;
        _projectStoryEditModel = null;
        _deleteProjectStory = false;

        await _modal.ShowAsync();
        // Loading runs after the modal is already visible, so the project story data fills in once
        // the fetch returns.
        await LoadData();
    }

    public async Task LoadData()
    {
        if(_sowStoryViewModel == null)
        {
            _isBusy = false;
            return; //Should not happen.
        }

        // With no linked project story the fetch is skipped and _projectStoryEditModel stays null,
        // as Show left it.
        if(_sowStoryViewModel.ProjectStoryId == null)
        {
            _isBusy = false;
            return; //No project story to delete.
        }

        _projectStoryEditModel = await ProjectService.GetStoryEditModelById(_sowStoryViewModel.ProjectStoryId);
    }



    private async Task DeleteSowStory()
    {
        _isBusy = true;

        var response = await SowService.DeleteSowStory(_sowStoryViewModel.StoryId);

        // Only status 200 counts as success; any other status shows the error message and the
        // modal stays open.
        if(response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Story deleted successfully");

            // The parent is notified with the deleted story's id before the modal closes.
            await SowStoryDeleted.InvokeAsync(_sowStoryViewModel.StoryId);
            await _modal.HideAsync();
        }
        else
        {
            MessengerService.AddError("Error deleting story");
        }

        // Reached after both success and error responses, so the busy flag clears in either case.
        _isBusy = false;
    }
}
