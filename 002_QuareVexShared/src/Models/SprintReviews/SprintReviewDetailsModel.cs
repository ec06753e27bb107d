/*
 * Holds the full view of a sprint review: its sprint, status, project and author, the candidate
 * stories, tickets, tasks and feedback items, and, as on the add/edit model, the selected and
 * ordered id lists for each kind. It also carries the next sprint's name, id and stories.
 */
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewDetailsModel {
    public string Id { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
    public string StatusId { get; set; }
    /// <summary>
    /// The status entity sits alongside its id, StatusId.
    /// </summary>
    public SprintReviewStatus Status { get; set; }
    public string ProjectId { get; set; }
    public string ClientId { get; set; }
    public string ProjectName { get; set; }
    public string CreatedByName { get; set; }

    public List<ProjectStoryEditModel> Stories { get; set; }
    /// <summary>
    /// Tickets, tasks and feedback items are held as entities, while stories use the edit model.
    /// </summary>
    public List<Ticket> Tickets { get; set; }
    public List<EmployeeTask> Tasks { get; set; }
    public List<SprintReviewFeedbackItem> FeedbackItems { get; set; }
    
    public List<string> SelectedStoryIds { get; set; }
    public List<string> StoryIdsInOrder { get; set; }
    
    public List<string> SelectedTicketIds { get; set; }
    public List<string> TicketIdsInOrder { get; set; }

    public List<string> SelectedTaskIds { get; set; }
    public List<string> TaskIdsInOrder { get; set; }
    
    public List<string> SelectedFeedbackIds { get; set; }
    public List<string> FeedbackIdsInOrder { get; set; }
    
    /// <summary>
    /// These next-sprint fields are filled separately from the current sprint's lists.
    /// </summary>
    public List<ProjectStoryEditModel> NextSprintStories { get; set; }
    public string NextSprintName { get; set; }
    public string NextSprintId { get; set; }
}
