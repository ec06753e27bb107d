/*
 * Shows a fixed cookie-consent card until the user accepts it, with the accepted state kept by
 * browser-side JavaScript. On initialization the component asks the JS function
 * GetCookiePolicyAccepted and sets showBanner only when it returns false. BuildRenderTree then
 * builds an HxCard from header, body and footer fragments. The footer button's click runs
 * AcceptMessage, which records acceptance through SetCookiePolicyAccepted and hides the card.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace QuareVex.Client.Components.Global;

/// <summary>
/// With prerendering off, the component runs only interactively in the browser, so the JS interop
/// call in OnInitializedAsync has a JS runtime to reach.
/// </summary>
[RenderModeInteractiveWebAssembly(prerender: false)]
public class ConsentCookie : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;

    /// <summary>
    /// Starts false, so nothing renders until the JS check has reported the policy as not accepted.
    /// </summary>
    private bool showBanner;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!showBanner)
        {
            return;
        }

        RenderFragment header = headerBuilder =>
        {
            headerBuilder.AddMarkupContent(0, "\r\n            Cookie Consent\r\n        ");
        };

        RenderFragment body = bodyBuilder =>
        {
            bodyBuilder.AddMarkupContent(0,
                "<div class=\"align-middle\" style=\"text-align right;\"><div><div>" +
                "<p>This application uses cookies to store local preferences and information. " +
                "No cookie data is transmitted away from the site and we DO NOT sell site data.</p>" +
                "</div></div></div>");
        };

        RenderFragment footer = footerBuilder =>
        {
            footerBuilder.OpenElement(0, "button");
            footerBuilder.AddAttribute(1, "type", "button");
            footerBuilder.AddAttribute(2, "class", "accept-policy close btn btn-success");
            footerBuilder.AddAttribute(3, "data-dismiss", "alert");
            footerBuilder.AddAttribute(4, "aria-label", "Close");
            // The callback targets this component, so once AcceptMessage finishes Blazor
            // re-renders it, and the false showBanner removes the card.
            footerBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AcceptMessage));
            footerBuilder.AddMarkupContent(6, "\r\n                Accept Cookies\r\n            ");
            footerBuilder.CloseElement();
        };

        // Sequence numbers stay fixed for each position so render-tree diffing can match frames
        // between renders.
        builder.OpenComponent<HxCard>(0);
        builder.AddComponentParameter(1, "CssClass", "position-fixed end-0 bottom-0 bg-primary text-white mb-3");
        builder.AddComponentParameter(2, "style", "z-index: 999; width: 400px; margin: 30px;");
        builder.AddAttribute(3, "HeaderTemplate", header);
        builder.AddAttribute(4, "BodyTemplate", body);
        builder.AddAttribute(5, "FooterTemplate", footer);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        var accepted = await JS.InvokeAsync<bool>("GetCookiePolicyAccepted");

        // Only an explicit false shows the banner; a true result leaves it hidden.
        if (accepted == false)
        {
            showBanner = true;
        }
    }

    private async Task AcceptMessage()
    {
        // The JS call is awaited before hiding, so if it throws, showBanner stays true and the
        // card remains.
        await JS.InvokeVoidAsync("SetCookiePolicyAccepted");
        showBanner = false;
    }
}
