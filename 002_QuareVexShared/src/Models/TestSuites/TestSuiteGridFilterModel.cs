/*
 * Holds the test suite grid's search text, closed toggle, project filter and DataSourceRequest.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.TestSuites;

public class TestSuiteGridFilterModel
{
    public string SearchText { get; set; }
    public bool ShowClosed { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
    public List<string> ProjectIds { get; set; }
}
