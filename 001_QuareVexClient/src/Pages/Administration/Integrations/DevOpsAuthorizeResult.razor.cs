/*
 * Shows a heading that asks the user to copy a value into the Authorize Result Data field, then
 * shows the route's {result} segment below it. The component is bound to Result and renders
 * interactively in the browser through WebAssembly.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Administration.Integrations
{
    #region Using Directives

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client;
using QuareVex.Client.Services;

    #endregion
    [Route("/administration/devopsauthorizeresult/{result}")]
    [DevOpsAuthorizeResult.WebAssemblyRenderModeAttribute]
    public class DevOpsAuthorizeResult : ComponentBase
    {
        [Parameter]
        public string Result { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h3>Copy this value into the Authorize Result Data field</h3>\r\n\r\n");
            __builder.OpenElement(1, "div");
            // AddContent writes Result as text, not markup, so the value is shown exactly as it
            // came from the route.
            __builder.AddContent(2, Result);
            __builder.CloseElement();
        }

        private sealed class WebAssemblyRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Passing false turns off prerendering, so the page renders only on the client.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
#pragma warning restore 1591
