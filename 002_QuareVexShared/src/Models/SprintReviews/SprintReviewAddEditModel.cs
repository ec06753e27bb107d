/*
 * Form model for creating or editing a sprint review. The sprint and status are required, and for
 * each of stories, tickets, tasks and feedback items it keeps which ids are selected and what
 * order they appear in.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Models.Projects;

namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewAddEditModel {
    public string Id { get; set; }
    [Required(ErrorMessage = "Select a sprint")]
    public string SprintId { get; set; }
    public string SprintName { get; set; }
    [Required(ErrorMessage = "Select a status")]
    public string StatusId { get; set; }
    public string ProjectId { get; set; }

    /// <summary>
    /// Each pair of lists keeps selection apart from ordering, so the order list can hold ids that
    /// are not selected.
    /// </summary>
    public List<string> SelectedStoryIds { get; set; }
    public List<string> StoryIdsInOrder { get; set; }
    
    public List<string> SelectedTicketIds { get; set; }
    public List<string> TicketIdsInOrder { get; set; }

    public List<string> SelectedTaskIds { get; set; }
    public List<string> TaskIdsInOrder { get; set; }
    
    public List<string> SelectedFeedbackIds { get; set; }
    public List<string> FeedbackIdsInOrder { get; set; }
}
