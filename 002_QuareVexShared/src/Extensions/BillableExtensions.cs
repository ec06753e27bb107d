/*
 * Query filter that keeps only active Billable rows; it stays deferred and chains with other LINQ
 * calls.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class BillableExtensions
    {
        public static IQueryable<Billable> IsActive(this IQueryable<Billable> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
