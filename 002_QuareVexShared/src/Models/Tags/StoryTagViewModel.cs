/*
 * Links a story to one tag and shows the tag's name.
 */
namespace QuareVex.Shared.Models.Tags;

public class StoryTagViewModel
{
    public string StoryId { get; set; }
    public string TagId { get; set; }
    public string TagName { get; set; }
}
