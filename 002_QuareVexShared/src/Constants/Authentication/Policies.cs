/*
 * Authorization policy names; the first three repeat the AccountType texts word for word.
 */
namespace QuareVex.Shared.Constants.Authentication;

public static class Policies
{
    public const string SystemAdmin = "System Admin";
    public const string CustomerUser = "Customer User";
    public const string CompanyUser = "Company User";
    /// <summary>
    /// The last three are free-text names and do not follow the "Permissions." pattern used in
    /// Permissions.
    /// </summary>
    public const string CompanyOrSystemAdmin = "Company or System Admin";
    public const string EditUsers = "Edit User or Edit Client Details";
    public const string Impersonate = "Impersonate users";
}
