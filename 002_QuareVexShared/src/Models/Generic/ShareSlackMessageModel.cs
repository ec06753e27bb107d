/*
 * Holds a message to share in Slack, requiring a target channel, with optional user ids and a
 * link.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Generic;

public class ShareSlackMessageModel
{
    public string Title { get; set; }
    public string Message { get; set; }
    public List<string> SlackUserIds { get; set; }

    [Required]
    public string SlackChannel { get; set; }

    public string Url { get; set; }
}
