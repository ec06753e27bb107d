/*
 * Names a tag to attach to the story with the given id.
 */
namespace QuareVex.Shared.Models.Tags;

public class StoryTagCreateModel
{
    public string StoryId { get; set; }
    public string TagName { get; set; }
}
