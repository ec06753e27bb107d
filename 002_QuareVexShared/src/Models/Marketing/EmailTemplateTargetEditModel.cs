/*
 * A recipient being edited, tied to its template by TemplateId.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateTargetEditModel
{
    public string Id { get; set; }
    public string TemplateId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Company { get; set; }
}
