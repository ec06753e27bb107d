/*
 * Filter for the all-projects report grid: text search, lists of client, project, epic and status
 * ids, a single sprint and assignee, a completed-date range, and Telerik paging/sorting.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Reporting;

public class AllProjectsGridFilterModel {
    public string SearchText { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> EpicIds { get; set; }
    public string SprintId { get; set; }
    public List<string> StatusIds { get; set; }
    public string AssignedToId { get; set; }
    /// <summary>
    /// The names mark both ends of the completed-date range as UTC, so callers should convert local
    /// dates before setting them.
    /// </summary>
    public DateTime? FromCompletedDateUtc { get; set; }
    public DateTime? ToCompletedDateUtc { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
