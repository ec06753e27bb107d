/*
 * Display model for an epic in a project, holding its stories and a QuickAddStoryName field;
 * because IsActive is nullable, null means unset.
 */
using System.Collections.Generic;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectEpicViewModel
{
	public string EpicId { get; set; }
	
	public string Name { get; set; }

	public string Description { get; set; }

	public bool? IsActive { get; set; }

	public string ProjectId { get; set; }

	public string QuickAddStoryName { get; set; }
	
	public List<CustomerProjectStoryViewModel> Stories { get; set; }
}
