/*
 * Serves /developer/examples/nav. Because of [Authorize], only authorized users reach it. Inside
 * TelerikLayout it renders the NavPageCommon component followed by a static "Page 2" heading.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Developer.Examples
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using QuareVex.Client.Layouts;

    [Authorize, Layout(typeof(MainLayout)), Route("/developer/examples/nav"), NoPrerenderRenderMode]
    public class NavPage : ComponentBase
    {
        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                // NavPageCommon takes no parameters here, so it renders with its own defaults
                // above the heading.
                layout.OpenComponent<NavPageCommon>(2);
                layout.CloseComponent();
                layout.AddMarkupContent(3, "\r\n\r\n");
                layout.AddMarkupContent(4, "<h1>Page 2</h1>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Prerender is set to false, so this page renders only after the WebAssembly runtime loads
        /// in the browser.
        /// </summary>
        private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
