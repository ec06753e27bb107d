/*
 * Holds the fields a form submits to create or edit an employee task, with data-annotation
 * validation that requires a name and a status before the form can be submitted.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.EmployeeTasks;

public class EmployeeTaskEditModel
{
    public string Id { get; set; }
    [Required(ErrorMessage = "Name is required")]
    public string Name { get; set; }
    public string Description { get; set; }
    public string AssignedToId { get; set; }
    public string ProjectId { get; set; }
    public string ProjectStoryId { get; set; }
    public string TicketId { get; set; }
    /// <summary>
    /// Nullable, so a task can have no due date instead of defaulting to DateTime.MinValue.
    /// </summary>
    public DateTime? DueDateUtc { get; set; }
    [Required(ErrorMessage = "Status is required")]
    public string TaskStatusId { get; set; }
    public string ClientId { get; set; }
    public string SprintId { get; set; }
    /// <summary>
    /// New tasks are public unless the flag is set.
    /// </summary>
    public bool IsPrivate { get; set; } = false;
}
