// Stand-in for the remote (OIDC) sign-in service: RemoteAuthenticatorView's sign-in and sign-out are handed to the host's cookie sign-in (Account/Login, Account/Logout).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class HostSignInServiceCollectionExtensions
    {
        public static IServiceCollection AddHostSignIn(this IServiceCollection services)
        {
            services.AddScoped<IRemoteAuthenticationService<RemoteAuthenticationState>, RemoteAuthentication.HostSignInService>();
            services.AddRemoteAuthentication<RemoteAuthenticationState, RemoteUserAccount, OidcProviderOptions>(_ => { });
            return services;
        }
    }
}

namespace RemoteAuthentication
{
    public class HostSignInService(NavigationManager navigation, HttpClient http) : IRemoteAuthenticationService<RemoteAuthenticationState>
    {
        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context)
        {
            // Sends the browser to the host's Account/Login page and reports Redirect, unlike the
            // library's RemoteAuthenticationService, which starts the identity provider's sign-in
            // through its JavaScript.
            navigation.NavigateTo($"Account/Login?returnUrl={Uri.EscapeDataString(context.State?.ReturnUrl ?? navigation.BaseUri)}", forceLoad: true);
            return Result(RemoteAuthenticationStatus.Redirect, context);
        }

        /// <summary>
        /// Always reports Success and never reads the callback URL, unlike the library's service,
        /// which completes the sign-in through JavaScript and can report failure.
        /// </summary>
        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignInAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) =>
            Result(RemoteAuthenticationStatus.Success, context);

        public async Task<RemoteAuthenticationResult<RemoteAuthenticationState>> SignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context)
        {
            await http.PostAsync("Account/Logout", new FormUrlEncodedContent([]));
            navigation.NavigateTo("Account/Login", forceLoad: true);
            return await Result(RemoteAuthenticationStatus.Redirect, context);
        }

        public Task<RemoteAuthenticationResult<RemoteAuthenticationState>> CompleteSignOutAsync(RemoteAuthenticationContext<RemoteAuthenticationState> context) =>
            Result(RemoteAuthenticationStatus.Success, context);

        private static Task<RemoteAuthenticationResult<RemoteAuthenticationState>> Result(RemoteAuthenticationStatus status, RemoteAuthenticationContext<RemoteAuthenticationState> context) =>
            Task.FromResult(new RemoteAuthenticationResult<RemoteAuthenticationState> { Status = status, State = context.State });
    }
}
