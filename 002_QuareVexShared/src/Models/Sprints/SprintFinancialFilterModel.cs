/*
 * Carries the sprint ids used to filter financial records.
 */
namespace QuareVex.Shared.Models.Sprints;

public class SprintFinancialFilterModel {
    public List<string> SprintIds { get; set; }
}
