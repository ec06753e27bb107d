/*
 * An email template being edited, with its Razor template name, sent state and fields; Fields has
 * no initializer, so it starts null.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Subject { get; set; }
    public string Description { get; set; }
    public string RazorTemplateName { get; set; }
    public bool IsSent { get; set; }
    public DateTime? DateSentUtc { get; set; }
    public List<EmailTemplateFieldEditModel> Fields { get; set; }
}
