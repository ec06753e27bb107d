// Stand-in for Havit Blazor (not served by any registry): the messenger service whose messages HxMessenger shows as toasts.
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.Extensions.DependencyInjection;

namespace Havit.Blazor.Components.Web;

public class MessengerMessage
{
    public string? Title { get; set; }
    public string? Text { get; set; }
    public IconBase? Icon { get; set; }
    public string? CssClass { get; set; }
    public int? AutohideDelay { get; set; }
}

public interface IHxMessengerService
{
    event Action<MessengerMessage>? OnMessage;

    void AddMessage(MessengerMessage message);
}

internal class HxMessengerService : IHxMessengerService
{
    public event Action<MessengerMessage>? OnMessage;

    public void AddMessage(MessengerMessage message) => OnMessage?.Invoke(message);
}

public static class HxMessengerServiceExtensions
{
    public static void AddInformation(this IHxMessengerService messenger, string? message) => messenger.AddInformation(null, message);

    public static void AddInformation(this IHxMessengerService messenger, string? title, string? message = null)
        => messenger.AddMessage(new() { Title = title, Text = message, Icon = BootstrapIcon.InfoCircle, CssClass = "text-bg-info", AutohideDelay = 5000 });

    public static void AddError(this IHxMessengerService messenger, string? message) => messenger.AddError(null, message);

    // Errors stay until closed.
    public static void AddError(this IHxMessengerService messenger, string? title, string? message = null)
        => messenger.AddMessage(new() { Title = title, Text = message, Icon = BootstrapIcon.XCircleFill, CssClass = "text-bg-danger" });
}

public static class HxServiceCollectionExtensions
{
    // The stand-in's components need no shared services beyond the messenger and the message box.
    public static IServiceCollection AddHxServices(this IServiceCollection services) => services;

    public static IServiceCollection AddHxMessenger(this IServiceCollection services) => services.AddScoped<IHxMessengerService, HxMessengerService>();
}
