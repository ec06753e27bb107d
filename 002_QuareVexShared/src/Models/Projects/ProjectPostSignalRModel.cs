/*
 * Payload naming a post, the acting user and the action taken, typed for SignalR messaging.
 */
using QuareVex.Shared.Enums;

namespace QuareVex.Shared.Models.Projects;

public class ProjectPostSignalRModel
{
    public string? PostId { get; set; }

    public string? UserId { get; set; }
    public string? UserDisplayName { get; set; }
    public DiscussionPostSignalRActionEnum Action { get; set; }
}
