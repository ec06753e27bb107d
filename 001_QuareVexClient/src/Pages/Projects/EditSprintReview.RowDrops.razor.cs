using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.SprintReviews;
using System.Net;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Ticket = QuareVex.Shared.Entities.Ticket;

namespace QuareVex.Client.Pages.Projects;

public partial class EditSprintReview
{
    private async Task SaveDetails()
    {
        // Each list's order is taken from the current in-memory collection order. Every drop
        // handler must therefore reorder the collection before calling this method, or the old
        // order is saved.
        var saveModel = new SprintReviewAddEditModel
        {
            SprintId = _model.SprintId,
            StatusId = _model.StatusId,
            Id = _model.Id,
            SelectedStoryIds = _selectedStoryIds,
            StoryIdsInOrder = _model.Stories.Select(m => m.EpicStoryId).ToList(),
            SelectedTaskIds = _selectedTaskIds,
            TaskIdsInOrder = _model.Tasks.Select(m => m.Id).ToList(),
            SelectedTicketIds = _selectedTicketIds,
            TicketIdsInOrder = _model.Tickets.Select(m => m.Id).ToList(),
            SelectedFeedbackIds = _selectedFeedbackItemIds,
            FeedbackIdsInOrder = _model.FeedbackItems.Select(m => m.Id).ToList(),
        };
        var result = await SprintReviewService.UpdateSprintReview(saveModel);
        // Only a 200 response counts as success. Any other status leaves the local reordering in
        // place without reloading it.
        if (result.StatusCode is HttpStatusCode.OK)
        {
            // The reload replaces the local collections with server data, so a failed save below
            // is not reflected in the grid until the next load.
            MessengerService.AddInformation("Details saved successfully");
            // Await necessary for changes to be immediately applied to grid
            await LoadSprintReview();
        }
        else
        {
            MessengerService.AddError("Error saving details");
        }
    }

    public async Task SprintReviewDeleted()
    {
        // The route is built from the review's client and project ids, so those ids must already
        // be loaded when the delete completes.
        NavigationManager.NavigateTo("/projects/client/" + _model.ClientId + "/project/" + _model.ProjectId + "/sprintreviews");
    }


    /// <summary>
    /// This handler handles drops started from the current sprint grid. A drop on any other grid is
    /// ignored.
    /// </summary>
    private async Task OnRowDropCurrentSprintHandler(GridRowDropEventArgs<ProjectStoryEditModel> args)
    {
        // The grid in which the drop occured
        if (args.DestinationGrid == _storiesGrid)
        {
            // Remove it from the Stories Collection
            _model.Stories.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Stories.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Add the dropped item to the Stories Collection
            _model.Stories.Insert(destinationItemIndex, args.Item);

            // Removing the item first and then looking up the destination index keeps the index
            // correct whether the row moves up or down. For example, dragging A after C in A,B,C,D
            // leaves B,C,D, where C is at 1; After makes it 2, giving B,C,A,D.
            await SaveDetails();
        }
        // A story dropped on the next-sprint grid stays in _model.Stories but is reassigned to
        // NextSprintId, which is what moves it between the two lists.
        if (args.DestinationGrid == _storiesNextSprintGrid)
        {
            // Remove it from the Stories Collection
            _model.Stories.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Stories.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Logic for completed
            var story = await ProjectService.GetStoryEditModelById(args.Item.EpicStoryId);

            // Only stories in this one status also get their completed sprint moved. Both the grid
            // row and the fetched story are updated so the row shows the same values the service
            // stores.
            if (story.StatusId == "71bebeca-09d4-4743-aa7c-ed87447049d0")
            {
                args.Item.CompletedSprintId = _model.NextSprintId;
                story.CompletedSprintId = _model.NextSprintId;
            }

            // The story is fetched fresh from the service rather than built from the grid row, so
            // fields the row does not carry are sent back unchanged.
            story.SprintId = _model.NextSprintId;
            args.Item.SprintName = _model.NextSprintName;
            args.Item.SprintId = _model.NextSprintId;
            // The story is saved with its new sprint before the review order is saved, so the
            // review save below sees the story already in the next sprint.
            await ProjectService.UpdateProjectStory(story);

            _model.Stories.Insert(destinationItemIndex, args.Item);
            await SaveDetails();
        }
    }
    /// <summary>
    /// This handler handles drops started from the next-sprint grid. It mirrors the current-sprint
    /// handler with the two sprints swapped.
    /// </summary>
    private async Task OnRowDropNextSprintHandler(GridRowDropEventArgs<ProjectStoryEditModel> args)
    {
        // The grid in which the drop occured
        if (args.DestinationGrid == _storiesNextSprintGrid)
        {
            // Remove it from the Stories Collection
            _model.Stories.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Stories.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Add the dropped item to the Stories Collection
            _model.Stories.Insert(destinationItemIndex, args.Item);

            await SaveDetails();
        }
        // This is the reverse of the next-sprint move: the story and its completed sprint are
        // reassigned to the review's own sprint.
        if (args.DestinationGrid == _storiesGrid)
        {
            // Remove it from the Stories Collection
            _model.Stories.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Stories.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Logic for completed
            var story = await ProjectService.GetStoryEditModelById(args.Item.EpicStoryId);

            // Logic for completed
            if (story.StatusId == "71bebeca-09d4-4743-aa7c-ed87447049d0")
            {
                args.Item.CompletedSprintId = _model.SprintId;
                story.CompletedSprintId = _model.SprintId;
            }

            story.SprintId = _model.SprintId;
            args.Item.SprintName = _model.SprintName;
            args.Item.SprintId = _model.SprintId;
            await ProjectService.UpdateProjectStory(story);
            story.SprintId = _model.SprintId;

            _model.Stories.Insert(destinationItemIndex, args.Item);
            await SaveDetails();
        }
    }

    /// <summary>
    /// Tickets can only be reordered within their own grid. Drops elsewhere do nothing and save
    /// nothing.
    /// </summary>
    private async Task OnRowDropTicketsHandler(GridRowDropEventArgs<Ticket> args)
    {
        if (args.DestinationGrid == _ticketsGrid)
        {
            // Remove it from the Tickets Collection
            _model.Tickets.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Tickets.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Add the dropped item to the Tickets Collection
            _model.Tickets.Insert(destinationItemIndex, args.Item);
            await SaveDetails();
        }
    }

    /// <summary>
    /// Tasks can only be reordered within their own grid, and each drop triggers a full save and
    /// reload.
    /// </summary>
    private async Task OnRowDropTasksHandler(GridRowDropEventArgs<EmployeeTask> args)
    {
        if (args.DestinationGrid == _tasksGrid)
        {
            // Remove it from the Tasks Collection
            _model.Tasks.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.Tasks.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Add the dropped item to the Tasks Collection
            _model.Tasks.Insert(destinationItemIndex, args.Item);
            await SaveDetails();
        }
    }

    /// <summary>
    /// Feedback items can only be reordered within their own grid, and each drop triggers a full
    /// save and reload.
    /// </summary>
    private async Task OnRowDropFeedbackHandler(GridRowDropEventArgs<SprintReviewFeedbackItem> args)
    {
        if (args.DestinationGrid == _feedbackGrid)
        {
            // Remove it from the Feedback Collection
            _model.FeedbackItems.Remove(args.Item);

            // Figure out the destination position in the grid
            var destinationItemIndex = _model.FeedbackItems.IndexOf(args.DestinationItem);

            // If dropping below (rather than on top) of the destination row, increment the destination index by 1
            if (args.DropPosition == GridRowDropPosition.After)
            {
                destinationItemIndex++;
            }

            // Add the dropped item to the Feedback Collection
            _model.FeedbackItems.Insert(destinationItemIndex, args.Item);
            await SaveDetails();
        }
    }
}
