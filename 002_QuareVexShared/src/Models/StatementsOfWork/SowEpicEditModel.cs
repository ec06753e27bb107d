/*
 * Binds the form for an epic within a statement of work, linking it to a project and a project
 * epic. Only Title is required, and SortOrder defaults to 0.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowEpicEditModel
{
    public string EpicId { get; set; }
    public string StatementOfWorkId { get; set; }
    [Required(ErrorMessage = "Title is required")]
    public string Title { get; set; }
    public string Description { get; set; }
    public string InternalNote { get; set; }
    public string ProjectId { get; set; }
    public string ProjectEpicId { get; set; }
    public int SortOrder { get; set; }
    public decimal? EstimatedNumberOfSprints { get; set; }
    public decimal? EstimatedCost { get; set; }
}
