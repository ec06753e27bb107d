using System.Collections.Generic;

namespace QuareVex.Shared.Models.Employees;

/// <summary>
/// List of employee ids to restrict a query to.
/// </summary>
public class EmployeeFilterModel
{
	public List<string> EmployeeIds { get; set; }
}
