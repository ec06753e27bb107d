/*
 * Builds sprint queries relative to the current UTC time, counting 14 days per sprint. OpenSprints
 * keeps unclosed active sprints that are running or upcoming, optionally plus one sprint chosen by
 * id. SprintRange keeps active sprints that lie wholly inside a window around now.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class SprintExtensions
    {
        public static IQueryable<Sprint> OpenSprints(this IQueryable<Sprint> query, bool includeCurrent = false, string? includeSprintId = null, int numberOfPastSprints = 0)
        {
            var now = DateTime.UtcNow;
            // With numberOfPastSprints set to 2, the reference point moves back 28 days, so
            // sprints that started within that span count as upcoming.
            if (numberOfPastSprints > 0)
                now = now.AddDays(-(14 * numberOfPastSprints));

            // A sprint whose IsClosed is null is excluded, just like a closed one.
            query =
                query.Where(s => s.IsClosed != null && s.IsClosed == false
                                                    && s.IsActive);
            if (includeCurrent)
            {
                if (includeSprintId != null)
                    query =
                        query.Where(s => ((s.Start < now && s.End > now) || s.Start > now || s.Id == includeSprintId));
                else
                    query =
                        query.Where(s => ((s.Start < now && s.End > now) || s.Start > now));
            }
            else if (includeSprintId != null)
                query =
                    query.Where(s => (s.Start > now || s.Id == includeSprintId));
            else
                query =
                    query.Where(s => (s.Start > now));
            return query;
        }

        public static IQueryable<Sprint> SprintRange(this IQueryable<Sprint> query, int numberOfPastSprints = 0, int numberOfFutureSprints = 0)
        {
            var now = DateTime.UtcNow;
            // A count of 0 leaves its bound at now; with past 1 and future 2, the query keeps
            // sprints starting after now minus 14 days and ending before now plus 28 days.
            var past = numberOfPastSprints > 0 ? now.AddDays(-(14 * numberOfPastSprints)) : now;
            var future = numberOfFutureSprints > 0 ? now.AddDays(14 * numberOfFutureSprints) : now;
            return
                query.Where(s => s.IsActive && s.Start > past && s.End < future);
        }
    }
}
