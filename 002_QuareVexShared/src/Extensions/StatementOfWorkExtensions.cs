/*
 * Keeps only active StatementOfWork rows by chaining a Where onto the given query.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class StatementOfWorkExtensions
    {
        public static IQueryable<StatementOfWork> IsActive(this IQueryable<StatementOfWork> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
