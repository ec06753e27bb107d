/*
 * Carries the search text, closed-sprint toggle and Telerik paging/sorting request for the sprint
 * grid.
 */
using QuareVex.Shared.Extensions;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Sprints;

public class SprintGridFilterModel {
    public string SearchText { get; set; }
    public bool ShowClosed { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
