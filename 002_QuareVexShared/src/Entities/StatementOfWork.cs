/*
 * A statement of work for a client's project, with title, description and internal note, an
 * optional start date and starting sprint, status, type and billing type ids, and several optional
 * billing figures.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class StatementOfWork : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Title { get; set; }
        public string? Description { get; set; }
        public string? InternalNote { get; set; }

        /// <summary>
        /// ClientId and ProjectId are both stored, so this record does not derive the client from
        /// the project and the two can differ.
        /// </summary>
        public string ClientId { get; set; }
        public virtual Client Client { get; set; }
        public string ProjectId { get; set; }
        public virtual Project Project { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public string? StartingSprintId { get; set; }
        public virtual Sprint? StartingSprint { get; set; }
        public string StatusId { get; set; }
        public string TypeId { get; set; }

        /// <summary>
        /// The billing figures form groups: hourly rate, per-sprint amount with a sprint count,
        /// fixed amount with a sprint count, and leased hours with their hourly rate. All are
        /// nullable, and this class does not tie any of them to BillingTypeId.
        /// </summary>
        public string BillingTypeId { get; set; }
        public decimal? HourlyRate { get; set; }
        public decimal? PerSprintBillingAmount { get; set; }
        public int? PerSprintBillingNumberOfSprints { get; set; }
        public decimal? FixedBillingAmount { get; set; }
        public int? FixedBillingNumberOfSprints { get; set; }
        public int? LeasedHoursPerSprint { get; set; }
        public decimal? LeasedHoursHourlyRate { get; set; }
    }
}
