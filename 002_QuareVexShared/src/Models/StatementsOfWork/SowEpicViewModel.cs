/*
 * Shows an epic of a statement of work along with its stories, hour totals, sprint estimate and
 * estimated and actual costs. It is used for read-only display.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowEpicViewModel
{
    public string EpicId { get; set; }
    public string StatementOfWorkId { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string InternalNote { get; set; }
    public int SortOrder { get; set; }
    public List<SowStoryViewModel> Stories { get; set; }
    /// <summary>
    /// The hour totals are plain stored values set by whoever fills the model. They are not
    /// computed from Stories here.
    /// </summary>
    public decimal TotalEstimatedHours { get; set; }
    public decimal TotalActualHours { get; set; }
    public decimal? EstimatedNumberOfSprints { get; set; }
    public decimal? EstimatedCost { get; set; }
    public decimal? ActualCost { get; set; }
    public string ProjectEpicId { get; set; }
    public string ProjectId { get; set; }
}
