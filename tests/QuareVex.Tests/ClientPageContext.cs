using System.Net;
using System.Security.Claims;
using System.Text.Json.Nodes;
using Bunit;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuareVex.Client;
using QuareVex.Client.Services;
using QuareVex.Server;
using QuareVex.Shared.Config;
using QuareVex.Shared.Constants.Authentication;

namespace QuareVex.Tests;

/// <summary>
/// Renders the client's real pages with the client's services, whose HttpClient reaches the host
/// stand-in in-process, signed in as the seeded system admin.
/// </summary>
public class ClientPageContext : BunitContext
{
    public WebApplicationFactory<Program> Host { get; } = new();

    private readonly bool _hubs;

    private WebApplicationFactory<Program>? _hubHost;

    public ClientPageContext() : this(false)
    {
    }

    /// <summary>With hubs, the host listens on a loopback port and is the pages' base address, so their hub connections reach it.</summary>
    protected ClientPageContext(bool hubs)
    {
        _hubs = hubs;
        JSInterop.Mode = JSRuntimeMode.Loose;
        if (hubs)
            Host.UseKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        var http = Host.CreateDefaultClient(new RedirectHandler(), new CookieContainerHandler(), new BrowserFetch());
        http.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["userId"] = DefaultUsers.SystemAdminUser.Id
        })).GetAwaiter().GetResult();

        var store = Host.Services.GetRequiredService<Store>();
        var admin = Account.Principal(store, store.Find("User", DefaultUsers.SystemAdminUser.Id));
        Services.AddSingleton(http);
        // bUnit's placeholder authorization gives way to the program's own policies.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<AuthenticationStateProvider>();
        Services.AddSingleton<AuthenticationStateProvider>(new SignedIn(admin));
        Services.AddAuthorizationCore(PolicyConfig.AddPolicies);
        Services.AddCascadingAuthenticationState();
        Services.AddScoped<StateContainer>();
        Services.AddHxServices();
        Services.AddHxMessenger();
        Services.AddHxMessageBoxHost();
        Services.AddTelerikBlazor();
        Services.SetupComponentServices();
        if (hubs)
            Services.AddSingleton<NavigationManager>(new HostNavigation(http.BaseAddress!.ToString()));
    }

    /// <summary>
    /// The pages' hub connections reach a second host on a loopback port, which announces nothing: a page's own
    /// change then comes back on no other thread, as the browser's single thread never lets it race the page.
    /// </summary>
    protected void UseSilentHubHost()
    {
        _hubHost = new();
        _hubHost.UseKestrel(0);
        _hubHost.StartServer();
        var address = _hubHost.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Services.AddSingleton<NavigationManager>(new HostNavigation(address + "/"));
    }

    protected Store Store => Host.Services.GetRequiredService<Store>();

    /// <summary>Stores a record as the pages would find it; answers its id.</summary>
    protected string Save(string collection, string json) => Store.Id(Store.Save(collection, JsonNode.Parse(json)!.AsObject(), null, null))!;

    protected override void Dispose(bool disposing)
    {
        // The pages' hub connections are closed before the host stops, which would otherwise wait for them.
        if (disposing && (_hubs || _hubHost != null))
            DisposeComponentsAsync().GetAwaiter().GetResult();
        if (disposing)
        {
            Host.Dispose();
            _hubHost?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>Answers never arrive within the call that sends the request, as with the browser's fetch; an in-process answer otherwise could, and the page would render its next step early.</summary>
    private sealed class BrowserFetch : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            await Task.Yield();
            return response;
        }
    }

    private sealed class HostNavigation : NavigationManager
    {
        public HostNavigation(string baseUri) => Initialize(baseUri, baseUri);

        protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
    }

    private sealed class SignedIn(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }
}
