/*
 * Full details of one customer ticket: a numeric ticket number besides its id, the names of its
 * people, and an optional creation date.
 */
namespace QuareVex.Shared.Models.Customers.Tickets;

public class CustomerTicketDetailsModel
{
    public string TicketId { get; set; }
    public long TicketNumber { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ProjectName { get; set; }
    public string Status { get; set; }
    public string AssignedTo { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? CreatedDate { get; set; }
}
