/*
 * Holds the storyboard filters: project, assignee and status lists, one sprint and a completed-age
 * value.
 */
namespace QuareVex.Shared.Models.Storyboard;

public class StoryboardFilterModel
{
    public List<string> ProjectIds { get; set; }
    public List<string> AssignedToIds { get; set; }
    public List<string> StatusIds { get; set; }
    public string SprintId { get; set; }
    public int? CompletedAge { get; set; }
}
