/*
 * Pairs a Slack user id with a display name.
 */
namespace QuareVex.Shared.Models.Slack;

public class SlackUserModel {
    public string UserId { get; set; }
    public string DisplayName { get; set; }
}
