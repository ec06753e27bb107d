using System.Collections.Generic;
using Telerik.DataSource;

namespace QuareVex.Shared.Models.Customers.Tickets;

/// <summary>
/// Customer ticket grid query. DataSourceRequest starts as a new instance, so it is never null when
/// the object is first built.
/// </summary>
public class CustomerTicketGridFilterModel
{
	public string SearchText { get; set; }

	public bool ShowInactive { get; set; }
	
	public bool ShowUnread { get; set; }

	/// <summary>
	/// The status ids to use for filtering the tickets
	/// </summary>
	public List<string> StatusIds { get; set; }
	
	/// <summary>
	/// Null or empty lists are passed through here as they are.
	/// </summary>
	public List<string> ProjectIds { get; set; }

	public DataSourceRequest DataSourceRequest { get; set; } = new();
}
