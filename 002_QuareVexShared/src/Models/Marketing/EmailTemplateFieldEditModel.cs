/*
 * Holds one email template field as edited: which template and tenant it belongs to, its field
 * type, the Razor property name and value it supplies, and its display order, active and required
 * settings.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateFieldEditModel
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
