using Telerik.DataSource;

namespace QuareVex.Shared.Models.EmployeeTasks;

/// <summary>
/// Filters employee task grids by search text, an inactive flag, and client, status and sprint ids;
/// the lists start null.
/// </summary>
public class EmployeeTaskGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> StatusIds { get; set; }
    public List<string> SprintIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
