/*
 * Points to a financial record and its sprint, for use as a source to copy from.
 */
namespace QuareVex.Shared.Models.Sprints;

public class SprintFinancialCopyFromModel {
    public string FinancialId { get; set; }
    public string SprintId { get; set; }
    public string SprintName { get; set; }
}
