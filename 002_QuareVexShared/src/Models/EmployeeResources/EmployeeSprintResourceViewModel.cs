/*
 * Display model for an employee's hours in one sprint that derives both of its totals from its
 * allocation list.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeSprintResourceViewModel
{
	public string ResourceId { get; set; }
	
	public string EmployeeId { get; set; }
	
	public string EmployeeName { get; set; }
	
	public string AppUserId { get; set; }
	
	public string SprintId { get; set; }

	public string SprintName { get; set; }

	public float ResourceHoursAvailable { get; set; }

	/// <summary>
	/// With 40 available hours and allocations of 10 and 15, allocated is 25 and this gives 15; it
	/// goes negative when allocations exceed availability.
	/// </summary>
	public float CalculatedHoursAvailable => ResourceHoursAvailable - ResourceHoursAllocated;
	
	/// <summary>
	/// An empty list sums to 0, but setting ResourceAllocations to null makes this throw.
	/// </summary>
	public float ResourceHoursAllocated => ResourceAllocations.Sum(x => x.ResourceHoursAllocated);
	
	public ICollection<EmployeeSprintResourceAllocationViewModel> ResourceAllocations { get; set; } = new List<EmployeeSprintResourceAllocationViewModel>();
}
