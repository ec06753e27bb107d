/*
 * Holds one row of the PTO request grid: who asked, the requested date range, and who approved or
 * denied it.
 */
using QuareVex.Shared.Extensions;

namespace QuareVex.Shared.Models.Pto;

public class EmployeePtoRequestGridViewModel {
    public string Id { get; set; }
    public string EmployeeUserId { get; set; }
    public string EmployeeName { get; set; }
    public DateTime? DateSubmitted { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool IsApproved { get; set; }
    public bool IsDenied { get; set; }
    public string ApprovedOrDeniedById { get; set; }
    public string ApprovedOrDeniedByName { get; set; }
    /// <summary>
    /// Approval wins over denial: if both flags are true the row reads "Approved", and if neither
    /// is set it reads "Pending".
    /// </summary>
    public string Status => IsApproved ? "Approved" : IsDenied ? "Denied" : "Pending";
}
