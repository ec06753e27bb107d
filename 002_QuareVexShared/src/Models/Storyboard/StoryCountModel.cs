/*
 * Pairs a story status id with the number of stories in it.
 */
namespace QuareVex.Shared.Models.Storyboard;

public class StoryCountModel
{
    public int TotalStories { get; set; }
    public string StoryStatusId { get; set; }
}
