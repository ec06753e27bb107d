/*
 * Carries a file's bytes and name, plus the project and sprint it belongs to, for a billable
 * attachment.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksBillableAttachmentModel {
    public byte[] Attachment { get; set; }
    public string FileName { get; set; }
    public string ProjectId { get; set; }
    public string SprintId { get; set; }
}
