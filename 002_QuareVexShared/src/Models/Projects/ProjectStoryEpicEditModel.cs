/*
 * Pairs a story id with an epic id, and both may be null.
 */
namespace QuareVex.Shared.Models.Projects
{
    public class ProjectStoryEpicEditModel
    {
        public string? StoryId { get; set; }
        public string? EpicId { get; set; }
    }
}
