/*
 * Pairs a release id with the Telerik grid request for that release's commits.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseCommitsGridFilterModel
{
    public string ReleaseId { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
