/*
 * Holds a statement-of-work story for display, with its epic and project names and costs worked
 * out from its hours.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowStoryViewModel {
    public string StoryId { get; set; }
    public string Name { get; set; }
    public string StatementOfWorkEpicId { get; set; }
    public string EpicName { get; set; }
    public string StatementOfWorkEpicName { get; set; }

    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string ProjectStoryId { get; set; }
    public string Description { get; set; }
    public decimal? EstimatedHours { get; set; }
    public decimal? ActualHours { get; set; }
    public decimal? HourlyRate { get; set; }
    /// <summary>
    /// Hours times rate. The result is null if either value is null: 10 hours at 150 gives 1500,
    /// and no rate gives null.
    /// </summary>
    public decimal? EstimatedCost => EstimatedHours * HourlyRate;
    /// <summary>
    /// Worked out the same way from actual hours: 12 hours at 150 gives 1800.
    /// </summary>
    public decimal? ActualCost => ActualHours * HourlyRate;
    
    public int? SortOrder { get; set; }
}
