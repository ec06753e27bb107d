/*
 * A numbered story with a name, status and completion time, optionally placed under an epic,
 * assigned to a user and scheduled in a sprint.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class ProjectStory : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public long StoryNumber { get; set; }
        public string Name { get; set; }
        public string? StatusId { get; set; }
        /// <summary>
        /// DateCompletedUtc is nullable and separate from StatusId; nothing here keeps the two in
        /// step.
        /// </summary>
        public DateTime? DateCompletedUtc { get; set; }

        /// <summary>
        /// All three links are nullable id strings, each paired with a virtual navigation of the
        /// matching type.
        /// </summary>
        public string? ProjectEpicId { get; set; }
        public virtual ProjectEpic? ProjectEpic { get; set; }
        public string? AssignedToId { get; set; }
        public virtual ApplicationUser? AssignedTo { get; set; }
        public string? SprintId { get; set; }
        public virtual Sprint? Sprint { get; set; }
    }
}
