/*
 * Holds the criteria for the statement-of-work grid: search text, the inactive toggle and the
 * client, project and status filters. It also carries the grid's DataSourceRequest for paging,
 * sorting and filtering.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public string ClientId { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> StatusIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
