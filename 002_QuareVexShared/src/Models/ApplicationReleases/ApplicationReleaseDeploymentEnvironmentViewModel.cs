/*
 * An environment's name and URL, used by deployments and applications alike.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseDeploymentEnvironmentViewModel
{
    public string EnvironmentName { get; set; }
    public string Url { get; set; }
}
