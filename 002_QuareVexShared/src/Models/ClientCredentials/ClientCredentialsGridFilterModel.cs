/*
 * Combines credential list filters (inactive toggle, client id, search text) with a Telerik
 * DataSourceRequest for paging, sorting and grid filtering.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.ClientCredentials
{
    public class ClientCredentialsGridFilterModel
    {
        public bool ShowInactive { get; set; }

        public string ClientId { get; set; }

        public string SearchText { get; set; }

        public DataSourceRequest DataSourceRequest { get; set; }
    }
}
