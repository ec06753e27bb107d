/*
 * Renders the routed page body inside one full-width, full-height div and adds nothing else around
 * Body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Layouts
{
    public class EmptyLayout : LayoutComponentBase
    {
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0–2 are fixed literals that the renderer uses to diff successive
            // renders, so each must stay unique and keep source order.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 h-100");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
