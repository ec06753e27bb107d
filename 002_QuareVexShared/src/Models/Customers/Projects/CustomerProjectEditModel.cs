/*
 * Form model for creating or renaming a project; only Name is required, so CustomerDescription and
 * ProjectId may stay null.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities

;

namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectEditModel
{
	[Required(ErrorMessage = "Project name is required")]
	public string Name { get; set; }

	public string CustomerDescription { get; set; }

	public string ProjectId { get; set; }
}
