/*
 * One result row of the storyboard global search. It shows a story's client, project, status,
 * epic, sprint and dates.
 */
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Shared.Models.Storyboard;

public class StoryboardGlobalSearchGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ClientName { get; set; }
    public string ProjectName { get; set; }
    public string StatusName { get; set; }
    public long StoryNumber { get; set; }
    public string EpicName { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public DateTime? DateCompletedUtc { get; set; }
    public string AssignedToName { get; set; }
    public string CreatedByName { get; set; }
    public string SprintName { get; set; }
    public string CompletedSprintName { get; set; }
    public string StatusId { get; set; }
    public ProjectStoryCommentViewModel Comment { get; set; }
    public ProjectStoryFileViewModel File { get; set; }
    public ProjectStoryToDoEditModel ToDo { get; set; }
}
