/*
 * An example customer grid row: id, names and email.
 */
namespace QuareVex.Shared.Models.Examples;

public class EX_CustomerGridModel
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
}
