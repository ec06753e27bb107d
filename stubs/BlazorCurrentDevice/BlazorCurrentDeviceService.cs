// Stand-in for BlazorCurrentDevice (not served by any registry): tells from the browser whether the device is a mobile one.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BlazorCurrentDevice
{
    public interface IBlazorCurrentDeviceService
    {
        Task<bool> Mobile();
    }

    public class BlazorCurrentDeviceService(IJSRuntime js) : IBlazorCurrentDeviceService
    {
        public async Task<bool> Mobile() => (await js.InvokeAsync<string>("eval", "navigator.userAgent")).Contains("Mobi");
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorCurrentDeviceServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazorCurrentDevice(this IServiceCollection services) =>
            services.AddScoped<BlazorCurrentDevice.IBlazorCurrentDeviceService, BlazorCurrentDevice.BlazorCurrentDeviceService>();
    }
}
