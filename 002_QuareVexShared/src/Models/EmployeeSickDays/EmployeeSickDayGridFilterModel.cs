/*
 * Grid filter for sick days by text, employee and date; unlike the ticket filter, its
 * DataSourceRequest starts null.
 */
using System;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.EmployeeSickDays;

public class EmployeeSickDayGridFilterModel
{
	public string SearchText { get; set; }

	public bool ShowInactive { get; set; }

	public string CompanyEmployeeId { get; set; }

	public DateTime? DateOfSickDay { get; set; }

	public DataSourceRequest DataSourceRequest { get; set; }
}
