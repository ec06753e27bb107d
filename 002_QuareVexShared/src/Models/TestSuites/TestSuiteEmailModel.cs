/*
 * Holds a test suite email's subject, body and recipients, each recipient carrying an address and
 * a name.
 */
namespace QuareVex.Shared.Models.TestSuites;

public class TestSuiteEmailModel
{
    public string Subject { get; set; }
    public string Body { get; set; }
    public List<TestSuiteEmailTargetModel> Targets { get; set; }
    public string TestSuiteId { get; set; }
}

/// <summary>
/// One email recipient, given by address and first and last name.
/// </summary>
public class TestSuiteEmailTargetModel
{
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
