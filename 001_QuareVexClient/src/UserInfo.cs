/*
 * Details of the signed-in user, read at startup to build that user's claims.
 */
namespace QuareVex.Client;

public class UserInfo
{
    public required string UserId { get; set; }
    public required string Email { get; set; }
    public List<CustomClaim> CustomClaims { get; set; } = [];
}
