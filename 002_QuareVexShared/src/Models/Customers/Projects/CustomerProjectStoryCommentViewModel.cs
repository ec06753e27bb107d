/*
 * Display model for a story comment. Replies nests further comments of the same type, so a thread
 * forms a tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectStoryCommentViewModel
{
	public string Id { get; set; }

	public string StoryId { get; set; }

	[Required(ErrorMessage = "Please enter a comment")]
	public string Comment { get; set; }

	public string CreatedByUserId { get; set; }

	public string CreatedBy { get; set; }

	public DateTime? CreatedOn { get; set; }

	/// <summary>
	/// Joins each space-separated word's first character, so "First Middle Last" becomes "FML". An
	/// empty name gives "" and a null CreatedBy gives null.
	/// </summary>
	public string CreatedByInitials => CreatedBy?.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x[0]).Aggregate("", (x, y) => x + y);

	public string ParentCommentId { get; set; }

	public List<CustomerProjectStoryCommentViewModel> Replies { get; set; }
}
