// Stand-in for the QuareVex server (host): renders App/Routes over the client's pages, signs users in, answers api/… from the in-memory store and maps the hubs.
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client;
using QuareVex.Server;
using QuareVex.Shared.Config;

var builder = WebApplication.CreateBuilder(args);
if (!builder.Environment.IsDevelopment())
    builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents().AddInteractiveWebAssemblyComponents();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
builder.Services.AddAuthorization(PolicyConfig.AddPolicies);
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddScoped<AuthenticationStateProvider, PersistingAuthenticationStateProvider>();
builder.Services.AddSignalR();
builder.Services.AddSingleton<Store>();

// What the server render of the layout and pages injects, registered as the client's Program registers it.
builder.Services.AddScoped<StateContainer>();
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(sp.GetRequiredService<NavigationManager>().BaseUri) });
builder.Services.AddBlazoredLocalStorage();
builder.Services.AddHxServices();
builder.Services.AddHxMessenger();
builder.Services.AddHxMessageBoxHost();
builder.Services.AddTelerikBlazor();
builder.Services.Scan(scan => scan
    .FromAssemblyOf<StateContainer>()
    .AddClasses(classes => classes.InNamespaces("QuareVex.Client.Services.Api"))
    .AsSelf()
    .WithScopedLifetime());

var app = builder.Build();

app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddInteractiveWebAssemblyRenderMode()
    .AddAdditionalAssemblies(typeof(StateContainer).Assembly);
Account.Map(app);
app.Map("/api/{**route}", Api.Handle).DisableAntiforgery();
foreach (var path in RelayHub.Paths)
    app.MapHub<RelayHub>(path);

app.Run();

public partial class Program { }
