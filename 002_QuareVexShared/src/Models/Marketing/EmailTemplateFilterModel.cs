/*
 * Carries the search text and inactive toggle for listing email templates.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateFilterModel
{
    public string SearchText { get; set; }
    public bool ShowInactive { get; set; }
}
