/*
 * Adds a deferred filter to an EX_Customer query that keeps only rows with IsActive set.
 */
using QuareVex.Shared.Entities.Examples;

namespace QuareVex.Shared.Extensions
{
    public static class EX_CustomerExtensions
    {
        public static IQueryable<EX_Customer> IsActive(this IQueryable<EX_Customer> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
