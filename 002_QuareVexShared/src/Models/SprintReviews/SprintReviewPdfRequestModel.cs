/*
 * Names the sprint review to render as a PDF and the ids of the stories, tickets, tasks and
 * feedback items to include.
 */
namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewPdfRequestModel {
    public string SprintReviewId { get; set; }
    public List<string> StoriesToShow { get; set; }
    public List<string> TicketsToShow { get; set; }
    public List<string> TasksToShow { get; set; }
    public List<string> FeedbackItemsToShow { get; set; }
}
