/*
 * Wraps child content in TelerikRootComponent and forwards the Class parameter to it. The nested
 * attribute type makes this component render interactively on WebAssembly.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Layouts
{
    [__PrivateComponentRenderMode]
    public class TelerikLayout : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public string Class { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikRootComponent>(0);
            // ChildContent is passed as a new RenderFragment with its own builder and its own
            // sequence space, so its sequence 2 does not clash with the outer 1 and 3.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(2, ChildContent)));
            builder.AddAttribute(3, "Class", Class);
            builder.CloseComponent();
        }

        /// <summary>
        /// A RenderModeAttribute applied to the component. The framework reads Mode when deciding
        /// how to render it, and here Mode is always InteractiveWebAssembly.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : RenderModeAttribute
        {
            private static IComponentRenderMode ModeImpl => RenderMode.InteractiveWebAssembly;
            public override IComponentRenderMode Mode => ModeImpl;
        }
    }
}
