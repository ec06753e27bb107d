/*
 * Wraps child content in a shadowed div that fills free flex space, with a dark or light
 * background picked by Dark and any extra classes appended from CssClass.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuareVex.Client.Components.Global
{
    [WebAssemblyWithoutPrerender]
    public class Section : ComponentBase
    {
        [Inject]
        private StateContainer StateContainer { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public bool Dark { get; set; } = false;

        [Parameter]
        public string CssClass { get; set; }

        [Inject]
        private global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // With Dark false and CssClass null the class becomes "section shadow-sm flex-fill
            // bg-light ", because concatenating null adds nothing and the trailing space remains.
            builder.AddAttribute(1, "class", "section shadow-sm flex-fill " + (Dark ? "bg-dark" : "bg-light") + " " + CssClass);
            builder.AddAttribute(2, "b-81yn6uysnh");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
