/*
 * Runs a browser-side function named load through JS interop, passing the injected client
 * settings. It does this once, after the first render, and renders no markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using QuareVex.Shared.Config.Settings;

namespace QuareVex.Client.Components.Generic.Interop
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class RaygunJSLoader : ComponentBase
    {
        [Inject] private IJSRuntime JsInterop { get; set; }
        [Inject] private ClientAppSettings Settings { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override async void OnAfterRender(bool firstRender)
        {
            // Later renders skip the call, so each component instance invokes load only once.
            if (firstRender)
            {
                await JsInterop.InvokeVoidAsync("load", Settings);
            }
        }
    }
}
