/*
 * Shows the current user's authentication state and claims on demand, running interactively on the
 * server. Nothing is read at first render. A button click calls GetClaimsPrincipalData, which asks
 * the injected AuthenticationStateProvider for the state and fills authMessage, claims and
 * surname. The automatic re-render after the click writes them out as a message, a bullet list of
 * claims and a surname paragraph.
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
    [Route("/claimsserver")]
    [PageRenderMode]
    public class ClaimsServer : ComponentBase
    {
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        private string authMessage;
        /// <summary>
        /// Starts as an empty sequence, not null, so the claims.Any() test can run before the first
        /// click and simply renders no list.
        /// </summary>
        private IEnumerable<Claim> claims = Enumerable.Empty<Claim>();
        private string surname;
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

            // The list element is emitted only when there is at least one claim, so an empty or
            // unauthenticated result renders no empty ul.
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
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
              var user = authState.User;

              // An identity that is missing or not authenticated goes to the else branch, which
              // sets only the message, so claims and surname keep whatever an earlier click
              // stored.
              if (user.Identity is not null && user.Identity.IsAuthenticated)
              {
                  authMessage = $"{user.Identity.Name} is authenticated.";
                  claims = user.Claims;
                  // FindFirst returns null when no surname claim exists, and the null-conditional
                  // then leaves surname null, which renders an empty paragraph.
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
            /// Interactive server rendering runs the click handler on the server, so the provider
            /// reports the server-side view of the user.
            /// </summary>
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
