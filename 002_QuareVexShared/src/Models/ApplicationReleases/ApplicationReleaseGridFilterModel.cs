/*
 * Filters release grids by search text, client ids, application and published state; ClientIds has
 * no initializer, so it is null unless set.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseGridFilterModel
{
    public string SearchText { get; set; }
    public List<string> ClientIds { get; set; }
    public string ApplicationId { get; set; }
    public bool ShowPublished { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
