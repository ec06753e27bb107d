/*
 * Holds one user's result for a test case, with display data such as the user name, file count and
 * story status.
 */
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.TestSuites;

public class TestCaseUserInputEditModel
{
    public string Id { get; set; }
    public string TestCaseId { get; set; }
    public bool? IsPassed { get; set; }
    public string Comment { get; set; }
    public string StoryId { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public string UserName { get; set; }
    public int NumberOfFiles { get; set; }
    public string StoryStatusId { get; set; }
    public string StoryStatusName { get; set; }
    /// <summary>
    /// StoryId goes into ProjectStoryId. Only the id, comment, test case id and pass state are
    /// copied, so the display fields never reach the entity.
    /// </summary>
    public TestCaseUserInput ToEntity()
    {
        return new TestCaseUserInput
        {
            Id = Id,
            Comment = Comment,
            ProjectStoryId = StoryId,
            TestCaseId = TestCaseId,
            IsPassed = IsPassed
        };
    }
}
