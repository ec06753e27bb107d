/*
 * A user row in a grid; its account types are a list of strings that starts null.
 */
namespace QuareVex.Shared.Models.Users;

public class UserGridModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public List<string> AccountTypes { get; set; }
    public bool IsActive { get; set; }
}
