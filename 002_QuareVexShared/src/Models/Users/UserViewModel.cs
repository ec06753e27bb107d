/*
 * A user's names and email plus project access: an all-projects flag and the allowed project ids,
 * which start empty.
 */
namespace QuareVex.Shared.Models.Users;

public class UserViewModel
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public bool AllProjectsAllowed { get; set; }
    public List<string> AllowedProjectIds { get; set; } = new();
}
