/*
 * Binds a test case section within a test suite, with Name required.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.TestSuites;

public class TestCaseSectionEditModel
{
    public string Id { get; set; }
    [Required]
    public string Name { get; set; }
    public string TestSuiteId { get; set; }
    public int Order { get; set; }
    /// <summary>
    /// Copies the fields into a TestCaseSection. An Order of 0 becomes int.MaxValue instead of
    /// being kept as 0.
    /// </summary>
    public TestCaseSection ToEntity()
    {
        return new TestCaseSection
        {
            Id = Id,
            Name = Name,
            TestSuiteId = TestSuiteId,
            Order = Order == 0 ? int.MaxValue : Order
        };
    }
}
