/*
 * A web contact submission, with its message, status id and optional creation date.
 */
namespace QuareVex.Shared.Models.WebContacts;

public class WebContactViewModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Message { get; set; }
    public string StatusId { get; set; }
    public DateTime? DateCreatedUtc { get; set; }
}
