/*
 * A note row: title, creator and optional creation date.
 */
namespace QuareVex.Shared.Models.Projects;

public class ProjectNoteGridViewModel
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? CreatedDate { get; set; }
}
