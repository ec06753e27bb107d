/*
 * Boots the application in-process through WebApplicationFactory. An unsigned request to the root
 * must come back as a redirect to /Account/Login. After a login post as the system admin, a real
 * page and an unknown path are both fetched. The user info each prerendered page persists is
 * decoded, and its claims are run through the application's own authorization service.
 */
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using QuareVex.Client;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;
using Xunit;

namespace QuareVex.Tests;

// Through the host stand-in in-process, unsigned visitors are sent to sign-in and a signed-in
// System Admin gets pages, also the not-found one, whose persisted UserInfo carries the claims PolicyConfig checks.
public class HostSignInTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _factory;

    public HostSignInTests(WebApplicationFactory<Program> factory) => _factory = factory;

    [Fact]
    public async Task Unsigned_visitor_is_sent_to_sign_in()
    {
        // Redirects are not followed, so the 302 and its Location header are seen as sent.
        var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await client.GetAsync("/");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("/Account/Login", response.Headers.Location!.OriginalString);
    }

    [Theory]
    [InlineData("/counter")]
    [InlineData("/no-such-page")]
    public async Task Signed_in_system_admin_page_persists_the_claims_the_policies_check(string path)
    {
        // The default client follows redirects and keeps cookies, so the login below carries over
        // to the page request.
        var client = _factory.CreateClient();
        await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["userId"] = DefaultUsers.SystemAdminUser.Id, ["returnUrl"] = "/counter"
        }));

        var page = await client.GetStringAsync(path);

        // Persisted component state sits in an HTML comment as base64 of a JSON map from key to
        // bytes. The UserInfo entry inside it is itself JSON, read with web (camelCase) defaults.
        var state = Regex.Match(page, "<!--Blazor-WebAssembly-Component-State:(.*?)-->").Groups[1].Value;
        var entries = JsonSerializer.Deserialize<Dictionary<string, byte[]>>(Convert.FromBase64String(state));
        var userInfo = JsonSerializer.Deserialize<UserInfo>(entries[nameof(UserInfo)], JsonSerializerOptions.Web);
        Assert.Equal(DefaultUsers.SystemAdminUser.Id, userInfo.UserId);
        Assert.Contains(userInfo.CustomClaims, c => c.Key == ClaimType.Permission && c.Value == Permissions.Clients.Delete);
        var user = new ClaimsPrincipal(new ClaimsIdentity(userInfo.CustomClaims.Select(c => new Claim(c.Key, c.Value)), "test"));
        var authorization = _factory.Services.GetRequiredService<IAuthorizationService>();
        foreach (var policy in new[] { Policies.SystemAdmin, Policies.CompanyUser, Policies.CompanyOrSystemAdmin, Permissions.Clients.ViewList })
            Assert.True((await authorization.AuthorizeAsync(user, policy)).Succeeded, policy);
        // The same claims must fail the customer policy, so the passes above are not a policy
        // admitting everyone.
        Assert.False((await authorization.AuthorizeAsync(user, Policies.CustomerUser)).Succeeded);
    }
}
