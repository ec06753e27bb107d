/*
 * Plain data holder for a file attached to an email template: identifiers, size, upload details,
 * content type and link. Every member is nullable and nothing is computed.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateAttachmentViewModel
{
    public string? Id { get; set; }

    public string? Name { get; set; }

    public long? FileSize { get; set; }

    public DateTime? CreatedDate { get; set; }

    public string? AddedById { get; set; }
    public string? AddedByName { get; set; }
    public string? TemplateId { get; set; }

    public string? AzureFileId { get; set; }
    public string? ContentType { get; set; }
    public string? Url { get; set; }
    public string? OriginalFileName { get; set; }
}
