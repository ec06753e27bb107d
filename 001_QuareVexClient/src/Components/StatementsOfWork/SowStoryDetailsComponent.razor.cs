/*
 * Shows a statement-of-work story's description as small muted text inside a card, wrapped in a
 * layout and shown only to authorized users. The render tree is built by hand rather than from
 * markup. A nested attribute makes the component run interactively in WebAssembly with
 * prerendering turned off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.StatementsOfWork;
using Microsoft.AspNetCore.Authorization;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Client.Components.StatementsOfWork
{
    [SowStoryDetailsComponent.WebAssemblyWithoutPrerenderAttribute]
    public class SowStoryDetailsComponent : ComponentBase
    {
        /// <summary>
        /// When this is null, the authorized area renders empty while the surrounding layout still
        /// appears.
        /// </summary>
        [Parameter]
        public SowStoryViewModel SowStoryModel { get; set; }

        [Inject]
        private SowService SowService { get; set; }

        [Inject]
        private ProjectService ProjectService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private IAuthorizationService AuthService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Sequence numbers are fixed literals, one per source position, so the renderer's diff can
        /// match frames between renders; they must stay constant and unique rather than computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                // Because AuthorizeView is given only an Authorized fragment, users who are not
                // authorized see nothing from it.
                layoutBuilder.AddAttribute(3, "Authorized", (RenderFragment<AuthenticationState>)(authState => authorizedBuilder =>
                {
                    if (SowStoryModel == null)
                    {
                        return;
                    }

                    authorizedBuilder.OpenElement(4, "div");
                    authorizedBuilder.AddAttribute(5, "class", "row mb-2");
                    authorizedBuilder.OpenElement(6, "div");
                    authorizedBuilder.AddAttribute(7, "class", "col-md");
                    authorizedBuilder.OpenComponent<HxCard>(8);
                    authorizedBuilder.AddAttribute(9, "BodyTemplate", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.OpenElement(10, "span");
                        cardBuilder.AddAttribute(11, "class", "small text-muted");
                        string description = SowStoryModel.Description;
                        // A null description is passed to AddContent as null; any other value
                        // first goes through RemoveHtmlTagsCharArray.
                        cardBuilder.AddContent(12, description == null ? null : TextExtensions.RemoveHtmlTagsCharArray(description));
                        cardBuilder.CloseElement();
                    }));
                    // Closes the card, then the column div, then the row div, in the reverse of
                    // the order they were opened, as the builder's frame nesting requires.
                    authorizedBuilder.CloseComponent();
                    authorizedBuilder.CloseElement();
                    authorizedBuilder.CloseElement();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private sealed class WebAssemblyWithoutPrerenderAttribute : RenderModeAttribute
        {
            /// <summary>
            /// The false argument disables prerendering, so nothing renders on the server before
            /// the WebAssembly runtime starts.
            /// </summary>
            private static IComponentRenderMode ModeImpl => new InteractiveWebAssemblyRenderMode(false);

            public override IComponentRenderMode Mode => ModeImpl;
        }
    }
}
