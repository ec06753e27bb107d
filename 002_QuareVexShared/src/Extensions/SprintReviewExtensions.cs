/*
 * Filters SprintReview queries to rows with IsActive true, without running the query.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class SprintReviewExtensions
    {
        public static IQueryable<SprintReview> IsActive(this IQueryable<SprintReview> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
