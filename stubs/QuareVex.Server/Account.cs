// Stand-in for the QuareVex server (host): the sign-in stand-in (a cookie with the claims the client checks) and the UserInfo persisted into each page.
using System.Net;
using System.Security.Claims;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Mvc;
using QuareVex.Client;
using QuareVex.Shared.Constants.Authentication;
using SharedClaimTypes = QuareVex.Shared.Constants.Authentication.ClaimTypes;

namespace QuareVex.Server;

public static class Account
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/", (ClaimsPrincipal user) => Results.Redirect(
            user.Identity?.IsAuthenticated != true ? "/Account/Login?returnUrl=%2F"
            : user.HasClaim(ClaimType.AccountType, AccountType.CompanyUser) || user.HasClaim(ClaimType.AccountType, AccountType.SystemAdmin) ? "/Dashboard"
            : "/customerdashboard"));

        app.MapGet("/Account/Login", (Store store, string? returnUrl) =>
        {
            string options;
            lock (store)
                options = string.Concat(store["User"].Select(u => $"<option value=\"{WebUtility.HtmlEncode(Store.Id(u))}\">{WebUtility.HtmlEncode($"{Store.NameOf(u)} ({u["email"]})")}</option>"));
            return Results.Content($"""
                <!DOCTYPE html>
                <html lang="en"><head><meta charset="utf-8" /><title>Sign in</title><link rel="stylesheet" href="/lib/bootstrap/dist/css/bootstrap.min.css" /></head>
                <body class="p-5"><form method="post" class="mx-auto" style="max-width: 28rem;">
                <h1 class="h4 mb-3">Sign in</h1>
                <select name="userId" class="form-select mb-3">{options}</select>
                <input type="hidden" name="returnUrl" value="{WebUtility.HtmlEncode(returnUrl)}" />
                <button type="submit" class="btn btn-primary">Sign in</button>
                </form></body></html>
                """, "text/html");
        });

        app.MapPost("/Account/Login", async (HttpContext http, Store store, [FromForm] string userId, [FromForm] string? returnUrl) =>
        {
            ClaimsPrincipal? principal;
            lock (store)
                principal = store.Find("User", userId) is { } user ? Principal(store, user) : null;
            if (principal == null)
                return Results.Redirect("/Account/Login?returnUrl=" + Uri.EscapeDataString(returnUrl ?? "/"));
            await http.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
            return Results.Redirect(string.IsNullOrEmpty(returnUrl) ? "/" : returnUrl);
        }).DisableAntiforgery();

        app.MapPost("/Account/Logout", async (HttpContext http, [FromForm] string? returnUrl) =>
        {
            await http.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            return Results.Redirect("/Account/Login?returnUrl=" + Uri.EscapeDataString("/" + returnUrl));
        }).DisableAntiforgery();
    }

    /// <summary>The claims of a stored user; account types are names, kept in AccountTypes and AccountType (by name or account type id).</summary>
    public static ClaimsPrincipal Principal(Store store, JsonObject user, string? impersonatedById = null)
    {
        var email = (user["email"] ?? user["userName"])?.ToString() ?? "";
        var claims = new List<Claim>
        {
            new(System.Security.Claims.ClaimTypes.NameIdentifier, Store.Id(user)!),
            new(System.Security.Claims.ClaimTypes.Name, email),
            new(System.Security.Claims.ClaimTypes.Email, email),
            new(ClaimType.DisplayName, Store.NameOf(user) ?? email),
            new(ClaimType.FullName, Store.NameOf(user) ?? email)
        };
        var accountTypes = Values(user["accountTypes"]).Concat(Values(user["accountType"]))
            .Select(a => store.Find("AccountType", a) is { } type ? Store.NameOf(type)! : a).Distinct();
        claims.AddRange(accountTypes.Select(a => new Claim(ClaimType.AccountType, a)));
        claims.AddRange(Values(user["permissions"]).Select(p => new Claim(ClaimType.Permission, p)));
        foreach (var (type, value) in new[] { (ClaimType.TenantId, user["tenantId"]?.ToString()), (ClaimType.ProfileImageUrl, user["profileImageUrl"]?.ToString()), (ClaimType.ImpersonatedById, impersonatedById) })
            if (!string.IsNullOrEmpty(value))
                claims.Add(new Claim(type, value));
        return new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme));
    }

    private static IEnumerable<string> Values(JsonNode? node) => node switch
    {
        JsonArray array => array.Select(v => v?.ToString()).OfType<string>(),
        JsonValue value when value.ToString() is { Length: > 0 } text => [text],
        _ => []
    };
}

/// <summary>Persists the signed-in user as UserInfo for the client's PersistentAuthenticationStateProvider.</summary>
public sealed class PersistingAuthenticationStateProvider : ServerAuthenticationStateProvider, IDisposable
{
    private readonly PersistentComponentState _state;
    private readonly PersistingComponentStateSubscription _subscription;

    public PersistingAuthenticationStateProvider(PersistentComponentState state)
    {
        _state = state;
        _subscription = state.RegisterOnPersisting(PersistUserInfo, RenderMode.InteractiveWebAssembly);
    }

    private async Task PersistUserInfo()
    {
        var user = (await GetAuthenticationStateAsync()).User;
        if (user.Identity?.IsAuthenticated != true)
            return;
        _state.PersistAsJson(nameof(UserInfo), new UserInfo
        {
            UserId = user.FindFirst(System.Security.Claims.ClaimTypes.NameIdentifier)!.Value,
            Email = user.FindFirst(System.Security.Claims.ClaimTypes.Email)?.Value ?? "",
            CustomClaims = user.Claims.Where(c => SharedClaimTypes.List.Contains(c.Type) && c.Type != ClaimType.UserId)
                .Select(c => new CustomClaim { Key = c.Type, Value = c.Value }).ToList()
        });
    }

    public void Dispose() => _subscription.Dispose();
}
