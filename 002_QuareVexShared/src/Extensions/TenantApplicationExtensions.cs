/*
 * Filters a TenantIntegration query to rows whose IsActive flag is set, as a deferred Where.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class TenantApplicationExtensions
    {
        public static IQueryable<TenantIntegration> IsActive(this IQueryable<TenantIntegration> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
