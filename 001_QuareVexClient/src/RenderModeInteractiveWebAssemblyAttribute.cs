using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace QuareVex.Client;

/// <summary>
/// Runs the component interactively under WebAssembly; prerendering is chosen by the caller.
/// </summary>
public sealed class RenderModeInteractiveWebAssemblyAttribute : RenderModeAttribute
{
    public RenderModeInteractiveWebAssemblyAttribute(bool prerender = true) => Prerender = prerender;

    public bool Prerender { get; set; }

    public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(Prerender);
}
