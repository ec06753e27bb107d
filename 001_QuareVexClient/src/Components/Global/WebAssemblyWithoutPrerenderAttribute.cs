/*
 * Marks components to run interactively on WebAssembly; the false argument turns prerendering off,
 * so nothing renders on the server first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace QuareVex.Client.Components.Global
{
    internal sealed class WebAssemblyWithoutPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
