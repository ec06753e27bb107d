/*
 * One recorded pass or fail result with a comment for a test case, optionally tied to a story.
 */
using QuareVex.Shared.Entities.Base;

namespace QuareVex.Shared.Entities
{
    public class TestCaseUserInput : IBaseEntity<string>
    {
        public string Id { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateDeletedUtc { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// IsPassed is bool?, so null stays distinct from false.
        /// </summary>
        public bool? IsPassed { get; set; }
        public string? Comment { get; set; }

        public string TestCaseId { get; set; }
        public virtual TestCase TestCase { get; set; }
        /// <summary>
        /// ProjectStoryId is optional, while TestCaseId is declared non-nullable.
        /// </summary>
        public string? ProjectStoryId { get; set; }
        public virtual ProjectStory? ProjectStory { get; set; }
    }
}
