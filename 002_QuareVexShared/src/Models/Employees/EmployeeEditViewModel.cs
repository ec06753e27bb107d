/*
 * Form model for creating or editing an employee, with mappings to and from the Employee entity.
 * ToEntity copies each field straight across and FromEntity does the reverse, so a round trip
 * keeps every field listed here. AppUserId is the only field renamed, mapping to and from UserId.
 * Validation attributes make the names, email, birth date and hire date required, but neither
 * mapping checks them.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;
using System;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Employees;

public class EmployeeEditViewModel
{
       public string Id { get; set; } // Employee id

       [Required(ErrorMessage = "First name is required")]
       public string FirstName { get; set; }

       [Required(ErrorMessage = "Last name is required")]
       public string LastName { get; set; }

	   [Required(ErrorMessage ="Email is required")]
	   [EmailAddress]
	   public string Email { get; set; }
       
       public string Phone { get; set; }

       public string Title { get; set; }

	   public string AppUserId { get; set; }

	   public string Department { get; set; }

	   public string MiddleName { get; set; }

	   public string Address { get; set; }

	   public string Address2 { get; set; }

	   public string City { get; set; }

	   public string State { get; set; }

	   public string Zip { get; set; }

	   [Required(ErrorMessage = "Date of birth is required")]
	   public DateTime? DateOfBirth { get; set; }

	   [Required(ErrorMessage = "Date hired is required")]
	   public DateTime? DateHired { get; set; }

	   public string GoogleDriveFolderId { get; set; }

	   public bool IsActive { get; set; }

	   /// <summary>
	   /// Starts at 0 rather than null, so a new employee carries 0 into the entity unless the form
	   /// sets it.
	   /// </summary>
	   public int? PaidSickDaysPerYear { get; set; } = 0;

	   public decimal? CostPerSprint { get; set; }

	   /// <summary>
	   /// Builds a new Employee on each call; required fields can still be null here if validation
	   /// did not run first.
	   /// </summary>
	   public Employee ToEntity() => 
		   new Employee()
		   {
			   Id = Id,
			   FirstName = FirstName,
			   LastName = LastName,
			   Email = Email,
			   Phone = Phone,
			   Title = Title,
			   UserId = AppUserId,
			   Department = Department,
			   MiddleName = MiddleName,
			   Address = Address,
			   Address2 = Address2,
			   City = City,
			   State = State,
			   Zip = Zip,
			   DateOfBirth = DateOfBirth,
			   DateHired = DateHired,
			   GoogleDriveFolderId = GoogleDriveFolderId,
			   IsActive = IsActive,
			   PaidSickDaysPerYear = PaidSickDaysPerYear,
			   CostPerSprint = CostPerSprint,
			   
		   };

	   /// <summary>
	   /// A null employee throws NullReferenceException on the first property read.
	   /// </summary>
	   public static EmployeeEditViewModel FromEntity(Employee employee) =>
			new EmployeeEditViewModel()
			{
				Id = employee.Id,
				FirstName = employee.FirstName,
				LastName = employee.LastName,
				Email = employee.Email,
				Phone = employee.Phone,
				Title = employee.Title,
				AppUserId = employee.UserId,
				Department = employee.Department,
				MiddleName = employee.MiddleName,
				Address = employee.Address,
				Address2 = employee.Address2,
				City = employee.City,
				State = employee.State,
				Zip = employee.Zip,
				DateOfBirth = employee.DateOfBirth,
				DateHired = employee.DateHired,
				GoogleDriveFolderId = employee.GoogleDriveFolderId,
				IsActive = employee.IsActive,
				PaidSickDaysPerYear = employee.PaidSickDaysPerYear,
				CostPerSprint = employee.CostPerSprint
			   
		   };
}
