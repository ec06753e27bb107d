/*
 * A project note being edited, carrying the project's id and name.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectNoteEditModel
{
    public string Id { get; set; }
    public string ProjectId { get; set; }
    public string ProjectName { get; set; }
    public string Title { get; set; }
    public string Content { get; set; }
}
