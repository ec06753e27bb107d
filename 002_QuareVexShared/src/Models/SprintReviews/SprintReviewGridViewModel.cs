/*
 * Holds one sprint review grid row: the sprint, client, project and status, plus how many stories,
 * tickets, tasks and feedback items are included.
 */
namespace QuareVex.Shared.Models.SprintReviews;

public class SprintReviewGridViewModel {
    public string SprintReviewId { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
    public string ClientName { get; set; }
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    /// <summary>
    /// These counts are non-nullable ints, so a review with nothing attached shows 0.
    /// </summary>
    public int NumberOfStories { get; set; }
    public int NumberOfTickets { get; set; }
    public int NumberOfTasks { get; set; }
    public int NumberOfFeedbackItems { get; set; }
    public string StatusId { get; set; }
    public string StatusName { get; set; }
}
