/*
 * Pairs free-text search with the Telerik grid request for account types.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.AccountTypes;

public class AccountTypeGridFilterModel
{
    public string SearchText { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
