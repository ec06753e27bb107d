/*
 * Pairs client search text and an inactive toggle with a Telerik DataSourceRequest for the grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Clients
{
    public class ClientGridFilterModel
    {
        public string SearchText { get; set; }
        public bool ShowInactive { get; set; }

        public DataSourceRequest DataSourceRequest { get; set; }
    }
}
