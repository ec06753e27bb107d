/*
 * Holds the logic behind one story card on a storyboard. OnInitializedAsync reads the cascaded
 * auth state once to get the user id and the edit permission, picks the due-date colour and builds
 * the context menu. Assigning and starring call ProjectService and change the local StoryModel
 * only after an HTTP 200, so a failed call leaves the card as it was. A right-click stores the
 * clicked story in _selectedStoryModel before the menu opens, and RightClickStory reads it back
 * when a menu item is chosen.
 */
namespace QuareVex.Client.Components.Storyboard;
#nullable disable
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Storyboard;

using Telerik.SvgIcons;
using Telerik.Blazor.Components;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Extensions;
using QuareVex.Client.Services;
using QuareVex.Client.Modals;
using System.Net;

public partial class StoryboardStoryComponent
{
    private AuthenticationState _state;
    private IEnumerable<DropdownItem> _users;
    private string _dueDateClass = "text-body";
    private TicketEditOffcanvas _ticketEditOffcanvas;

    private bool _showActions;
    private bool _canEdit;
    private bool _showAssign;
    private ProjectStoryEditModel _selectedStoryModel;
    private string _currentSprintId;
    private string _userId;

    [Parameter]
    public ProjectStoryEditModel StoryModel { get; set; }

    [Parameter]
    public StoryboardFilterModel FilterModel { get; set; }

    [Parameter]
    public EventCallback<string> OnEditClick { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }


    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private ClipboardService ClipboardService { get; set; }

    [CascadingParameter]
    Task<AuthenticationState> AuthState { get; set; }

    private TelerikContextMenu<ContextMenuItem> TheContextMenu { get; set; }

    public List<ContextMenuItem> MenuItems { get; set; }

    protected override async Task OnInitializedAsync()
    {
        _state = await AuthState;
        _userId = _state.User.GetId();
        // True only when the user holds a "Permission" claim with the story-edit value; it is read
        // once here and not refreshed later.
        _canEdit = _state.User.Claims.HasClaimAnyValue("Permission", "Permissions.ProjectStories.Edit");


        // The class is worked out once, against local time: a due date in the past gives
        // text-danger, and one within the next three days gives text-primary. Any later date keeps
        // text-body. For example, a date that was yesterday is danger, one due tomorrow is primary
        // and one in five days is body. A due date changed after init is not recoloured.
        if (StoryModel.DueDate.HasValue)
        {
            if (StoryModel.DueDate.Value < DateTime.Now)
            {
                _dueDateClass = "text-danger";
            }
            else if (StoryModel.DueDate.Value < DateTime.Now.AddDays(3))
            {
                _dueDateClass = "text-primary";
            }
        }


        // The CommandName here must match the string that RightClickStory compares against, or the
        // click does nothing.
        MenuItems = new List<ContextMenuItem>
        {
            new ContextMenuItem
            {
                Text = "Copy Story Id",
                Icon = SvgIcon.Copy,
                CommandName = "copyStoryId"
            }

        };

        StateHasChanged();
    }

    private async Task OnAssignedUserChanged(string selectedId)
    {
        // Only an OK status writes the new assignee into StoryModel. Any other status shows an
        // error and leaves the old AssignedToId in place.
        var result = await ProjectService.AssignStoryToUser(StoryModel.EpicStoryId, selectedId);

        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Story assigned successfully");

            StoryModel.AssignedToId = selectedId;
        }
        else
        {
            MessengerService.AddError("Error assigning story");
        }
    }

    private async Task OnStarClick()
    {
        // The flipped value is computed first but applied only if the server returns OK. A failed
        // call is silently ignored and the star stays unchanged.
        var newStarredState = !StoryModel.IsStarred;

        var result = await ProjectService.UpdateStoryIsStarred(StoryModel.EpicStoryId, newStarredState);

        if (result.StatusCode == HttpStatusCode.OK)
        {
            StoryModel.IsStarred = newStarredState;
        }
    }

    private void OnAssignClick()
    {
        _showAssign = !_showAssign;
    }

    private async Task ShowStoryContextMenu(MouseEventArgs e, ProjectStoryEditModel storyModel)
    {

        // This must be set before ShowAsync, because RightClickStory runs later from the menu and
        // reads this field rather than a parameter.
        _selectedStoryModel = storyModel;

        await TheContextMenu.ShowAsync(e.ClientX, e.ClientY);
    }

    private async Task RightClickStory(ContextMenuItem clickedItem)
    {
        if (!string.IsNullOrEmpty(clickedItem.CommandName))
        {
            if (clickedItem.CommandName == "copyStoryId")
            {
                // This is null if the menu was never opened through ShowStoryContextMenu, and then
                // nothing is copied.
                if (_selectedStoryModel != null)
                {
                    await ClipboardService.WriteTextAsync("Story:" + _selectedStoryModel.StoryNumber);
                }
            }
        }
    }

}
