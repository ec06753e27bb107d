/*
 * Holds an email template for display, with its Razor template names, subject, creator and last
 * editor, send state and target count, and its fields and attachments.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateViewModel
{
    public string Id { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public bool IsActive { get; set; }
    public string TenantId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string RazorTemplateName { get; set; }
    public string RazorTemplateFQDN { get; set; }
    public string CreatedById { get; set; }
    public string CreatedByName { get; set; }
    public string LastModifiedById { get; set; }
    public string LastModifiedByName { get; set; }
    public string Subject { get; set; }
    public int TotalTargets { get; set; }
    public bool IsSent { get; set; }
    public DateTime? DateSentUtc { get; set; }
    /// <summary>
    /// Neither list has an initializer, so both stay null until they are set.
    /// </summary>
    public List<EmailTemplateFieldViewModel> Fields { get; set; }
    public List<EmailTemplateAttachmentViewModel> Attachments { get; set; }
}
