/*
 * Carries the search text and Telerik paging/sorting request for the SendGrid events grid.
 */
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Sendgrid;

public class SendgridEventsGridFilterModel {
    public string SearchText { get; set; }
    public DataSourceRequest DataSourceRequest { get; set; }
}
