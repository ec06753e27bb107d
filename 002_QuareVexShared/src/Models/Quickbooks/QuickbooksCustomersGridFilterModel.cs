/*
 * Carries the search text, inactive toggle and Telerik paging/sorting request for the QuickBooks
 * customer grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksCustomersGridFilterModel {
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
