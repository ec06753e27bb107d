/*
 * Account type names as display strings; Policies repeats the same three texts.
 */
namespace QuareVex.Shared.Constants.Authentication;

public static class AccountType
{
    public const string SystemAdmin = "System Admin";
    public const string CompanyUser = "Company User";
    public const string CustomerUser = "Customer User";
}
