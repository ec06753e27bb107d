/*
 * Copies text to the browser clipboard by calling navigator.clipboard.writeText through JS
 * interop. If the browser rejects the call, the awaited task fails with a JSException.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace QuareVex.Client.Services
{
    public class ClipboardService
    {

        private readonly IJSRuntime jSRuntime;

        public ClipboardService(IJSRuntime jsRuntime)
        {
            jSRuntime = jsRuntime;
        }

        public async ValueTask WriteTextAsync(string text)
        {
            await jSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
        }
    }
}
