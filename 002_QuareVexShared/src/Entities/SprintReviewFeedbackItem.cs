/*
 * A feedback item from a sprint review, with a name, optional description and an optional link to
 * the story it produced.
 */
using System.ComponentModel.DataAnnotations.Schema;
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class SprintReviewFeedbackItem : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        public string Name { get; set; }
        public string? Description { get; set; }
        public string? ResultingProjectStoryId { get; set; }
        public virtual ProjectStory? ResultingProjectStory { get; set; }

        /// <summary>
        /// NotMapped keeps IsSelected and SprintReviewOrder out of storage, so every load gives
        /// false and 0.
        /// </summary>
        [NotMapped]
        public bool IsSelected { get; set; }
        [NotMapped]
        public int SprintReviewOrder { get; set; }
    }
}
