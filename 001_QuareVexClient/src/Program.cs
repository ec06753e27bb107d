using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Logging;
using QuareVex.Client;
using QuareVex.Client.Services;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Config;

class Program
{
    static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);

        // Components that inject HttpClient get the named client, so each request passes through
        // IncludeRequestCredentialsMessageHandler and is sent relative to the host base address.
        builder.Services.AddTransient(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("QuareVex.Server.ServerAPI"));

        builder.Services.AddBlazoredLocalStorage();
        builder.Services.AddHxServices();
        builder.Services.AddHxMessenger();
        builder.Services.AddHxMessageBoxHost();
        builder.Services.AddTelerikBlazor();
        builder.Services.AddBlazorCurrentDevice();
        builder.Services.AddAuthorizationCore(PolicyConfig.AddPolicies);
        builder.Services.AddCascadingAuthenticationState();
        builder.Services.AddSingleton<FileUploadService>();
        builder.Services.AddScoped<StateContainer>();

        builder.Services.AddScoped<AuthenticationStateProvider, PersistentAuthenticationStateProvider>();

        builder.Services.AddScoped(sp => (PersistentAuthenticationStateProvider)sp.GetRequiredService<AuthenticationStateProvider>());
        builder.Services.AddScoped<IncludeRequestCredentialsMessageHandler>();
        builder.Services.AddHostSignIn();

        builder.Services.AddHttpClient("QuareVex.Server.ServerAPI", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress))
        .AddHttpMessageHandler<IncludeRequestCredentialsMessageHandler>();

        // Every class in QuareVex.Client.Services is registered as itself with scoped lifetime, so
        // new services there need no explicit registration.
        builder.Services.SetupComponentServices();

        // Only critical log entries reach the browser console.
        builder.Logging.SetMinimumLevel(LogLevel.Critical);

        await builder.Build().RunAsync();
    }
}
