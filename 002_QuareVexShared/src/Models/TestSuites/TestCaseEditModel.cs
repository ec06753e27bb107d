/*
 * Binds a test case row, along with its pass state, comment and counts of files and results for
 * display.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.TestSuites;

public class TestCaseEditModel
{
    public string Id { get; set; }
    [Required]
    public string Name { get; set; }
    public string TestCaseSectionId { get; set; }
    public int Order { get; set; }
    public bool? IsPassed { get; set; }
    public string Comment { get; set; }
    public int NumberOfFiles { get; set; }
    public int NumberPassedTests { get; set; }
    public int NumberFailedTests { get; set; }
    public string TestSuiteId { get; set; }
    /// <summary>
    /// Only Id, Name, TestCaseSectionId and Order reach the entity. An Order of 0 is stored as
    /// int.MaxValue, so an unset order takes the largest int value rather than 0.
    /// </summary>
    public TestCase ToEntity()
    {
        return new TestCase
        {
            Id = Id,
            Name = Name,
            TestCaseSectionId = TestCaseSectionId,
            Order = Order == 0 ? int.MaxValue : Order,
        };
    }
}
