/*
 * A release being edited: client, test suite, notes, visibility flag, background job id and its
 * deployments, whose list starts empty rather than null.
 */
namespace QuareVex.Shared.Models.ApplicationReleases;

public class ApplicationReleaseEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ClientId { get; set; }
    public string TestSuiteId { get; set; }
    public string Notes { get; set; }
    public bool IsVisibleToClient { get; set; }
    public string BackgroundJobId { get; set; }
    public List<ApplicationReleaseDeploymentEditModel> Deployments { get; set; } = new();
}
