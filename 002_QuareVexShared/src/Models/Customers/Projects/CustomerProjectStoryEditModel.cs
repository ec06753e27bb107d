/*
 * A story within an epic and a project; IsActive is nullable, so an unset value stays distinct
 * from false.
 */
namespace QuareVex.Shared.Models.Customers.Projects;

public class CustomerProjectStoryEditModel
{
	public string EpicStoryId { get; set; }
	public string EpicId { get; set; }
	public string ProjectId { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public bool? IsActive { get; set; }
	public string PriorityId { get; set; }
}
