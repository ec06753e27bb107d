/*
 * Restricts a Ticket query to rows flagged IsActive, leaving execution deferred.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class TicketExtensions
    {
        public static IQueryable<Ticket> IsActive(this IQueryable<Ticket> query)
        {
            return query.Where(m => m.IsActive);
        }

    }
}
