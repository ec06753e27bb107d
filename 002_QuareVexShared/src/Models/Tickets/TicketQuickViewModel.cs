/*
 * Shows a ticket's summary: its descriptive fields, related names, and creation, last-change and
 * unshelve dates. Both the ticket number and the ticket id are kept.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketQuickViewModel
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string ProjectName { get; set; }
    public string ClientName { get; set; }
    public string Type { get; set; }
    public string Severity { get; set; }
    public string Status { get; set; }
    public string AssignedTo { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string LastModifiedBy { get; set; }
    public DateTime? LastModifiedDate { get; set; }
    public DateTime? UnshelveDate { get; set; }
    public long TicketNumber { get; set; }
    public string TicketId { get; set; }
}
