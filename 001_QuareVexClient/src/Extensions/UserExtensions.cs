/*
 * Checks a user's claims for a permission or an account type.
 */
using System.Security.Claims;

namespace QuareVex.Client.Extensions;

public static class UserExtensions
{
    public static bool HasPermission(this ClaimsPrincipal claimsPrincipal, string permission)
    {
        // Permission claims may hold comma-separated lists; entries aren't trimmed, and the
        // ToUpper comparison ignores case.
        var permissions = claimsPrincipal.Claims
            .Where(c => c.Type == "Permission")
            .SelectMany(claim => claim.Value.Split(','))
            .ToList();
        bool hasPermission = permissions.Any(p => p.ToUpper() == permission.ToUpper());
        return hasPermission;
    }

    public static bool HasAccountType(this ClaimsPrincipal claimsPrincipal, string accountType)
    {
        // Account types match exactly, case included.
        return claimsPrincipal.Claims
            .Where(c => c.Type == "AccountType")
            .Any(m => m.Value == accountType);
    }
}
