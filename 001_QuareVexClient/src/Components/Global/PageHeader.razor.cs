/*
 * Renders its child content inside a single div styled with the page-header and mb-2 classes, as
 * an interactive WebAssembly component that is not prerendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global
{
    [WebAssemblyWithoutPrerender]
    public class PageHeader : ComponentBase
    {
        [Inject]
        private StateContainer StateContainer { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Inject]
        private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each frame keeps a fixed sequence number so the renderer can match frames across
            // renders when it diffs them.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-header mb-2");
            builder.AddAttribute(2, "b-get5bpi1wc");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
