/*
 * Lists of sprint, employee, client and project ids; each list is null unless set.
 */
namespace QuareVex.Shared.Models.EmployeeResources;

public class EmployeeResourceFilterModel
{
    public List<string> SprintIds { get; set; }
    public List<string> EmployeeIds { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> ProjectIds { get; set; }
}
