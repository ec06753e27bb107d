/*
 * Filters a billing table by sprint and story status, with a switch that shows only billable
 * stories.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Billables
{
    /// <summary>
    ///     BillingTableFilterModel
    /// </summary>
    public class BillingTableFilterModel
    {
        public string SprintId { get; set; }

        public string StoryStatusId { get; set; }

        public bool OnlyBillableStories { get; set; }
    }
}
