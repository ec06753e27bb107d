/*
 * Rebuilds the signed-in user in the client from a UserInfo persisted in component state under the
 * key "UserInfo". If that entry is absent or null, the user stays anonymous. The state is fixed at
 * construction, and every call returns the same completed task.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace QuareVex.Client;

class
    PersistentAuthenticationStateProvider
    : AuthenticationStateProvider {
    /// <summary>
    /// A ClaimsIdentity with no authentication type reports IsAuthenticated as false, which makes
    /// this the anonymous state.
    /// </summary>
    private static readonly Task<AuthenticationState> defaultUnauthenticatedTask =
        Task.FromResult<AuthenticationState>(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity())));

    #region Fields

    private readonly Task<AuthenticationState> authenticationStateTask = defaultUnauthenticatedTask;

    #endregion

    public PersistentAuthenticationStateProvider(PersistentComponentState state) {
        if (!state.TryTakeFromJson<UserInfo>(nameof(UserInfo), out var userInfo) || userInfo is null)
            return;

        var claims = new List<Claim>();
        claims.Add(new Claim(ClaimTypes.NameIdentifier, userInfo.UserId));
        // Email fills both the Name and Email claims, so User.Identity.Name returns the email
        // address.
        claims.Add(new Claim(ClaimTypes.Name, userInfo.Email));
        claims.Add(new Claim(ClaimTypes.Email, userInfo.Email));
        foreach (var claim in userInfo.CustomClaims) {
            claims.Add(new Claim(claim.Key, claim.Value));
        }

        var claimsArray = claims.ToArray();
        // Passing an authentication type here is what makes the identity count as authenticated.
        authenticationStateTask = Task.FromResult(
            new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claimsArray,
                nameof(PersistentAuthenticationStateProvider)))));
    }

    public override Task<AuthenticationState> GetAuthenticationStateAsync() =>
        authenticationStateTask;
}
