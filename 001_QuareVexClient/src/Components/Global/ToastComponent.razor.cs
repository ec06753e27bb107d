/*
 * Hosts the Havit message box and messenger components so that message boxes and toasts raised
 * elsewhere have somewhere to appear, with toasts placed in the top-right corner; it renders on
 * WebAssembly without prerendering.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global;

[WebAssemblyWithoutPrerender]
public class ToastComponent : ComponentBase
{
    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxMessageBoxHost>(0);
        builder.CloseComponent();
        // Only a line break separates the two hosts.
        builder.AddMarkupContent(1, "\r\n");
        builder.OpenComponent<HxMessenger>(2);
        builder.AddComponentParameter(3, nameof(HxMessenger.Position), ToastContainerPosition.TopRight);
        builder.CloseComponent();
    }
}
