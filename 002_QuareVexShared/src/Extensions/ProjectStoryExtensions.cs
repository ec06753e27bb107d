/*
 * Limits a ProjectStory query to active stories by adding one deferred Where clause.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class ProjectStoryExtensions
    {
        public static IQueryable<ProjectStory> IsActive(this IQueryable<ProjectStory> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
