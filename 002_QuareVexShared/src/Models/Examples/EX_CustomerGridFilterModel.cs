/*
 * Carries search text, the inactive toggle and the Telerik grid request for the example customer
 * grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Examples;

public class EX_CustomerGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
