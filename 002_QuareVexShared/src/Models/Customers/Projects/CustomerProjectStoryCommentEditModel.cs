/*
 * Form model for adding or editing a comment on a story; it has the same shape as the project
 * comment form but is keyed by StoryId.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectStoryCommentEditModel
{
	public string CommentId { get; set; }

	[Required(ErrorMessage = "Please enter a comment")]
	public string Comment { get; set; }
	
	public string StoryId { get; set; }

	public string ParentCommentId { get; set; }
}
