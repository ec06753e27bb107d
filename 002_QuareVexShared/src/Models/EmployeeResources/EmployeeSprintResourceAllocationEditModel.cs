/*
 * Form model for one block of hours that an employee's sprint resource gives to a project, and a
 * project must be selected. ResourceHoursAllocated only wraps a private field that starts at 0.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeSprintResourceAllocationEditModel
{
	private float _resourceHoursAllocated = 0;

	public string AllocationId { get; set; }
	
	public string EmployeeSprintResourceId { get; set; }
	
	[Required(ErrorMessage = "Select a project")]
	public string ProjectId { get; set; }
	
	public string ProjectName { get; set; }
	
	public float ResourceHoursAllocated
	{
		get => _resourceHoursAllocated;
		set => _resourceHoursAllocated = value;
	}

	public string Note { get; set; }
}
