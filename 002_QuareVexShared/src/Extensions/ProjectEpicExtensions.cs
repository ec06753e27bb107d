/*
 * Keeps only ProjectEpic rows flagged active, as a deferred Where on the incoming query.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ProjectEpicExtensions
    {
        public static IQueryable<ProjectEpic> IsActive(this IQueryable<ProjectEpic> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
