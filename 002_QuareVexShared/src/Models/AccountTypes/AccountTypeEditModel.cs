/*
 * Holds an account type for editing; both permission lists start empty rather than null.
 */
namespace QuareVex.Shared.Models.AccountTypes;

public class AccountTypeEditModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public List<string> PermissionsAllowed { get; set; } = new();
    public List<string> PermissionsDefaulted { get; set; } = new();
}
