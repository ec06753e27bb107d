/*
 * Edit model for a statement-of-work story: its text, estimates and actuals, assignment, sort
 * order and billing amount, and links to a project story and epic.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowStoryEditModel {
    public string StoryId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string AcceptanceCriteria { get; set; }
    public decimal? EstimatedStoryPoints { get; set; }
    public decimal? ActualStoryPoints { get; set; }
    public decimal? EstimatedHours { get; set; }
    public decimal? ActualHours { get; set; }
    public string StatementOfWorkEpicId { get; set; }
    public string AssignedToId { get; set; }
    public string CreatedById { get; set; }
    public string SprintId { get; set; }
    public string ProjectId { get; set; }
    public string ClientId { get; set; }
    /// <summary>
    /// Starts at 0 rather than null.
    /// </summary>
    public int? SortOrder { get; set; } = 0;
    public int? GeneralPriority { get; set; }
    public decimal? BillableAmount { get; set; }
    public string StatementOfWorkId { get; set; }

    public string ProjectStoryId { get; set; }
    public string ProjectEpicId { get; set; }
    /// <summary>
    /// These two flags control whether a project story is saved and whether hours are moved to it.
    /// </summary>
    public bool SaveProjectStory { get; set; }
    public bool MoveHoursToProjectStory { get; set; }
}
