/*
 * A recipient for display, without its template id.
 */
namespace QuareVex.Shared.Models.Marketing;

public class EmailTemplateTargetViewModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Company { get; set; }
}
