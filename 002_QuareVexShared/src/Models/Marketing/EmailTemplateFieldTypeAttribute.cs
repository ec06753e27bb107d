/*
 * Marks a template field with its control type, display order, whether it is generated from the
 * database, and whether it is required. The primary-constructor arguments seed the properties,
 * which can still be set later.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateFieldTypeAttribute(
    TemplateControlType controlType,
    int displayOrder,
    bool generatedFromDatabase,
    bool required) : Attribute
{
    public TemplateControlType ControlType { get; set; } = controlType;
    public int DisplayOrder { get; set; } = displayOrder;
    public bool GeneratedFromDatabase { get; set; } = generatedFromDatabase;
    public bool Required { get; set; } = required;
}
