/*
 * Holds the tenant grid's search text, inactive toggle and DataSourceRequest.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Tenants;

public class TenantGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
