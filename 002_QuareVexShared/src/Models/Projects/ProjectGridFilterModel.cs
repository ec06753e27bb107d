/*
 * Filters project grids by search text, an inactive flag, client ids and type ids; the lists start
 * null.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Projects;

public class ProjectGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> TypeIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
