/*
 * Edit form for a sprint's financials: sprint, status, billable hours, payroll, overhead and
 * per-hour employee cost, with total cost computed from them.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Sprints;

public class SprintFinancialEditModel {
    public string Id { get; set; }

    [Required(ErrorMessage = "Sprint is required")]
    public string SprintId { get; set; }

    [Required(ErrorMessage = "Status is required")]
    public string FinancialStatusId { get; set; }

    [Required(ErrorMessage = "Required")]
    public decimal BillableHoursAvailable { get; set; }

    [Required(ErrorMessage = "Required")]
    public decimal Payroll { get; set; }

    [Required(ErrorMessage = "Required")]
    public decimal Overhead { get; set; }
    /// <summary>
    /// Always payroll plus overhead, and never null even though the type is nullable. Example:
    /// payroll 1000 and overhead 250 give 1250.
    /// </summary>
    public decimal? TotalCost => Payroll + Overhead;
    [Required(ErrorMessage = "Required")]
    public decimal? PerHourEmployeeCost { get; set; }
}
