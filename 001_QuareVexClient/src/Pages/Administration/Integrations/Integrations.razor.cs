/*
 * Builds the page's markup by hand: a Telerik layout wraps an AuthorizeView that checks the
 * "Permissions.Integrations.Edit" policy. Authorized users see a loader until _appViewModels is
 * set. After that they see a card with an "Add Integration" button and one inner card per
 * integration, each with an edit pencil. The button and the pencils both open the same
 * IntegrationEditOffcanvas, and its IntegrationSaved callback reloads the list. Users who fail the
 * policy are redirected to the site root.
 */
using System.ComponentModel;
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Shared.Models.TenantIntegrations;
using System.Text.Json;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace QuareVex.Client.Pages.Administration.Integrations;

public partial class Integrations
{
    /// <summary>
    /// Sequence numbers are fixed constants tied to source positions, not running counters. The
    /// diff uses them to match frames across renders, so they must stay unique within each builder
    /// and must not change when code is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Permissions.Integrations.Edit");
            // The authentication state argument is ignored, so the authorized content does not
            // depend on it.
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderAuthorized));
            layout.AddAttribute(48, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => RenderNotAuthorized));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        // Null means the fetch has not finished yet. An empty list counts as finished and reaches
        // the "no integrations" message.
        if (_appViewModels != null)
        {
            builder.OpenComponent<HxCard>(5);
            builder.AddAttribute(6, "HeaderTemplate", (RenderFragment)RenderHeader);
            builder.AddAttribute(15, "BodyTemplate", (RenderFragment)RenderBody);
            builder.CloseComponent();
            builder.AddMarkupContent(41, "\r\n                ");
            builder.OpenComponent<IntegrationEditOffcanvas>(42);
            // Created with this page as the receiver, so after LoadTenantApps replaces the list
            // the page renders again with the fresh data.
            builder.AddComponentParameter(43, "IntegrationSaved", EventCallback.Factory.Create(this, LoadTenantApps));
            // The buttons that call _editOffcanvas are rendered only in this same branch, which is
            // also the only place the reference gets set.
            builder.AddComponentReferenceCapture(44, component => _editOffcanvas = (IntegrationEditOffcanvas)component);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<TelerikLoaderContainer>(45);
        builder.AddComponentParameter(46, "Visible", true);
        builder.AddComponentParameter(47, "Text", "Loading Applications...");
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(9, "<h5 class=\"mb-0\">Integrations</h5>\r\n                            ");
        builder.OpenComponent<HxButton>(10);
        builder.AddComponentParameter(11, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddComponentParameter(12, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddComponentParameter(13, "Text", "Add Integration");
        // Passes null, whereas each pencil passes the Id of its own integration.
        builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editOffcanvas.AddEditAsync(null)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        // Safe to dereference because this template is reached only from RenderAuthorized after
        // its null check.
        if (_appViewModels.Count > 0)
        {
            // Each card reuses sequence numbers 16–18 and has no key, so the diff matches cards by
            // position when the list changes.
            foreach (var app in _appViewModels)
            {
                builder.OpenComponent<HxCard>(16);
                builder.AddComponentParameter(17, "CssClass", "");
                // Each foreach iteration gets its own app variable, so each card's template closes
                // over its own integration.
                builder.AddAttribute(18, "BodyTemplate", (RenderFragment)(card => RenderApp(card, app)));
                builder.CloseComponent();
            }
        }
        else
        {
            builder.AddMarkupContent(40, "<div style=\"text-align: center\"><span class=\"text-muted\">\r\n                                    There are no integrations to display. Click 'Add Integration' to create one.\r\n                                </span></div>");
        }
    }

    private void RenderApp(RenderTreeBuilder builder, TenantIntegrationViewModel app)
    {
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "col-md");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(25, "h6");
        builder.AddContent(26, app.Name);
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n                                                    ");
        builder.OpenComponent<HxIcon>(28);
        builder.AddComponentParameter(29, "Icon", (IconBase)BootstrapIcon.PencilFill);
        builder.AddComponentParameter(30, "style", "cursor:pointer;");
        // The closure captures this item, and its Id is read when the pencil is clicked.
        builder.AddComponentParameter(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editOffcanvas.AddEditAsync(app.Id)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n                                        ");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "row");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "col-md text-muted small");
        builder.OpenElement(37, "p");
        builder.AddContent(38, app.Description);
        builder.CloseElement();
        builder.AddMarkupContent(39, "\r\n                                                <p></p>");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        // Sends users who fail the policy to "/" instead of rendering any integration data.
        builder.OpenComponent<RedirectTo>(49);
        builder.AddComponentParameter(50, "Url", "/");
        builder.CloseComponent();
    }
}
