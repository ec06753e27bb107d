/*
 * Reads claims from a principal or a claim sequence. GetValue returns the value of the first
 * matching claim, or null if there is none, and GetId and GetTenantId apply it to the
 * NameIdentifier type and a custom TenantId type.
 */
using System.Security.Claims;

namespace QuareVex.Shared.Extensions
{
    public static class ClaimsExtensions
    {
        public static string GetId(this ClaimsPrincipal user)
        {
            return user.Claims.GetValue(ClaimTypes.NameIdentifier);
        }

        public static string GetTenantId(this ClaimsPrincipal user)
        {
            return user.Claims.GetValue("TenantId");
        }

        public static string? GetValue(this IEnumerable<Claim> claims, string claimName)
        {
            return claims.Where(m => m.Type == claimName).Select(m => m.Value).FirstOrDefault();
        }

        /// <summary>
        /// True when any claim of the named type has one of the listed values; an empty value list
        /// gives false.
        /// </summary>
        public static bool HasClaimAnyValue(this IEnumerable<Claim> claims, string claimName, params string[] claimValues)
        {
            return claims.Where(m => m.Type == claimName && claimValues.Contains(m.Value)).Any();
        }

        public static bool HasAnyClaim(this IEnumerable<Claim> claims, params string[] claimNames)
        {
            return claims.Where(m => claimNames.Contains(m.Type)).Any();
        }
    }
}
