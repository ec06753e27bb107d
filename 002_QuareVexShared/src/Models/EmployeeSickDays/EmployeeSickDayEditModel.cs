/*
 * Form model for recording a sick day, which requires both an employee and a date (a null date
 * fails validation). SendEmployeeEmail starts true, so the flag is on unless the form clears it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.EmployeeSickDays;

public class EmployeeSickDayEditModel
{
    public string Id { get; set; }

    [Required(ErrorMessage = "Date of Sick Day is required")]
    public DateTime? DateOfSickDayUTc { get; set; }

    public string Note { get; set; }

    [Required(ErrorMessage = "Employee is required")]
    public string CompanyEmployeeId { get; set; }

    public bool SendEmployeeEmail { get; set; } = true;
}
