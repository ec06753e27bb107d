/*
 * Registers the client's services and its exception-logging hook at startup.
 */
using Havit.Blazor.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuareVex.Shared.Config.Settings;

namespace QuareVex.Client.Services
{
    public static class ServiceConfig
    {
        /// <summary>
        /// Besides the singleton sender, scans this assembly for concrete classes whose namespace
        /// is QuareVex.Client.Services or below it, such as the Api.Users services. Each is
        /// registered as its own type, not as an interface, with a scoped lifetime.
        /// </summary>
        public static IServiceCollection SetupComponentServices(this IServiceCollection services)
        {
            // As a singleton, every consumer of IUnhandledExceptionSender shares one instance and
            // therefore one event.
            services.AddSingleton<IUnhandledExceptionSender, UnhandledExceptionSender>();

            // Setup client services
            services.Scan(scan => scan
             .FromCallingAssembly()
             .AddClasses(classes => classes.InNamespaces("QuareVex.Client.Services"))
             .AsSelf()
             .WithScopedLifetime());

            return services;
        }
        public static ILoggingBuilder SetupComponentLogging(this ILoggingBuilder logging, ClientAppSettings settings)
        {
            // Every logger this provider creates reports exceptions to Raygun.
            logging.AddProvider(new UnhandledExceptionProvider(settings));
            return logging;
        }
    }
}
