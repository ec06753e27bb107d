/*
 * Filters a Client query down to rows flagged IsActive, leaving execution deferred.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ClientExtensions
    {
        public static IQueryable<Client> IsActive(this IQueryable<Client> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
