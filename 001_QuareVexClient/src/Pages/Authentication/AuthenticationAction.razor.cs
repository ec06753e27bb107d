/*
 * Routes every /authentication/{action} request to the WebAssembly remote authentication handler
 * and then renders CheckLogin below it. The handler sits inside a hidden div and receives the
 * route segment unchanged as its Action. The page runs only in the browser through WebAssembly,
 * with prerendering turned off.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

using QuareVex.Client;
using QuareVex.Client.Components.Generic.Authentication;

namespace QuareVex.Client.Pages.Authentication
{
    [Route("/authentication/{action}")]
    [PageRenderMode]
    public class AuthenticationAction : ComponentBase
    {
        [Parameter] public string Action { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The remote authenticator's own markup stays in the DOM but is hidden, so only what
            // CheckLogin renders is visible while the authentication action is processed.
            builder.AddAttribute(1, "style", "display:none");
            builder.OpenComponent<RemoteAuthenticatorView>(2);
            builder.AddAttribute(3, "Action", Action);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n\r\n");

            builder.OpenComponent<CheckLogin>(5);
            builder.CloseComponent();
        }

        private sealed class PageRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
