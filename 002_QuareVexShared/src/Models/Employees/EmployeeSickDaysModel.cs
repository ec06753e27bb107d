/*
 * Sick days taken year to date, against the yearly paid allowance, for one employee.
 */
namespace QuareVex.Shared.Models.Employees;

public class EmployeeSickDaysModel
{
	public string Id { get; set; } // CompanyEmployee Id
	public int SickDaysYTD { get; set; }

	public int PaidSickDaysPerYear { get; set; }
}
