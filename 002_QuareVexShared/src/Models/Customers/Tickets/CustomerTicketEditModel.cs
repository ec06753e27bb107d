using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Customers.Tickets;

/// <summary>
/// Customer ticket form; name, type and project are required.
/// </summary>
public class CustomerTicketEditModel
{
	public string Id { get; set; }

	/// <summary>
	/// The company that owns the ticket if the ticket is being viewed by a system admin
	/// </summary>
	public string ClientId { get; set; }

	[Required(ErrorMessage = "Name is required")]
	public string Name { get; set; }

	public string Description { get; set; }

	[Required(ErrorMessage = "Type is required")]
	public string TypeId { get; set; }

	/// <summary>
	/// Severity and status are optional on the form.
	/// </summary>
	public string SeverityId { get; set; }

	public bool IsActive { get; set; }

	[Required(ErrorMessage = "Project is required")]
	public string ProjectId { get; set; }

	public string StatusId { get; set; }
	
	/// <summary>
	/// Number for display, separate from the string Id.
	/// </summary>
	public long TicketNumber { get; set; }

	/// <summary>
	/// Users to watch the ticket; may be null.
	/// </summary>
	public List<string> WatcherUserIds { get; set; }
}
