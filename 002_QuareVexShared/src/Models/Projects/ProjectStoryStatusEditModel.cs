/*
 * Pairs a story id with a status id, and both may be null.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectStoryStatusEditModel
{
    public string? StoryId { get; set; }
    public string? StatusId { get; set; }
}
