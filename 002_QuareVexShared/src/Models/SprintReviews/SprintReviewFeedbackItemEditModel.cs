/*
 * Edit model for a sprint review feedback item. It can link the item to a story, ticket or task,
 * and it holds the inputs for optionally creating a new project story from it.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewFeedbackItemEditModel {
    public string Id { get; set; }
    public string ProjectId { get; set; }
    public string SprintId { get; set; }
    public string SprintReviewId { get; set; }
    [Required(ErrorMessage = "Name is required")]
    public string Title { get; set; }
    public string Description { get; set; }
    public string ProjectStoryId { get; set; }
    public string TicketId { get; set; }
    public string TaskId { get; set; }
    public string SprintFeedbackItemId { get; set; }
    public string ResultingProjectStoryId { get; set; }
    
    /// <summary>
    /// The four NewProjectStory fields below go with this flag.
    /// </summary>
    public bool CreateProjectStory { get; set; }
    public string NewProjectStoryTitle { get; set; }
    public string NewProjectStoryEpicId { get; set; }
    public string NewProjectStoryAssignedToId { get; set; }
    public string NewProjectStorySprintId { get; set; }
    
    /// <summary>
    /// Optional entity beside ResultingProjectStoryId.
    /// </summary>
    public ProjectStory ResultingProjectStory { get; set; }
}
