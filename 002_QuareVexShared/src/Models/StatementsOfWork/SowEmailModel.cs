/*
 * Holds an outgoing statement-of-work email: recipients, subject, body and the ids of the
 * attachments to include.
 */
namespace QuareVex.Shared.Models.StatementsOfWork;

public class SowEmailModel
{
    public string SowId { get; set; }
    public List<string> Targets { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public List<string> AttachmentIds { get; set; }
}
