/*
 * One story log entry with author, time, message and URL. Its CommitDeploymentLocation is not
 * nullable, unlike the one on the story model.
 */
using QuareVex.Shared.Enums;

namespace QuareVex.Shared.Models.Projects;

public class ProjectStoryLogViewModel
{
    public string? Id { get; set; }
    public DateTime? DateCreatedUtc { get; set; }
    public string? CreatedById { get; set; }
    public string? CreatedByName { get; set; }
    public string? Message { get; set; }
    public string? Url { get; set; }
    public CommitDeploymentLocation CommitDeploymentLocation { get; set; }
}
