/*
 * Routable page for authorized users only that shows the shared nav header from NavPageCommon,
 * followed by a "Page 2" heading, inside TelerikLayout.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Developer.Examples;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/developer/examples/navpage2")]
[NavPage2.NoPrerenderRenderMode]
public class NavPage2 : ComponentBase
{
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        // NavPageCommon opens its own TelerikLayout, so that layout renders nested inside this
        // one, and the heading comes after it.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<NavPageCommon>(2);
            content.CloseComponent();
            content.AddMarkupContent(4, "<h1>Page 2</h1>");
        }));
        builder.CloseComponent();
    }
}
