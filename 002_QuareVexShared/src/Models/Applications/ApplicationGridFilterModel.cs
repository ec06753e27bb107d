/*
 * Filters application grids by search text, client ids and an inactive flag; ClientIds starts
 * null.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Applications;

public class ApplicationGridFilterModel
{
    public string SearchText { get; set; }
    public List<string> ClientIds { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
