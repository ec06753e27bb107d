/*
 * Form model for an employee's hours in one sprint; its allocations list starts empty rather than
 * null. Here ResourceHoursAllocated is a plain stored value and is not summed from the
 * allocations.
 */
using System.Collections.Generic;

namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeSprintResourceEditModel
{
	public string ResourceId { get; set; }
	
	public string EmployeeId { get; set; }
	
	public string EmployeeName { get; set; }
	
	public string AppUserId { get; set; }
	
	public string SprintId { get; set; }

	public string SprintName { get; set; }

	public float ResourceHoursAvailable { get; set; }
	
	public float ResourceHoursAllocated { get; set; }
	
	public ICollection<EmployeeSprintResourceAllocationEditModel> ResourceAllocations { get; set; } = new List<EmployeeSprintResourceAllocationEditModel>();
}
