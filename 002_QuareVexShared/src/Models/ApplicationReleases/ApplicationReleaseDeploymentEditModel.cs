/*
 * One application's deployment within a release; its Environments list starts empty rather than
 * null.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseDeploymentEditModel
{
    public string Id { get; set; }
    public string ApplicationId { get; set; }
    public string ApplicationName { get; set; }
    public string DeploymentType { get; set; }
    public List<ApplicationReleaseDeploymentEnvironmentViewModel> Environments { get; set; } = new();
    /// <summary>
    /// An unnamed pair of a flag and a text, read as Item1 and Item2; it is (false, null) until
    /// set.
    /// </summary>
    public (bool, string) CanMerge { get; set; }
}
