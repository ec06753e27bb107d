/*
 * Holds the choices for copying an existing statement of work: the source id, the new title,
 * client and project, and whether to create a new project and its stories.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowCopyModel
{
    public string SourceSowId { get; set; }
    public string NewSowTitle { get; set; }
    public string NewSowClientId { get; set; }
    public string NewSowProjectId { get; set; }
    public bool CreateNewProject { get; set; }
    public string NewProjectName { get; set; }
    public bool CreateNewProjectStories { get; set; }
}
