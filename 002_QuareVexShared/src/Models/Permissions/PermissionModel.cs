/*
 * One claim for a user or a role, with display text, a group, and whether the claim is assigned.
 */
namespace QuareVex.Shared.Models.Permissions;

public class PermissionModel
{
    public string UserId { get; set; }
    public string RoleId { get; set; }
    public string ClaimType { get; set; }
    public string ClaimValue { get; set; }
    public string ClaimDisplayName { get; set; }
    public string ClaimDescription { get; set; }
    public string Group { get; set; }
    public string Description { get; set; }
    public bool Assigned { get; set; }
}
