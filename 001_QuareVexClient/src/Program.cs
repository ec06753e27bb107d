using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Config;

class Program
{
    static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);

        // Components that inject HttpClient get the named client, so each request passes through
        // JWTInterceptor and is sent relative to the host base address.
        builder.Services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("QuareVex.Server.ServerAPI"));

        builder.Services.AddBlazoredLocalStorage();
        builder.Services.AddAuthorizationCore(PolicyConfig.AddPolicies);
        builder.Services.AddCascadingAuthenticationState();
        builder.Services.AddSingleton<FileUploadService>();

        builder.Services.AddScoped<AuthenticationStateProvider, CustomAuthStateProvider>();

        builder.Services.AddScoped<AuthStateProvider>();
        builder.Services.AddScoped<JWTInterceptor>();

        builder.Services.AddHttpClient("QuareVex.Server.ServerAPI", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress))
        .AddHttpMessageHandler<JWTInterceptor>();

        // Every class in QuareVex.Client.Services is registered as itself with scoped lifetime, so
        // new services there need no explicit registration.
        builder.Services.Scan(scan => scan
        .FromCallingAssembly()
        .AddClasses(classes => classes.InNamespaces("QuareVex.Client.Services"))
        .AsSelf()
        .WithScopedLifetime());

        // Only critical log entries reach the browser console.
        builder.Logging.SetMinimumLevel(LogLevel.Critical);

        await builder.Build().RunAsync();
    }
}
