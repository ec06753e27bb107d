/*
 * Groups stories completed on a date under a user, with each story's project, client, name and
 * hour figures.
 */
namespace QuareVex.Shared.Models.Reporting;

public class DailyStoryCompletionReportModel {
    public string UserId { get; set; }
    public string DisplayName { get; set; }
    public DateTime? DateCompleted { get; set; }
    public List<DailyCompletionStoryModel> CompletedStories { get; set; }
}

public class DailyCompletionStoryModel {
    public string ProjectName { get; set; }
    public string ClientName { get; set; }
    public string StoryName { get; set; }
    /// <summary>
    /// Unlike the parent's date, both hour fields are non-nullable and default to 0.
    /// </summary>
    public decimal EstimatedHours { get; set; }
    public decimal AdjustedHours { get; set; }
}
