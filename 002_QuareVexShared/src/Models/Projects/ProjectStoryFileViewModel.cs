/*
 * Listing entry for a file attached to a story, with size, upload details, a URL, the original
 * file name and an id from a file service.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectStoryFileViewModel
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public long? FileSize { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? AddedById { get; set; }
    public string? AddedByName { get; set; }
    public string? StoryId { get; set; }

    public string? Url { get; set; }
    public string? OriginalFileName { get; set; }
    public string? FileServiceId { get; set; }
}
