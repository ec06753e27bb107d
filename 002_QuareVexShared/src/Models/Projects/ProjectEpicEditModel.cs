/*
 * An epic being edited, with its status given by id and an integer DisplayOrder.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectEpicEditModel
{
    public string EpicId { get; set; }
    public string ProjectId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string EpicStatusId { get; set; }
    public int DisplayOrder { get; set; }
}
