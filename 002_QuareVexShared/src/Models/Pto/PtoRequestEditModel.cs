/*
 * Form model for a PTO request. Start and end dates are required, NotifyUser defaults to true, and
 * approval state is held as separate IsApproved and IsDenied flags plus the approver's id, name
 * and note.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Pto;

public class PtoRequestEditModel
{
    public string? Id { get; set; }

    public string? EmployeeUserId { get; set; }

    [Required(ErrorMessage = "Start Date is required")]
    public DateTime? StartDate { get; set; }

    [Required(ErrorMessage = "End Date is required")]
    public DateTime? EndDate { get; set; }

    public string? Note { get; set; }

    public string? ApproverNote { get; set; }

    public bool NotifyUser { get; set; } = true;

    public bool IsApproved { get; set; }

    public bool IsDenied { get; set; }

    public string? ApprovedOrDeniedById { get; set; }

    public string? ApprovedOrDeniedByName { get; set; }

    public bool IsActive { get; set; }
}
