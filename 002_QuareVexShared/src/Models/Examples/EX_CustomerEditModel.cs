/*
 * An example customer form model. Required makes validation fail on a null, empty or
 * whitespace-only first name, last name or email, with the given messages; IsActive is not
 * checked.
 */
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Shared.Models.Examples;

public class EX_CustomerEditModel
{
    public string Id { get; set; }

    [Required(ErrorMessage = "First name is required")]
    public string FirstName { get; set; }

    [Required(ErrorMessage = "Last name is required")]
    public string LastName { get; set; }

    [Required(ErrorMessage = "Email is required")]
    public string Email { get; set; }

    public bool IsActive { get; set; }
}
