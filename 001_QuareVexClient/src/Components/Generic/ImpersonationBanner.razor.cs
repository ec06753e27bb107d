/*
 * Shows a banner to a signed-in user whose claims mark an impersonation session. The banner names
 * the impersonated profile and has a button that ends the session. The button calls
 * ImpersonationService and, when that reports success, does a full reload at the root. A
 * tooltip-wrapped person icon is rendered next to the banner with the same "Impersonating" text.
 */
using System.Security.Claims;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Components.Generic;

[RenderModeInteractiveWebAssembly(Prerender = false)]
public class ImpersonationBanner : ComponentBase
{
    [Inject] private ImpersonationService ImpersonationService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private StateContainer StateContainer { get; set; }

    [Inject] private IAuthorizationService AuthService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        // AuthorizeView runs this fragment only for authorised users and passes their
        // AuthenticationState as context, so the claims are read from that state on each render.
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
        {
            // Returns before emitting anything when no "ImpersonatedById" claim is present, so
            // users who are not impersonating get no markup at all.
            if (!context.User.Claims.HasAnyClaim(new[] { "ImpersonatedById" }))
                return;

            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "shadow-sm p-2 hideBanners mb-3");
            content.AddAttribute(4, "style", "color:black; background-color: #fff651;border-radius: 5px;");
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", "w-100");
            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "w-100 text-center");
            content.AddContent(9, "Impersonating ");
            content.AddContent(10, GetProfileName(context));
            content.CloseElement();
            content.AddMarkupContent(11, "<div class=\"flex-fill\"></div>");
            content.OpenComponent<HxButton>(12);
            content.AddAttribute(13, "Text", "End Impersonation");
            content.AddAttribute(14, "Color", (ThemeColor?)ThemeColor.Dark);
            content.AddAttribute(15, "Outline", (bool?)true);
            // The callback is bound to this component, so a click runs EndImpersonationAsync and
            // the component re-renders after the click is handled.
            content.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EndImpersonationAsync));
            content.AddAttribute(17, "Size", (ButtonSize?)ButtonSize.Small);
            content.AddAttribute(18, "style", "width:100%;margin-top:5px;");
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            // The tooltip is a sibling of the banner div, not a child of it. Its icon wrapper
            // carries the d-none class, so the two are separate pieces of markup.
            content.OpenComponent<HxTooltip>(19);
            content.AddAttribute(20, "Text", "Impersonating " + GetProfileName(context));
            content.AddAttribute(21, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenElement(22, "div");
                tooltip.AddAttribute(23, "class", "showIcons d-none mb-3");
                tooltip.OpenComponent<HxIcon>(24);
                tooltip.AddAttribute(25, "Icon", (IconBase)BootstrapIcon.Person);
                tooltip.CloseComponent();
                tooltip.CloseElement();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Prefers the "FullName" claim and falls back to ClaimTypes.Name. If both are null, the banner
    /// text ends at "Impersonating ".
    /// </summary>
    private string GetProfileName(AuthenticationState auth)
    {
        return auth.User.Claims.GetValue("FullName") ??
               auth.User.Claims.GetValue(ClaimTypes.Name);
    }

    private async Task EndImpersonationAsync()
    {
        if (NavigationManager == null)
            return;

        if (ImpersonationService == null)
            return;

        // If the service returns false, the user stays on the page and the banner remains.
        var result = await ImpersonationService.EndImpersonationAsync();
        if (result)
        {
            // forceLoad makes the browser load the page fully rather than route on the client, so
            // the app starts again and reads the authentication state afresh.
            NavigationManager.NavigateTo("/", true);
        }
    }
}
