/*
 * Narrows a TenantIntegrationType query to active rows by chaining one Where clause onto it.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class TenantApplicationTypeExtensions
    {
        public static IQueryable<TenantIntegrationType> IsActive(this IQueryable<TenantIntegrationType> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
