/*
 * Holds the fields a grid row can change inline on a statement-of-work story: name and estimated
 * and actual hours.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowStoryGridUpdateModel {
    public string StoryId { get; set; }
    public string Name { get; set; }
    public decimal? EstimatedHours { get; set; }
    public decimal? ActualHours { get; set; }
}
