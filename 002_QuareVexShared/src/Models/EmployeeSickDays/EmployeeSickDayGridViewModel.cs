/*
 * One sick-day row for a grid: the employee, the date, a note, and who recorded it, by id and
 * name.
 */
using System;

namespace QuareVex.Shared.Models.EmployeeSickDays;

public class EmployeeSickDayGridViewModel
{
	public string Id { get; set; }

	public string EmployeeName { get; set; }

	public string CompanyEmployeeId { get; set; }

	public DateTime? SickDayDate { get; set; }

	public string Note { get; set; }

	public string RecordedById { get; set; }

	public string RecordedByName { get; set; }
}
