/*
 * One ticket log entry: when it was made, who made it and its message.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketLogViewModel
{
    public string Id { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public string CreatedById { get; set; }
    public string CreatedByName { get; set; }
    public string Message { get; set; }
}
