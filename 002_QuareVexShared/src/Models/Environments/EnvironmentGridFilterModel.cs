/*
 * Carries search text, the inactive toggle and the Telerik grid request for the environment grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Environments;

public class EnvironmentGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
