/*
 * Form model for adding or editing a project comment; Comment is required, and ParentCommentId can
 * point at another comment's Id.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectCommentEditModel
{
	public string CommentId { get; set; }

	[Required(ErrorMessage = "Please enter a comment")]
	public string Comment { get; set; }
	
	public string ProjectId { get; set; }

	public string ParentCommentId { get; set; }
}
