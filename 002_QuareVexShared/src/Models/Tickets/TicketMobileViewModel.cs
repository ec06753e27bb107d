/*
 * A compact ticket view with its title, description, status, priority, type, client and people.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketMobileViewModel
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string Status { get; set; }
    public string Priority { get; set; }
    public string Type { get; set; }
    public string ClientName { get; set; }
    public string AssignedTo { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? DateCreated { get; set; }
}
