/*
 * An application being edited: its name, active flag, client, DevOps project and repository ids,
 * three Slack channel ids (one per event kind) and its environments. The environments reuse the
 * release environment view model, and the list starts empty.
 */
using QuareVex.Shared.Models.ApplicationReleases;

namespace QuareVex.Shared.Models.Applications;

public class ApplicationEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsActive { get; set; }
    public string Description { get; set; }
    public string ClientId { get; set; }
    public string DevOpsTeamProjectId { get; set; }
    public string DevOpsRepositoryId { get; set; }
    public string SlackChannelIdForReleaseAlerts { get; set; }
    public string SlackChannelIdForBuildEvents { get; set; }
    public string SlackChannelIdForPullRequestEvents { get; set; }
    public List<ApplicationReleaseDeploymentEnvironmentViewModel> Environments { get; set; } = new();
}
