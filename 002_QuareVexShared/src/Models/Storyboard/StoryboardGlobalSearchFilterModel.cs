/*
 * Holds the storyboard global-search criteria: search text, the client, project and sprint lists,
 * and the grid's DataSourceRequest.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Storyboard;

public class StoryboardGlobalSearchFilterModel
{
    public string SearchText { get; set; }
    public List<string> ClientIds { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> SprintIds { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
