/*
 * Planner filter for one project; the three id lists start empty rather than null, so items can be
 * added to them directly.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectPlannerFilterModel
{
    public string ProjectId { get; set; }
    public List<string> EpicIdsToDisplay { get; set; } = new();
    public List<string> SelectedEpicTagIds { get; set; } = new();
    public List<string> SelectedStoryTagIds { get; set; } = new();
    public bool ShowClosed { get; set; }
    public bool ShowCompletedStories { get; set; }
}
