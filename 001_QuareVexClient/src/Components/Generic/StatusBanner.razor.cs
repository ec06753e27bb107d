/*
 * Checks every 30 seconds whether the server reports a different version from the running client.
 * On a mismatch it shows a fixed bar at the top of the page with a Reload button and stops
 * checking. During initialisation it also records in the shared StateContainer whether the device
 * is mobile. Dispose releases the timer when the component is removed.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Status;
using Timer = System.Timers.Timer;

namespace QuareVex.Client.Components.Generic;

[RenderModeInteractiveWebAssembly(Prerender = false)]
public class StatusBanner : ComponentBase, IDisposable
{
    [Inject] private StateContainer StateContainer { get; set; }

    [Inject] private BlazorCurrentDevice.IBlazorCurrentDeviceService CurrentDeviceService { get; set; }

    [Inject] private StatusService StatusService { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private IAuthorizationService AuthService { get; set; }
    
    
    /// <summary>
    /// The interval is in milliseconds, so 30_000 is 30 seconds. The first check runs one interval
    /// after Start, not at once.
    /// </summary>
    private Timer _timer = new Timer(30_000);
    /// <summary>
    /// Stays false until a version mismatch is found. While it is false, BuildRenderTree emits
    /// nothing.
    /// </summary>
    private bool _showReload = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_showReload)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "shadow-sm position-fixed start-0 top-0 w-100 bg-success text-white");
        builder.AddAttribute(2, "style", "height:40px;z-index: 1;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "w-100 position-relative d-flex");
        builder.AddMarkupContent(5, "<div class=\"w-100 h-100 position-absolute d-flex flex-column justify-content-center align-items-center pe-none\"><div>\r\n                    New Update Available.  Please reload the page.\r\n                </div></div>\r\n            <div class=\"flex-fill\"></div>\r\n            ");
        builder.OpenComponent<HxButton>(6);
        builder.AddAttribute(7, "Text", "Reload");
        builder.AddAttribute(8, "Color", (ThemeColor?)ThemeColor.Light);
        builder.AddAttribute(9, "Outline", (bool?)true);
        builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReloadAsync));
        builder.AddAttribute(11, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddAttribute(12, "style", "min-width: 5em; margin: 4px;");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // The timer is started before the device check is awaited, so polling is already running
        // even while that call is pending.
        _timer.Elapsed += async (sender, e) => await HandleTimer();
        _timer.Start();

        StateContainer.IsMobile = await CurrentDeviceService.Mobile();
    }

    private async Task HandleTimer()
    {
        if (StatusService == null)
            return;

        try
        {
            QuareVex.Shared.Models.Generic.StatusModel statusResult = await StatusService.GetStatusAsync();
            // When the status or its Version is null, no decision is made and the next tick tries
            // again.
            if (statusResult?.Version != null)
            {
                if (typeof(Program).Assembly.GetName().Version?.ToString() != statusResult.Version)
                {
                    _showReload = true;

                    StateHasChanged();
                    // Stopping after the first mismatch means the bar is raised once and no
                    // further status requests are sent.
                    _timer.Stop();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    private async Task ReloadAsync()
    {
        if (NavigationManager == null)
            return;
        // Reloads the current address with forceLoad, so the browser loads the page fully instead
        // of routing on the client.
        NavigationManager.NavigateTo(NavigationManager.Uri, true);
    }


    /// <summary>
    /// Disposing the timer stops further Elapsed callbacks after the component is removed.
    /// </summary>
    public void Dispose()
    {
        _timer.Dispose();
    }
}
