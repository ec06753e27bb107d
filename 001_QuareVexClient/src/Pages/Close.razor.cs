/*
 * Shows a success notice and a countdown, then asks the browser to close the window. OnInitialized
 * starts a one-second timer whose Elapsed handler calls HandleTimer. Each tick lowers _countdown
 * and re-renders the message. The tick that finds the count at zero stops the timer and invokes
 * the JavaScript close function. Dispose releases the timer when the component is removed.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Timers;

using QuareVex.Client;

namespace QuareVex.Client.Pages
{
    [Route("/close")]
    [PageRenderMode]
    public class Close : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Counts down from 5: the ticks at about 1 to 5 seconds take it to 0, and the sixth tick,
        /// near 6 seconds, stops the timer and closes the window.
        /// </summary>
        private int _countdown = 5;
        private System.Timers.Timer timer;
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md");
            builder.AddMarkupContent(4, "<h3>You have successfully authenticated with Google Drive!</h3>\r\n        ");
            builder.OpenElement(5, "h5");
            builder.AddContent(6, $"Attempting to close page in {_countdown} seconds...");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(7, "\"\r\n");
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            timer = new System.Timers.Timer(1000);
            // hook up the Elapsed event for the timer. 
            timer.Elapsed += async (object? sender, ElapsedEventArgs e) => await HandleTimer();
            timer.Start();
        }

        private async Task HandleTimer()
        {
            if (_countdown == 0)
            {
                timer.Stop();
                // The identifier "close" is resolved on the browser's window object, so this calls
                // window.close.
                await JSRuntime.InvokeVoidAsync("close");
            }
            else
            {
                _countdown--;
                StateHasChanged();
            }

        }

        public void Dispose()
        {
            // Disposing the timer stops further Elapsed events from arriving after the component
            // is gone.
            timer.Dispose();
        }

        private sealed class PageRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
