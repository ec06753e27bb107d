/*
 * Read model for a project's name, customer description, creation date and type, plus the id and
 * display name of its creator, product owner and lead developer.
 */
using System;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectDetailsModel
{
	public string ProjectId { get; set; }

	public string ProjectName { get; set; }

	public string CustomerDescription { get; set; }

	public string CreatedById { get; set; }

	public string CreatedByName { get; set; }

	public string ProductOwnerId { get; set; }

	public string ProductOwnerName { get; set; }

	public string LeadDeveloperId { get; set; }

	public string LeadDeveloperName { get; set; }
	
	public DateTime? DateCreatedUtc { get; set; }

	public string TypeId { get; set; }
}
