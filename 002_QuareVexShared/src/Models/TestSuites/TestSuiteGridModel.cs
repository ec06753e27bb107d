/*
 * One test suite row, with its environment and project names and the total and per-user issue
 * counts. It also shows whether the current user has completed the suite, and when.
 */
namespace QuareVex.Shared.Models.TestSuites;

public class TestSuiteGridModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public DateTime? StartDateUtc { get; set; }
    public DateTime? EndDateUtc { get; set; }
    public bool IsClosed { get; set; }
    public bool IsUserCompleted { get; set; }
    public string EnvironmentName { get; set; }
    public string ProjectName { get; set; }
    public string EnvironmentUrl { get; set; }
    public int NumberOfTotalIssues { get; set; }
    public int NumberOfUserIssues { get; set; }
    public bool IsVisibleToClient { get; set; }
    public DateTime? UserCompletedDateUtc { get; set; }
}
