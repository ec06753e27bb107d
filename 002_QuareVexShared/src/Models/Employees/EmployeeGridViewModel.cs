/*
 * One employee row for a grid, built from the Employee entity by FromEntity.
 */
using System;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Employees;

public class EmployeeGridViewModel
{
	public string Id { get; set; }

	public string FirstName { get; set; }

	public string LastName { get; set; }

	public string Email { get; set; }

	public string Phone { get; set; }

	public string Title { get; set; }

	public string Department { get; set; }

	public string MiddleName { get; set; }

	public string GoogleDriveFolderId { get; set; }

	public DateTime? DateOfBirth { get; set; }

	public DateTime? DateHired { get; set; }

	public string AppUserId { get; set; }

	/// <summary>
	/// SickDaysYTD, PaidSickDaysPerYear and PtoYearToDate are not set by FromEntity and stay null
	/// until the caller fills them.
	/// </summary>
	public int? SickDaysYTD { get; set; }

	public int? PaidSickDaysPerYear { get; set; }

	public double? PtoYearToDate { get; set; }

	public decimal? CostPerSprint { get; set; }

	/// <summary>
	/// Copies the entity's own fields and maps UserId to AppUserId; a null employee throws
	/// NullReferenceException.
	/// </summary>
	public static EmployeeGridViewModel FromEntity(Employee employee) =>
		new EmployeeGridViewModel()
		{
			Id = employee.Id,
			FirstName = employee.FirstName,
			LastName = employee.LastName,
			Email = employee.Email,
			Phone = employee.Phone,
			Title = employee.Title,
			Department = employee.Department,
			MiddleName = employee.MiddleName,
			GoogleDriveFolderId = employee.GoogleDriveFolderId,
			DateOfBirth = employee.DateOfBirth,
			DateHired = employee.DateHired,
			AppUserId = employee.UserId,
			CostPerSprint = employee.CostPerSprint
		};
}
