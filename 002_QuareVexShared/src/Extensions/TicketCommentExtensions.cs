/*
 * Keeps only active TicketComment rows by adding a Where that runs with the query.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class TicketCommentExtensions
    {
        public static IQueryable<TicketComment> IsActive(this IQueryable<TicketComment> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
