/*
 * Id and name of one account type row in a grid.
 */
namespace QuareVex.Shared.Models.AccountTypes;

public class AccountTypeGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
}
