/*
 * Wraps the framework's PageTitle so the browser tab title gets the environment name as a prefix
 * in every environment except production. In production the caller's ChildContent is used
 * unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace QuareVex.Client.Components.Generic.Environment
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class EnvironmentPageTitle : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(content =>
            {
                // For example, Environment "Staging" with content "Checking Your Login" yields
                // "Staging - Checking Your Login". The two branches use separate sequence numbers,
                // so the renderer's diff can tell them apart.
                if (HostEnvironment.IsProduction())
                {
                    content.AddContent(2, ChildContent);
                    return;
                }

                content.AddContent(3, HostEnvironment.Environment);
                content.AddContent(4, " - ");
                content.AddContent(5, ChildContent);
            }));
            builder.CloseComponent();
        }
    }
}
