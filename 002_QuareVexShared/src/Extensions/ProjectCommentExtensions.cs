/*
 * Filters ProjectComment queries to rows whose IsActive flag is true, chaining onto any existing
 * query.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ProjectCommentExtensions
    {
        public static IQueryable<ProjectComment> IsActive(this IQueryable<ProjectComment> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
