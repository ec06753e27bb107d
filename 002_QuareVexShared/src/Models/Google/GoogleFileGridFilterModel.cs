/*
 * Carries grid filters for Google files: search text, the inactive toggle, optional client and
 * project scope, and the Telerik grid request.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Google;

public class GoogleFileGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public string ClientId { get; set; }
    public string ProjectId { get; set; }

    public DataSourceRequest DataSourceRequest { get; set; }
}
