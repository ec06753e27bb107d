/*
 * Shows a confirmation modal for deleting one story comment. Show stores the comment id and opens
 * the modal, and DeleteComment then sends the delete request for that id. On success it awaits the
 * parent's CommentDeleted callback before posting a message, and the modal is hidden whether or
 * not the deletion worked.
 */
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;

// ReSharper disable once CheckNamespace
namespace QuareVex.Client.Pages.Storyboard;

public partial class StoryboardStoryCommentDeleteModal
{
  #region Private Properties

  #region Private Injected Properties

  [Inject] private ProjectService ProjectService { get; set; } = null!;
  [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
  [Inject] private StateContainer StateContainer { get; set; } = null!;
  [Inject] private IAuthorizationService AuthService { get; set; } = null!;
  /// <summary>
  /// Holds the id that DeleteComment sends, and Show overwrites it.
  /// </summary>
  [Parameter] public string CommentId { get; set; } = null!;
  [Parameter] public EventCallback CommentDeleted { get; set; }
  
  #endregion

  #region Private Components

  /// <summary>
  /// Both Show and DeleteComment call this without a null check, so it must be assigned before
  /// either runs.
  /// </summary>
  private HxModal _deleteModal = null!;
  #endregion
  #endregion

  #region Public Methods

  public async Task Show(string commentId)
  {
    CommentId = commentId;
    
    await _deleteModal.ShowAsync();
  }
  
  public async Task DeleteComment()
  {
    // Only null stops the request here, so an empty id is still sent.
    if( CommentId == null )
      return;
    
    // Make request to delete the comment
    HttpResponseMessage deleteCommentResponse = await ProjectService.DeleteProjectStoryComment(CommentId);

    // Handle a successful deletion
    if( deleteCommentResponse.StatusCode == HttpStatusCode.OK )
    {
      // The callback is awaited first, so the parent can refresh before the message appears.
      await CommentDeleted.InvokeAsync();
      MessengerService.AddInformation("Comment deleted successfully");
    }
    else
      MessengerService.AddInformation("Error deleting comment. Please try again or contact support.");

    // The modal stays open if the id was null or the request threw.
    await _deleteModal.HideAsync();
  }

  #endregion
}
