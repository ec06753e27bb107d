/*
 * Narrows an EmployeeTask query to active rows; nothing runs until the query is enumerated.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Extensions
{
    public static class EmployeeTaskExtensions
    {
        public static IQueryable<EmployeeTask> IsActive(this IQueryable<EmployeeTask> query)
        {
            return query.Where(m => m.IsActive);
        }
    }
}
