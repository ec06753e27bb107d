/*
 * Filter for the project post grid, narrowing by text, projects, epic, story, ticket, clients,
 * users and visibility flags.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostGridFilterModel
{
    public string? SearchText { get; set; }

    public List<string>? ProjectIds { get; set; }
    public string? EpicId { get; set; }
    public string? StoryId { get; set; }
    public string? TicketId { get; set; }
    public List<string>? ClientIds { get; set; }
    public List<string>? UserIds { get; set; }
    public bool ShowInactive { get; set; }
    public bool ShowClosed { get; set; }

    /// <summary>
    /// ShowInternal defaults to true and DataSourceRequest to a new instance. An untouched filter
    /// therefore includes internal posts and never carries a null request.
    /// </summary>
    public bool ShowInternal { get; set; } = true;

    public DataSourceRequest DataSourceRequest { get; set; } = new();
}
