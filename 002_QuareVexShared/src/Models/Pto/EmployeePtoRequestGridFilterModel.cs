/*
 * Carries the search text, inactive toggle and Telerik paging/sorting request for the PTO request
 * grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Pto;

public class EmployeePtoRequestGridFilterModel {
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
