/*
 * Filter for the QuickBooks invoice grid: free text, a paid toggle, optional client, project and
 * sprint id lists, and Telerik paging/sorting.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksInvoicesGridFilterModel {
    public string SearchText { get; set; }
    /// <summary>
    /// Whether paid invoices are included in the results.
    /// </summary>
    public bool ShowPaid { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> SprintIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
