/*
 * Declares no members, so an instance carries no data.
 */
namespace QuareVex.Shared.Models.Customers.Tickets;

public class CustomerTicketGridViewModel
{
}
