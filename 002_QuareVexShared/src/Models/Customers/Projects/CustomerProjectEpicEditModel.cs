/*
 * An epic being edited within a project, keyed by EpicId.
 */
namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectEpicEditModel
{
	public string EpicId { get; set; }
	public string ProjectId { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
}
