/*
 * One result row of the ticket global search. It shows a ticket's client, project, status and
 * sprint, plus one matched comment or file, either of which may be null.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketGlobalSearchGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ClientName { get; set; }
    public string ProjectName { get; set; }
    public string StatusName { get; set; }
    public long TicketNumber { get; set; }
    public string SprintName { get; set; }
    public string StatusId { get; set; }
    public DateTime? DateCompletedUtc { get; set; }
    public TicketCommentViewModel Comment { get; set; }
    public TicketFileViewModel File { get; set; }
}
