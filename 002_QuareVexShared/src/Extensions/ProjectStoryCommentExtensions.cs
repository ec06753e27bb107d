/*
 * Appends an IsActive filter to ProjectStoryComment queries so that only active comments are
 * returned.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ProjectStoryCommentExtensions
    {
        public static IQueryable<ProjectStoryComment> IsActive(this IQueryable<ProjectStoryComment> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
