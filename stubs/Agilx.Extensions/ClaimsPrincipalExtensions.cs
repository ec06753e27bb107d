// Stand-in for the maker's extension library (Agilx.Extensions, not served by any registry): the signed-in user's id.
using System.Security.Claims;

namespace Agilx.Extensions;

public static class ClaimsPrincipalExtensions
{
    public static string? GetUserId(this ClaimsPrincipal user) => user.FindFirst(ClaimTypes.NameIdentifier)?.Value;
}
