/*
 * Holds one email template field for display, with the same members as the edit model: owning
 * template and tenant, field type, Razor property name and value, order, active and required
 * flags.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateFieldViewModel
{
    public string Id { get; set; }
    public DateTime DateCreatedUtc { get; set; }
    public string TenantId { get; set; }
    public string TemplateId { get; set; }
    public virtual EmailTemplate Template { get; set; }
    public string FieldType { get; set; }
    public string RazorPropertyName { get; set; }
    public string RazorPropertyValue { get; set; }
    public bool IsActive { get; set; }
    public int DisplayOrder { get; set; }
    public bool Required { get; set; }
}
