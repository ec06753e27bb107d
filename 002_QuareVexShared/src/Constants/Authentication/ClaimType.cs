/*
 * Keys for the claims carried by an authenticated user; the key strings are fixed text.
 */
namespace QuareVex.Shared.Constants.Authentication;

public static class ClaimType
{
    /// <summary>
    /// Same value as System.Security.Claims.ClaimTypes.NameIdentifier, so reading the claim through
    /// either name finds the same claim.
    /// </summary>
    public const string UserId = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
    public const string DisplayName = "display_name";
    public const string AccountType = "AccountType";
    public const string ImpersonatedById = "ImpersonatedById";
    public const string ProfileImageUrl = "ProfileImageUrl";
    public const string ProfileImageFileServiceId = "ProfileImageFileServiceId";
    public const string TenantId = "TenantId";
    public const string Permission = "Permission";
    public const string FullName = "FullName";
}
