/*
 * Renders a component that has no route of its own, so other pages embed it. It shows
 * StateContainer.Property and offers a button that writes a timestamped value back to that
 * property. It subscribes StateHasChanged to StateContainer.OnChange when initialized and removes
 * it in Dispose. Whenever the container raises OnChange, this component re-renders with the
 * current Property.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Developer.Examples
{
    using System;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using QuareVex.Client.Layouts;

    [NoPrerenderRenderMode]
    public class SecondStateContainer : ComponentBase, IDisposable
    {
        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        protected override void OnInitialized()
        {
            // The method group StateHasChanged is subscribed here. Dispose removes the same
            // method, and the removal must match this subscription or the container keeps calling
            // a disposed component.
            StateContainer.OnChange += StateHasChanged;
        }

        private void ChangePropertyValue()
        {
            // DateTime.Now gives local time, so each click writes a new value that shows when the
            // change happened.
            StateContainer.Property = $"New value set in the Nested component: {DateTime.Now}";
        }

        public void Dispose()
        {
            StateContainer.OnChange -= StateHasChanged;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.AddMarkupContent(2, "<h2>Second State Container (component)</h2>\r\n\r\n");
                layout.OpenElement(3, "p");
                layout.AddContent(4, "State container property: ");
                layout.OpenElement(5, "b");
                // Property is read on every render, so the shown text is whatever the container
                // held at the last re-render.
                layout.AddContent(6, StateContainer.Property);
                layout.CloseElement();
                layout.CloseElement();
                layout.AddMarkupContent(7, "\r\n\r\n");
                layout.OpenElement(8, "p");
                layout.OpenComponent<HxButton>(9);
                layout.AddComponentParameter(10, "Color", (ThemeColor?)ThemeColor.Primary);
                // Creating the callback with this as receiver makes the component re-render itself
                // after ChangePropertyValue runs.
                layout.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePropertyValue));
                layout.AddAttribute(12, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddMarkupContent(13, "\r\n        Change the Property from the child component\r\n    ");
                }));
                layout.CloseComponent();
                layout.CloseElement();
            }));
            builder.CloseComponent();
        }

        private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// Prerender is set to false, so OnInitialized and its subscription run only in the
            /// browser.
            /// </summary>
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
