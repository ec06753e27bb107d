/*
 * Holds a sprint financial record for display. On top of the edit fields it adds billed, invoiced
 * and paid amounts, completion counts, and who last updated it.
 */
namespace QuareVex.Shared.Models.Sprints;

public class SprintFinancialViewModel {
    public string Id { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public DateTime? DateDeletedUtc { get; set; }
    public bool IsActive { get; set; }
    public string TenantId { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
    public string FinancialStatusId { get; set; }
    public string FinancialStatusName { get; set; }
    public decimal BillableHoursAvailable { get; set; }
    public decimal Payroll { get; set; }
    public decimal Overhead { get; set; }
    /// <summary>
    /// Billed, Invoiced and Paid are nullable, so a missing figure stays null rather than showing
    /// 0.
    /// </summary>
    public decimal? Billed { get; set; }
    public decimal? Invoiced { get; set; }
    public decimal? Paid { get; set; }
    /// <summary>
    /// Computed the same way as on the edit model: payroll 800 plus overhead 200 gives 1000, never
    /// null.
    /// </summary>
    public decimal? TotalCost => Payroll + Overhead;
    public decimal? PerHourEmployeeCost { get; set; }
    public decimal? StoryHoursCompleted { get; set; }
    public string LastUpdatedById { get; set; }
    public string LastUpdatedByName { get; set; }
    /// <summary>
    /// These counts are non-nullable and default to 0.
    /// </summary>
    public int StoriesCompleted { get; set; }
    public int ActiveProjects { get; set; }
    public int TicketsClosed { get; set; }
}
