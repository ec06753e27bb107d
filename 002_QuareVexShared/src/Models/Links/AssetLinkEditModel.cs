/*
 * A link being edited, with optional ids for client, project, epic, story, task and user; nothing
 * here limits how many of them are set.
 */
namespace QuareVex.Shared.Models.Links;

public class AssetLinkEditModel
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Url { get; set; }
    public string Description { get; set; }

    public string ClientId { get; set; }
    public string ProjectId { get; set; }
    public string EpicId { get; set; }
    public string StoryId { get; set; }
    public string TaskId { get; set; }
    public string UserId { get; set; }
}
