/*
 * Builds a test suite's full view as a tree of sections, each holding its test cases.
 */
namespace QuareVex.Shared.Models.TestSuites;

public class TestSuiteModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public DateTime? StartDateUtc { get; set; }
    public DateTime? EndDateUtc { get; set; }
    public bool IsClosed { get; set; }
    public string EnvironmentUrl { get; set; }
    public bool IsUserCompleted { get; set; }
    /// <summary>
    /// Starts as an empty list, so the list of sections is never null unless it is set to null.
    /// </summary>
    public List<TestCaseSectionModel> TestCaseSections { get; set; } = new();
}

public class TestCaseSectionModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Each section starts with a blank TestCaseEditModel, ready to be bound to a new-test-case
    /// input.
    /// </summary>
    public TestCaseEditModel NewTestCaseEditModel { get; set; } = new();
    public List<TestCaseEditModel> TestCases { get; set; } = new();
}
