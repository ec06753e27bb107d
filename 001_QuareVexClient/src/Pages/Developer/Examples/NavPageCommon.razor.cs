/*
 * Shared header for the nav example pages, made of a page title, a breadcrumb trail and two
 * underlined HxNav bars linking Page 1 and Page 2. It has no Route attribute, so it appears only
 * when another component such as NavPage2 renders it. RenderPage lays out the content and calls
 * the static RenderNavLinks twice, once for each CssClass variant, each time with its own starting
 * sequence number.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Layouts;

namespace QuareVex.Client.Pages.Developer.Examples;

[NavPageCommon.NoPrerenderRenderMode]
public class NavPageCommon : ComponentBase
{
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Turns prerendering off for this component, matching the pages that host it.
    /// </summary>
    private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPage);
        builder.CloseComponent();
    }

    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(2);
        // The title text is added as two separate content frames that render side by side.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(4, "Documentation - ");
            title.AddContent(5, "Spark");
        }));
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(11);
        builder.AddComponentParameter(12, "Divider", ">");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<HxBreadcrumbItem>(14);
            crumbs.AddComponentParameter(15, "Href", "/developer");
            crumbs.AddComponentParameter(16, "Text", "Developer");
            crumbs.CloseComponent();
            crumbs.OpenComponent<HxBreadcrumbItem>(18);
            crumbs.AddComponentParameter(19, "Href", "/developer/examples");
            crumbs.AddComponentParameter(20, "Text", "Examples");
            crumbs.CloseComponent();
            // The last crumb has no Href and is marked Active as the current location.
            crumbs.OpenComponent<HxBreadcrumbItem>(22);
            crumbs.AddComponentParameter(23, "Text", "Nav");
            crumbs.AddComponentParameter(24, "Active", true);
            crumbs.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The code label shows the CssClass that the HxNav below it uses.
        builder.AddMarkupContent(26, "<code>CssClass=\"justify-content-center\"</code>\r\n");
        builder.OpenComponent<HxNav>(27);
        builder.AddComponentParameter(28, "Variant", NavVariant.Underline);
        builder.AddComponentParameter(29, "CssClass", "justify-content-center");
        // Base 31 gives the two links sequence numbers 31, 32, 33 and 36, 37, 38; the second bar
        // uses base 46, which gives 46, 47, 48 and 51, 52, 53.
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(nav => RenderNavLinks(nav, 31)));
        builder.CloseComponent();

        builder.AddMarkupContent(40, "\r\n\r\n<div class=\"mb-5\"></div>\r\n\r\n");

        builder.AddMarkupContent(41, "<code>CssClass=\"nav-fill\"</code>\r\n");
        builder.OpenComponent<HxNav>(42);
        builder.AddComponentParameter(43, "Variant", NavVariant.Underline);
        builder.AddComponentParameter(44, "CssClass", "nav-fill");
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(nav => RenderNavLinks(nav, 46)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds two HxNavLink components at sequence through sequence + 2 and at sequence + 5 through
    /// sequence + 7, so a caller must pass a base that does not collide with other positions in the
    /// same fragment. The inner link fragments start at 0 because each fragment has its own builder
    /// scope.
    /// </summary>
    private static void RenderNavLinks(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenComponent<HxNavLink>(sequence);
        builder.AddComponentParameter(sequence + 1, "Href", "/developer/examples/nav");
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(link => link.AddContent(0, "Page 1")));
        builder.CloseComponent();
        builder.OpenComponent<HxNavLink>(sequence + 5);
        builder.AddComponentParameter(sequence + 6, "Href", "/developer/examples/navpage2");
        builder.AddAttribute(sequence + 7, "ChildContent", (RenderFragment)(link => link.AddContent(0, "Page 2")));
        builder.CloseComponent();
    }
}
