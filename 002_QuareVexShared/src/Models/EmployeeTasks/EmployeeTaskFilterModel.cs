/*
 * Carries the list filters for employee tasks; a null or empty id list and a null completed age
 * leave that criterion unset.
 */
namespace QuareVex.Shared.Models.EmployeeTasks;

public class EmployeeTaskFilterModel
{
    public bool ShowInactive { get; set; }
    public List<string> StatusIds { get; set; }
    public List<string> SprintIds { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> AssignedToIds { get; set; }
    public int? CompletedAge { get; set; }
}
