/*
 * A to-do item of a story: an optional name, an optional story id and a completion flag.
 */
namespace QuareVex.Shared.Models.Projects
{
    public class ProjectStoryToDoEditModel
    {
        public string? Name { get; set; }
        public string? ProjectStoryId { get; set; }
        public bool IsCompleted { get; set; }
    }
}
