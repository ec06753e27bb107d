/*
 * Renders child content inside one div carrying the page-subheader and mb-3 classes; the attribute
 * on the class makes it interactive on WebAssembly with no server prerender.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global
{
    [WebAssemblyWithoutPrerender]
    public class PageSubheader : ComponentBase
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
            builder.AddAttribute(1, "class", "page-subheader mb-3");
            // Passing only a name adds an attribute with no value, which appears on the div as a
            // bare attribute.
            builder.AddAttribute(2, "b-dnx5a69pl5");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
