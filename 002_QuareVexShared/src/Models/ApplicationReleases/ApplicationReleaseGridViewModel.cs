/*
 * One release row in a grid, with its dates, sign-off and publish details, and the state of each
 * build.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string DeploymentType { get; set; }
    public string ClientName { get; set; }
    public int NumberOfDeployments { get; set; }
    public DateTime? DateCreatedUtc { get; set; }
    public DateTime? DateClientNotifiedUtc { get; set; }
    public DateTime? SignedOffDateUtc { get; set; }
    public string SignedOffBy { get; set; }
    public DateTime? PublishDateUtc { get; set; }
    public bool PublishImmediately { get; set; }
    public bool HasHotfix { get; set; }

    /// <summary>
    /// Starts empty, so a row with no builds gives an empty list rather than null.
    /// </summary>
    public List<ApplicationReleaseBuildViewModel> Builds { get; set; } = new();
    public bool IsPublishInProgress { get; set; }
    public bool IsPublishFailedBuild { get; set; }
    /// <summary>
    /// Nullable, so "not yet known" (null, the default) stays distinct from false.
    /// </summary>
    public bool? HasCommits { get; set; }
    public bool IsLoaded { get; set; }
}
