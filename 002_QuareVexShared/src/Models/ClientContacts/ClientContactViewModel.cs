/*
 * A contact for display: the same fields as the edit model, minus ClientId and Notes.
 */
namespace QuareVex.Shared.Models.ClientContacts;

public class ClientContactViewModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Title { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
}
