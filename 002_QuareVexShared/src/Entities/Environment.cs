/*
 * A named environment with ordering and flags for release handling and queueing integration.
 */
using QuareVex.Shared.Entities.Base;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Entities
{
    public class Environment : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// StringLength caps Name at 150 characters and Description at 2000 for validation.
        /// </summary>
        [StringLength(150)]
        public string Name { get; set; }

        [StringLength(2000)]
        public string? Description { get; set; }
        /// <summary>
        /// CompareOrder is an integer sort key; nothing here keeps its values unique.
        /// </summary>
        public int CompareOrder { get; set; }
        public bool DevOpsAutoQueueOnReleaseUpdates { get; set; }
        public bool DevOpsManualQueueOnReleaseActions { get; set; }
        public bool IsReleaseDestination { get; set; }
    }
}
