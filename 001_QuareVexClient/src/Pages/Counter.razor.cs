/*
 * Renders the standard counter demo: a page title, the current count and a button, running only in
 * the browser through WebAssembly without prerendering. Clicking the button calls IncrementCount.
 * Because the event callback is built with this component as its receiver, the component
 * re-renders after the handler, and the new count appears without an explicit StateHasChanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using QuareVex.Client;

namespace QuareVex.Client.Pages
{
    [Route("/counter")]
    [PageRenderMode]
    public class Counter : ComponentBase
    {
        private int currentCount = 0;

        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle receives its text as a ChildContent render fragment, which sets the
            // browser tab title to Counter.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Counter")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n<h1>Counter</h1>\r\n\r\n");

            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "role", "status");
            builder.AddContent(6, "Current count: ");
            builder.AddContent(7, currentCount);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n\r\n");

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-primary");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(IncrementCount)));
            builder.AddContent(12, "Click me");
            builder.CloseElement();
        }

        private void IncrementCount()
        {
            // The count lives only in this component instance, so it starts again from 0 whenever
            // the page is created anew.
            currentCount++;
        }

        private sealed class PageRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
