/*
 * Stories, notes and test suite of a release; the story list starts empty rather than null.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseWorkItemsModel
{
    public List<ProjectStory> Stories { get; set; } = new();
    public string Notes { get; set; }
    public string TestSuiteId { get; set; }
    public string TestSuiteName { get; set; }
}
