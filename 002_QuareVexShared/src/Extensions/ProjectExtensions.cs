/*
 * Restricts a Project query to active rows by appending a Where that runs when the query is
 * enumerated.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ProjectExtensions
    {
        public static IQueryable<Project> IsActive(this IQueryable<Project> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
