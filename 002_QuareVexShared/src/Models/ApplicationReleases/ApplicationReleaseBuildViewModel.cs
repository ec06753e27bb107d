/*
 * One build's state within a release: its application, its environment, and separate flags for
 * sync, progress and failure.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseBuildViewModel
{
    public string BuildId { get; set; }
    public string ApplicationName { get; set; }
    public string EnvironmentName { get; set; }
    public bool InSync { get; set; }
    public bool InProgress { get; set; }
    public bool IsFailedBuild { get; set; }
}
