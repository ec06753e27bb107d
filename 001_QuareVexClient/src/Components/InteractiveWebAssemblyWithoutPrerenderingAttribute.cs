/*
 * Render-mode attribute that puts a component in interactive WebAssembly mode. The false argument
 * turns prerendering off, so the component renders only in the browser.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace QuareVex.Client.Components
{
    internal sealed class InteractiveWebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        private static IComponentRenderMode ModeInstance => new InteractiveWebAssemblyRenderMode(false);

        public override IComponentRenderMode Mode => ModeInstance;
    }
}
