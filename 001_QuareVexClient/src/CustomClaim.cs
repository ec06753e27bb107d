/*
 * A key and value that PersistentAuthenticationStateProvider turns into one Claim of type Key.
 */
namespace QuareVex.Client;

public class CustomClaim
{
    public string? Key { get; set; }
    public string? Value { get; set; }
}
