/*
 * Drives an offcanvas form for creating, editing or replying to a project comment. AddEditAsync
 * resets its state and loads the model through LoadDataAsync before it opens the panel, so the
 * form never shows the previous comment. Save uses IsNew to choose between create and update. On
 * an OK status it closes the panel and raises OffcanvasClosed; otherwise it collects the server's
 * validation messages into _additionalErrors for display.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Customer;
using Microsoft.AspNetCore.Components;
using Havit.Blazor.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Utilities;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Shared.Models.Customers.Projects;

namespace QuareVex.Client.Pages.Customer.Projects;
public partial class ProjectCommentEditOffcanvas
{
    [Inject] private CustomerProjectService CustomerProjectService { get; set; }
    [Inject] private UtilitiesService UtilitiesService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    HxOffcanvas _editOffcanvas;
    /// <summary>
    /// Holds messages from a failed save. It is cleared only when AddEditAsync opens the panel
    /// again, so repeated failed saves keep adding to it.
    /// </summary>
    private List<string> _additionalErrors = new();


    private CustomerProjectCommentEditModel _commentModel;

    /// <summary>
    /// Holds the comment being replied to, and stays null unless a parentCommentId is given.
    /// </summary>
    private CustomerProjectCommentEditModel _parentCommentViewModel;

    private bool IsNew = false;

    private string Title => IsNew ? "New Comment" : "Edit Comment"; 

    [Parameter] public EventCallback OffcanvasClosed { get; set; }

    public async Task AddEditAsync(string projectId, string commentId = null, string parentCommentId = null)
    {
        _additionalErrors.Clear();

        _parentCommentViewModel = null;
        _commentModel = null;

        await LoadDataAsync(projectId, commentId, parentCommentId);

        await _editOffcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string projectId, string commentId = null, string parentCommentId = null)
    {
        // A missing commentId means create. For example, AddEditAsync(projectId, null, parentId)
        // builds a new reply whose Save calls CreateProjectComment.
        IsNew = commentId == null;

        if(commentId != null)
        {
            // Load existing
            var comment = await CustomerProjectService.GetProjectCommentById(commentId);

            // If the lookup returns null, a blank model carrying the project and parent ids is
            // used, while IsNew stays false.
            if(comment == null)
            {
                comment = new CustomerProjectCommentEditModel();
                comment.ProjectId = projectId;
                comment.ParentCommentId = parentCommentId;
            }

            _commentModel = comment;
        }
        else
        {
            // New model
            _commentModel = new CustomerProjectCommentEditModel()
            {
                ProjectId = projectId,
                ParentCommentId = parentCommentId
            };
        }

        if(parentCommentId != null) {
            // Parent comment view model
            var parentComment = await CustomerProjectService.GetProjectCommentById(parentCommentId);

            _parentCommentViewModel = parentComment;
        }

        // Re-renders so the form shows the loaded model before the offcanvas opens.
        StateHasChanged();
    }

    async Task Save()
    {
        if(_commentModel == null)
            return;

        var result = IsNew ? await CustomerProjectService.CreateProjectComment(_commentModel) : await CustomerProjectService.UpdateProjectComment(_commentModel);

        if (result.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _editOffcanvas.HideAsync();

            await OffcanvasClosed.InvokeAsync();

            MessengerService.AddInformation(IsNew ? "Comment added successfully" : "Comment updated successfully");
        }
        else
        {
            // The error body is read as a map from field names to message lists, and all the
            // messages are merged into one list without their keys.
            Dictionary<string, List<string>>? errors = null;
            try
            {
                errors = await result.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (Exception)
            {
                // If the body cannot be read as that dictionary, a single generic error is shown
                // instead.
                MessengerService.AddError(IsNew ? "Unable to add comment" : "Unable to update comment");
            }

            if(errors != null)
            {
                foreach(var error in errors)
                {
                    _additionalErrors.AddRange(error.Value);
                }
            }
        }
    }
}
