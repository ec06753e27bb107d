/*
 * Display model for a file attached to a story; it mirrors the project file model but is keyed by
 * StoryId.
 */
using System;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectStoryFileViewModel
{
	public string Id { get; set; }

	public string Name { get; set; }

	public long? FileSize { get; set; }

	public DateTime? CreatedDate { get; set; }

	public string AddedById { get; set; }

	public string AddedByName { get; set; }

	public string StoryId { get; set; }
}
