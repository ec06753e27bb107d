/*
 * Declares no members, so an instance carries no data.
 */
namespace QuareVex.Shared.Models.Tickets;

public class TicketDetailsModel
{
}
