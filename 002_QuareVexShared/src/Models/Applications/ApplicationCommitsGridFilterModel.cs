/*
 * Pairs an application id with the Telerik grid request for that application's commits.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Applications;

public class ApplicationCommitsGridFilterModel
{
    public string ApplicationId { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
