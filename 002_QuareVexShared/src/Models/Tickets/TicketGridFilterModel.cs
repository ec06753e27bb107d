/*
 * Holds the ticket grid's search text, toggles and the client, project, status and user filter
 * lists.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Tickets;

public class TicketGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
    public bool ShowUnread { get; set; }
    public bool ShowStarred { get; set; }

    public List<string> ClientIds { get; set; }
    public List<string> ProjectIds { get; set; }
    public List<string> StatusIds { get; set; }
    public List<string> UserIds { get; set; }

    /// <summary>
    /// Unlike the other grid filters, this one creates its DataSourceRequest up front, so it is not
    /// null by default.
    /// </summary>
    public DataSourceRequest DataSourceRequest { get; set; } = new();
}
