/*
 * Picks the input control kind: Text is 0, TextArea 1.
 */
namespace QuareVex.Shared.Models.Marketing;

public enum TemplateControlType
{
	Text,
	TextArea
}
