/*
 * A named test suite for a project, with optional description and date range, client visibility
 * and closed flags, and an optional application environment.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class TestSuite : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        public string? Description { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        /// <summary>
        /// IsVisibleToClient and IsClosed are plain booleans, so both are false on a new instance.
        /// </summary>
        public bool IsVisibleToClient { get; set; }
        public bool IsClosed { get; set; }

        public string ProjectId { get; set; }
        public virtual Project Project { get; set; }
        /// <summary>
        /// ApplicationEnvironmentId is nullable, so a suite may have no environment; ProjectId is
        /// declared non-nullable.
        /// </summary>
        public string? ApplicationEnvironmentId { get; set; }
        public virtual ApplicationEnvironment? ApplicationEnvironment { get; set; }
    }
}
