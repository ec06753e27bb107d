/*
 * Bundles the user grid filters: search text, account types, tenant and client scope, and an
 * inactive toggle. The Telerik DataSourceRequest carries the grid's paging, sorting and filters.
 */
using System.Collections.Generic;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Users
{
    public class UserGridFilterModel
    {
        public string SearchText { get; set; }
        public List<string> AccountType { get; set; }
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public bool ShowInactive { get; set; }
        public DataSourceRequest DataSourceRequest { get; set; }
    }
}
