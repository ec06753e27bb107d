/*
 * Shows the same claims readout as the server-rendered claims page, but runs interactively in
 * WebAssembly. It reads the user from a cascading Task<AuthenticationState> instead of an injected
 * provider. The click handler awaits that task and then sets authMessage, claims and surname. The
 * re-render that follows the click lists each claim as "type: value".
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using QuareVex.Client;

namespace QuareVex.Client.Pages
{
    [Route("/claimswasm")]
    [PageRenderMode]
    public class ClaimsWasm : ComponentBase
    {
        private string authMessage;
        /// <summary>
        /// Empty rather than null, so the Any() test in BuildRenderTree renders nothing before the
        /// first click.
        /// </summary>
        private IEnumerable<Claim> claims = Enumerable.Empty<Claim>();
        private string surname;

        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>ClaimsPrincipal Data</h1>\r\n\r\n");

            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GetClaimsPrincipalData)));
            builder.AddContent(3, "Get ClaimsPrincipal Data");
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n\r\n");

            builder.OpenElement(5, "p");
            builder.AddContent(6, authMessage);
            builder.CloseElement();

            if (claims.Any())
            {
                builder.OpenElement(7, "ul");
                foreach (var claim in claims)
                {
                    builder.OpenElement(8, "li");
                    builder.AddContent(9, $"{claim.Type}: {claim.Value}");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(10, "p");
            builder.AddContent(11, surname);
            builder.CloseElement();
        }

        private async Task GetClaimsPrincipalData()
        {
            var authState = await authenticationState;
              var user = authState.User;

              // Example: for a user whose identity reports IsAuthenticated as false, the message
              // says NOT authenticated, while claims and surname keep their previous values.
              if (user.Identity is not null && user.Identity.IsAuthenticated)
              {
                  authMessage = $"{user.Identity.Name} is authenticated.";
                  claims = user.Claims;
                  surname = user.FindFirst(c => c.Type == ClaimTypes.Surname)?.Value;
              }
              else
              {
                  authMessage = "The user is NOT authenticated.";
              }
        }

        private sealed class PageRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// The page runs in the browser through WebAssembly; with the default prerendering, its
            /// first render may happen on the server before the browser takes over.
            /// </summary>
            public override IComponentRenderMode Mode => RenderMode.InteractiveWebAssembly;
        }
    }
}
