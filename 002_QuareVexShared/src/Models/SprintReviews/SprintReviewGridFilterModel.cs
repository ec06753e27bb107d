/*
 * Filter for the sprint review grid: text, an inactive toggle, one client, lists of project,
 * sprint and status ids, and Telerik paging/sorting.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewGridFilterModel {
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public string ClientId { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> SprintIds { get; set; }
    public List<string> StatusIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
