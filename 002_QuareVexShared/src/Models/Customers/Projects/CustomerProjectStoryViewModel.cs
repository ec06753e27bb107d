/*
 * Display model for a story within an epic, whose card border colour is picked from its
 * PriorityId.
 */
using System;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectStoryViewModel
{
	public string StoryId { get; set; }

	public string EpicId { get; set; }
	
	public string Name { get; set; }

	public string Description { get; set; }

	public bool? IsActive { get; set; }

	public string ProjectId { get; set; }
	
	public string PriorityId { get; set; }
	
	public string CreatedByName { get; set; }

	/// <summary>
	/// Order starts at 0 rather than null for a new instance.
	/// </summary>
	public int? Order { get; set; } = 0;
	
	public DateTime? DateCreatedUtc { get; set; }

	/// <summary>
	/// Each of the four listed PriorityId values maps to its own half-transparent colour; any other
	/// id, including null, falls through to the last entry.
	/// </summary>
	public string BorderColor 
	{
		get => PriorityId switch
		{
			"7d184365-e7bf-4bef-beff-0cdab31cf75a" => "rgba(179, 217, 169, .5)",
			"fdbda005-e4e1-4ff1-b4aa-1d68d290d2bd" => "rgba(216, 217, 154, .5)",
			"f6eacf4a-5d27-4aba-9d64-473869c0c469" => "rgba(217, 161, 82, .5)",
			"403c824e-a2b3-4df6-9568-84dc85a593f4" => "rgba(217, 65, 46, .5)",
			_ => "rgba(158, 155, 155, .5)",
		}; 
	}
}
