/*
 * Carries grid filters for asset links: search text, the inactive toggle and the Telerik request,
 * with optional ids that scope links to a client, project, epic, story, task or user.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Links;

public class AssetLinkGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }

    public string ClientId { get; set; }
    public string ProjectId { get; set; }
    public string EpicId { get; set; }
    public string StoryId { get; set; }
    public string TaskId { get; set; }
    public string UserId { get; set; }
}
