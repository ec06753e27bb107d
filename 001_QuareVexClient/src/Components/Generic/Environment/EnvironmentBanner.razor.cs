/*
 * Shows a warning outside the Production environment: a light blue banner naming the current
 * environment, plus a code icon that carries the same text in a tooltip. In production it renders
 * nothing at all. The message is rebuilt from the host environment on every render.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace QuareVex.Client.Components.Generic.Environment
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class EnvironmentBanner : ComponentBase
    {
        [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning before any builder call leaves an empty tree, so neither the banner nor
            // the icon exists in production.
            if (HostEnvironment.IsProduction())
            {
                return;
            }

            // For example, Environment "Staging" gives "This is the Staging site."
            var message = "This is the " + HostEnvironment.Environment + " site.";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "shadow-sm p-2 hideBanners mb-3");
            builder.AddAttribute(2, "style", "color:black; background-color: #97ddff;border-radius: 5px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "text-center");
            builder.AddContent(5, message);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<HxTooltip>(6);
            builder.AddComponentParameter(7, "Text", message);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "div");
                // Bootstrap's d-none hides this wrapper at first, so the banner is what shows. The
                // tooltip around it repeats the banner's message.
                content.AddAttribute(10, "class", "showIcons d-none mb-3");
                content.OpenComponent<HxIcon>(11);
                content.AddComponentParameter(12, "Icon", (IconBase)BootstrapIcon.CodeSlash);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
