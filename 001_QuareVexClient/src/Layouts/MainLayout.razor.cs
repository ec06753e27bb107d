/*
 * Builds the main page frame by hand with a render tree. An outer full-height column holds the
 * notifications, status banner and toast components. Below them is a row with the sidebar in one
 * wrapper and the scrolling page content in another, followed by ConsentCookie. The routed Body
 * and a static loading spinner go into the same content container, with the spinner markup after
 * Body. Every element built here, and every element inside the loader markup, carries the same
 * valueless scope attribute, so styles keyed to that attribute match both.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Client.Components.Global;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Notifications;

namespace QuareVex.Client.Layouts
{
    public class MainLayout : LayoutComponentBase
    {
        /// <summary>
        /// Added as an attribute name with no value. LoaderMarkup repeats the same token inline, so
        /// changing one without the other splits the two sets of elements.
        /// </summary>
        private const string ScopeAttribute = "b-2wmlv37vks";

        private const string LoaderMarkup =
            "<div class=\"loader d-flex align-items-center justify-content-center\" style=\"height: calc(94vh);\" b-2wmlv37vks>" +
                "<div b-2wmlv37vks>" +
                    "<div class=\"align-middle\" style=\"text-align: center\" b-2wmlv37vks>" +
                        "<div class=\"lds-ring\" b-2wmlv37vks>" +
                            "<div b-2wmlv37vks></div>\r\n" +
                            "<div b-2wmlv37vks></div>\r\n" +
                            "<div b-2wmlv37vks></div>\r\n" +
                            "<div b-2wmlv37vks></div>" +
                        "</div>\r\n" +
                        "<div style=\"text-align: center\" b-2wmlv37vks>\r\n" +
                            "Loading...\r\n" +
                        "</div>" +
                    "</div>" +
                "</div>" +
            "</div>";

        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 h-100 d-flex flex-column");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenComponent<NotificationsComponent>(3);
            builder.CloseComponent();
            builder.OpenComponent<StatusBanner>(4);
            builder.CloseComponent();
            builder.OpenComponent<ToastComponent>(5);
            builder.CloseComponent();

            builder.OpenElement(6, "div");
            // Bootstrap's flex-column flex-md-row stacks the sidebar above the content on narrow
            // screens and puts them side by side from the md breakpoint up.
            builder.AddAttribute(7, "class", "w-100 flex-fill d-flex flex-column flex-md-row");
            builder.AddAttribute(8, ScopeAttribute);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, ScopeAttribute);
            builder.OpenComponent<Sidebar>(11);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "id", "wasmloader");
            builder.AddAttribute(14, "class", "bg-body-secondary d-flex flex-fill flex-column overflow-auto p-3");
            // scrollbar-gutter: stable reserves room for the scrollbar, so content width does not
            // shift when overflow-auto starts scrolling.
            builder.AddAttribute(15, "style", "scrollbar-gutter: stable; height: 100vh;");
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddContent(17, Body);
            // The raw markup is inserted verbatim, not parsed into components, and it always sits
            // after whatever Body renders in this container.
            builder.AddMarkupContent(18, LoaderMarkup);
            builder.CloseElement();

            builder.OpenComponent<ConsentCookie>(19);
            builder.CloseComponent();

            // Closes the row (which also contains ConsentCookie) and then the outer column, in
            // reverse order of opening.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
