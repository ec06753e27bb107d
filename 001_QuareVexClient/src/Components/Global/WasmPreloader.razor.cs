/*
 * Renders no markup; the attribute on the class still gives it an interactive WebAssembly render
 * mode without prerendering, so it acts only through that mode.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global;

[WebAssemblyWithoutPrerender]
public class WasmPreloader : ComponentBase
{
    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }
}
