// Stand-in for Havit Blazor (not served by any registry): the message box service; HxMessageBoxHost shows the box and answers the clicked button.
using Microsoft.Extensions.DependencyInjection;

namespace Havit.Blazor.Components.Web;

[Flags]
public enum MessageBoxButtons
{
    None = 0, Ok = 1, OK = Ok, Cancel = 2, Yes = 4, No = 8, Custom = 16,
    OkCancel = Ok | Cancel, YesNo = Yes | No
}

public class MessageBoxRequest
{
    public string? Title { get; set; }
    public string? Text { get; set; }
    public MessageBoxButtons Buttons { get; set; }
    public MessageBoxButtons? PrimaryButton { get; set; }
    public string? CustomButtonText { get; set; }
}

public interface IHxMessageBoxService
{
    Task<MessageBoxButtons> ShowAsync(MessageBoxRequest request);
}

internal class HxMessageBoxService : IHxMessageBoxService
{
    public Func<MessageBoxRequest, Task<MessageBoxButtons>>? Host { get; set; }

    public Task<MessageBoxButtons> ShowAsync(MessageBoxRequest request)
        => Host?.Invoke(request) ?? throw new InvalidOperationException("No HxMessageBoxHost is rendered.");
}

public static class HxMessageBoxServiceCollectionExtensions
{
    public static IServiceCollection AddHxMessageBoxHost(this IServiceCollection services)
        => services.AddScoped<IHxMessageBoxService, HxMessageBoxService>();
}

public static class HxMessageBoxServiceExtensions
{
    public static Task<MessageBoxButtons> ShowAsync(this IHxMessageBoxService service, string? title, string? text, MessageBoxButtons buttons = MessageBoxButtons.Ok, MessageBoxButtons? primaryButton = null, string? customButtonText = null)
        => service.ShowAsync(new MessageBoxRequest { Title = title, Text = text, Buttons = buttons, PrimaryButton = primaryButton, CustomButtonText = customButtonText });

    public static async Task<bool> ConfirmAsync(this IHxMessageBoxService service, string? title, string? message)
        => await service.ShowAsync(title, message, MessageBoxButtons.OkCancel) == MessageBoxButtons.Ok;

    public static Task<bool> ConfirmAsync(this IHxMessageBoxService service, string? text) => service.ConfirmAsync(null, text);
}
