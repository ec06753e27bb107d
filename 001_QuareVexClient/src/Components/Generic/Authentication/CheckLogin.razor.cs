/*
 * Renders a full-size placeholder screen while a login check is in progress. It sets the browser
 * tab title through EnvironmentPageTitle and draws a centered logo, a heading and a spinner. It
 * takes no parameters and keeps no state, so every render produces the same tree.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Client.Components.Generic.Environment;

namespace QuareVex.Client.Components.Generic.Authentication
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class CheckLogin : ComponentBase
    {
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title text goes in as ChildContent, so outside production EnvironmentPageTitle
            // puts the environment name in front of it.
            builder.OpenComponent<EnvironmentPageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(2, "Checking Your Login");
            }));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "w-100 h-100 bg-body-tertiary");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex flex-column justify-content-center align-items-center w-100 h-100");
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "src", "https://images.example/profileimages/app-logo-200h.png");
            builder.AddAttribute(9, "class", "mb-4 app-logo");
            builder.CloseElement();
            // AddMarkupContent inserts this HTML as-is, without encoding or diffing its inner
            // parts. The visually hidden span gives screen readers text for the spinner, whose
            // role is status.
            builder.AddMarkupContent(10,
                "<div class=\"d-flex flex-column align-items-center p-3\">" +
                "<h2 class=\"fw-bold mb-4\">Checking your login</h2>" +
                "<div class=\"spinner-border\" style=\"width: 3rem; height: 3rem;\" role=\"status\">" +
                "<span class=\"visually-hidden\">Checking your login...</span></div></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
