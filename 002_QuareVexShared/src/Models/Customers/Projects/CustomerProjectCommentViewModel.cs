/*
 * Display model for a project comment. Its replies are nested in Replies as comments of the same
 * type, so a thread forms a tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectCommentViewModel
{
	public string Id { get; set; }

	public string ProjectId { get; set; }

	[Required(ErrorMessage = "Please enter a comment")]
	public string Comment { get; set; }

	public string CreatedByUserId { get; set; }

	public string CreatedBy { get; set; }

	public DateTime? CreatedOn { get; set; }

	/// <summary>
	/// Joins the first character of each space-separated word, so "First Middle Last" gives "FML".
	/// Repeated spaces are skipped, an empty name gives "", and a null CreatedBy gives null.
	/// </summary>
	public string CreatedByInitials => CreatedBy?.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x[0]).Aggregate("", (x, y) => x + y);

	public string ParentCommentId { get; set; }

	public List<CustomerProjectCommentViewModel> Replies { get; set; }
}
