/*
 * Name/value pair for a Slack channel choice.
 */
namespace QuareVex.Shared.Models.Slack;

public class SlackChannelModel {
    public string Name { get; set; }
    public string Value { get; set; }
}
