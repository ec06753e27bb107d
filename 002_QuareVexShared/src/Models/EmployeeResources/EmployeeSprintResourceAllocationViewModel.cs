/*
 * Display counterpart of the allocation form, with the same fields but no validation; the sprint
 * resource view model sums these hours.
 */
namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeSprintResourceAllocationViewModel
{
	private float _resourceHoursAllocated = 0;

	public string AllocationId { get; set; }
	
	public string EmployeeSprintResourceId { get; set; }
	
	public string ProjectId { get; set; }
	
	public string ProjectName { get; set; }
	
	public float ResourceHoursAllocated
	{
		get => _resourceHoursAllocated;
		set => _resourceHoursAllocated = value;
	}

	public string Note { get; set; }
}
