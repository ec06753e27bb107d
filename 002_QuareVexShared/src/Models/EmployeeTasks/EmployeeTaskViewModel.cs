/*
 * Holds one employee task for display, pairing each referenced id with a readable name so the view
 * needs no further lookups, and adds audit fields for creation, completion and last change.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.EmployeeTasks;

public class EmployeeTaskViewModel
{
    public string Id { get; set; }
    [Required(ErrorMessage = "Name is required")]
    public string Name { get; set; }
    /// <summary>
    /// Unlike the edit model, this model also requires a description when used in a validated form.
    /// </summary>
    [Required(ErrorMessage = "Description is required")]
    public string Description { get; set; }
    public bool IsPrivate { get; set; }
    /// <summary>
    /// Holds the assignee's id; AssignedToName carries the name shown for it.
    /// </summary>
    public string AssignedTo { get; set; }
    public string AssignedToName { get; set; }
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string ProjectStoryId { get; set; }
    public string ProjectStoryName { get; set; }
    public string TicketId { get; set; }
    public string TicketName { get; set; }
    public DateTime? DueDateUtc { get; set; }
    public string TaskStatusId { get; set; }
    public string TaskStatusName { get; set; }
    public DateTime? DateCreatedUtc { get; set; }
    public DateTime? DateCompletedUtc { get; set; }
    public string CreatedById { get; set; }
    public string CreatedByName { get; set; }
    public string LastModifiedById { get; set; }
    public string LastModifiedByName { get; set; }
    public string ClientId { get; set; }
    public string ClientName { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
}
