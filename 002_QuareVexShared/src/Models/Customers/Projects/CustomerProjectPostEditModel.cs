/*
 * Form model for a project post. Title, Body and ProjectId must be filled, while EpicId, StoryId
 * and TicketId may tie the post more narrowly. Two lists hold the client and company user ids
 * assigned to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectPostEditModel
{
	public DateTime? DateCreatedUtc { get; set; }
	
	public string Id { get; set; }
	
	[Required(ErrorMessage = "Title is required")]
	public string Title { get; set; }

	[Required(ErrorMessage = "Body is required")]
	public string Body { get; set; }

	[Required(ErrorMessage = "Project is required")]
	public string ProjectId { get; set; }

	public string EpicId { get; set; }

	public string StoryId { get; set; }

	public string TicketId { get; set; }

	public string CreatedById { get; set; }

	public string CreatedByName { get; set; }

	public List<string> AssignedClientUserIds { get; set; }

	public List<string> AssignedCompanyUserIds { get; set; }

	/// <summary>
	/// Both notification flags start true, so a freshly created model opts in to both unless the
	/// form clears them.
	/// </summary>
	public bool SlackCompanyUsers { get; set; } = true;

	public bool EmailClientUsers { get; set; } = true;

	public ProjectPostStatus Status { get; set; }
	
	public long PostNumber { get; set; }
}
