/*
 * Shows one project story and lets the user star it, assign it to a user or a sprint, or ask the
 * parent to delete it. On initialization it turns permission claims from the cascaded
 * authentication state into three flags. On each parameter set it keeps the story model in a
 * private field and picks a text class for the due date. The star and assignment handlers call
 * ProjectService and change the local model only after an OK response. Delete is passed to the
 * parent through OnDeleteClick.
 */
using System.Linq.Expressions;
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Client.Components.Projects;

public partial class ProjectStoryComponent : ComponentBase
{
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private UserService UserService { get; set; } = null!;
    [Inject] private ProjectService ProjectService { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    [CascadingParameter] private Task<AuthenticationState>? AuthState { get; set; }
    private TicketEditOffcanvas _ticketEditOffcanvas = null!;
    [Parameter] public ProjectStoryEditModel StoryModel { get; set; } = null!;
    [Parameter] public IEnumerable<DropdownItem> Users { get; set; } = null!;
    [Parameter] public IEnumerable<DropdownItem> Sprints { get; set; } = null!;
    [Parameter] public string? StoryId { get; set; }
    [Parameter] public EventCallback<string> OnEditClick { get; set; }
    [Parameter] public EventCallback<string> OnDeleteClick { get; set; }
    private ProjectStoryEditModel? _storyModel { get; set; }
    private bool _canDelete = false;
    private bool _canEdit = false;
    private bool _canAssign = false;
    private string _dueDateClass = "text-body";
    
    protected override async Task OnInitializedAsync()
    {
        // The cascaded task is awaited with a null-forgiving operator, so the component must
        // receive an authentication state cascade; awaiting a null task throws.
        var authState = await AuthState!;
        // Each flag is tested separately against a single Permission claim value.
        _canDelete = authState.User.Claims.HasClaimAnyValue("Permission",
            new[] { "Permissions.ProjectStories.DeleteAny" });
        _canEdit = authState.User.Claims.HasClaimAnyValue("Permission",
            new[] { "Permissions.ProjectStories.Edit" });
        _canAssign = authState.User.Claims.HasClaimAnyValue("Permission",
            new[] { "Permissions.ProjectStories.Assign" });
        StateHasChanged();
    }

    protected override async Task OnParametersSetAsync()
    {
        // The field refers to the same model object as the parameter, so the handlers' changes are
        // also visible through the parent's reference.
        _storyModel = StoryModel;
        
        // Past due gives text-danger, and due within three days gives text-primary; for example,
        // if now is day 10, a due date of day 12 gives text-primary. Any other date leaves the
        // class as it was.
        if (_storyModel.DueDate.HasValue && _storyModel.DueDate.Value < DateTime.Now)
        {
            _dueDateClass = "text-danger";
        }
        else if (_storyModel.DueDate.HasValue && _storyModel.DueDate.Value < DateTime.Now.AddDays(3))
        {
            _dueDateClass = "text-primary";
        }
        StateHasChanged();
    }

    private async Task OnAssignedUserChanged(string selectedId)
    {
        // A non-OK status leaves the model and the picker unchanged and only shows an error.
        var response = await ProjectService.AssignStoryToUser(_storyModel!.EpicStoryId!, selectedId);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error assigning story");
        }
        else
        {
            _storyModel!.AssignedToId = selectedId;
            // The name is looked up by Value in Users, so selectedId must be in that list or
            // dereferencing the null result throws.
            _storyModel.AssignedToName = Users.FirstOrDefault(m => m.Value == selectedId)!.Name;
            // Closes the user picker after a successful assignment.
            _showAssign = false;
            MessengerService.AddInformation("Story assigned successfully");
        }
    }
    
    private async Task OnAssignedSprintChanged(string selectedId)
    {
        var response = await ProjectService.AssignStoryToSprint(_storyModel!.EpicStoryId!, selectedId);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error assigning story to sprint");
        }
        else
        {
            _storyModel!.SprintId = selectedId;
            // Same lookup rule as for users: selectedId must appear in Sprints.
            _storyModel.SprintName = Sprints.FirstOrDefault(m => m.Value == selectedId)!.Name;
            _showAssignToSprint = false;
            MessengerService.AddInformation("Story assigned to sprint successfully");
        }
    }

    private async Task OnStarClick()
    {
        // The new value is computed first, so the model changes only after the server confirms it;
        // a failed call is silent.
        var newStarredState = !_storyModel!.IsStarred;
        
        var response = await ProjectService.UpdateStoryIsStarred(_storyModel.EpicStoryId!, newStarredState);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            _storyModel.IsStarred = newStarredState;
        }
    }

    private async Task DeleteStory()
    {
        // With no story id, the parent is not notified.
        if (_storyModel!.EpicStoryId != null)
        {
            await OnDeleteClick.InvokeAsync(_storyModel.EpicStoryId);
        }
    }

    /// <summary>
    /// These visibility flags are toggled by the click handlers and cleared after a successful
    /// assignment.
    /// </summary>
    private bool _showAssign;
    private bool _showAssignToSprint;

    private void OnAssignClick()
    {
        _showAssign = !_showAssign;
    }
    
    private void OnAssignToSprintClick()
    {
        _showAssignToSprint = !_showAssignToSprint;
    }
}
