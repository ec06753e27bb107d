/*
 * Puts its child content in a div with the section-header and mb-3 classes, running interactively
 * in the browser on WebAssembly without a prerendered first pass.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global
{
    [WebAssemblyWithoutPrerender]
    public class SectionHeader : ComponentBase
    {
        [Inject]
        private StateContainer StateContainer { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Inject]
        private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "section-header mb-3");
            builder.AddAttribute(2, "b-2mmdrbzwxh");
            // Content comes after the attributes because attributes must directly follow the frame
            // that opens their element.
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
