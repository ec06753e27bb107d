/*
 * A routed page that shows the asset links of one client. On initialization it loads the client by
 * the ClientId route value. Once that load finishes, it draws a breadcrumb ending in the client's
 * name and a Links item. The AssetLinkGrid below receives ClientId directly and renders whether or
 * not the client has loaded.
 */
using System;
using System.Threading.Tasks;
using BlazorAnimate;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using Mindscape.Raygun4Net;
using QuareVex.Client.Components.Links;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.Clients;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Clients
{
    [Route("/clients/{clientId}/links")]
    [Layout(typeof(QuareVex.Client.Layouts.MainLayout))]
    [ClientLinks.WebAssemblyWithoutPrerenderingAttribute]
    public class ClientLinks : ComponentBase
    {
        /// <summary>
        /// Null until GetClientById completes, and it stays null if that call returns null. The
        /// breadcrumb is skipped while it is null.
        /// </summary>
        private ClientEditViewModel _client;

        #region Public Properties

        [Parameter]
        public string ClientId { get; set; }
        #endregion Public Properties

        #region Events

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // OnInitializedAsync runs once per component instance, so the client is fetched for
            // the ClientId present at that point. A later change to the route value alone does not
            // fetch it again.
            _client = await ClientService.GetClientById(ClientId);
        }

        #endregion Events

        #region Methods

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_client != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-md");

                builder.OpenComponent<HxBreadcrumb>(4);
                builder.AddComponentParameter(5, "Divider", ">");
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<HxBreadcrumbItem>(7);
                    crumbs.AddComponentParameter(8, "Href", "/");
                    crumbs.AddComponentParameter(9, "Text", "Home");
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<HxBreadcrumbItem>(11);
                    crumbs.AddComponentParameter(12, "Href", "/clients");
                    crumbs.AddComponentParameter(13, "Text", "Clients");
                    crumbs.CloseComponent();

                    // The client's crumb links to the client list at /clients, the same target as
                    // the previous crumb.
                    crumbs.OpenComponent<HxBreadcrumbItem>(15);
                    crumbs.AddComponentParameter(16, "Href", "/clients");
                    crumbs.AddComponentParameter(17, "Text", _client.Name);
                    crumbs.CloseComponent();

                    // With no Href and Active set, this last crumb marks the current page.
                    crumbs.OpenComponent<HxBreadcrumbItem>(19);
                    crumbs.AddComponentParameter(20, "Text", "Links");
                    crumbs.AddComponentParameter(21, "Active", true);
                    crumbs.CloseComponent();
                }));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            // This sits outside the null check, so the grid appears from the first render, before
            // the client request returns.
            builder.OpenComponent<AssetLinkGrid>(22);
            builder.AddComponentParameter(23, "ClientId", ClientId);
            builder.CloseComponent();
        }

        #endregion Methods

        #region Private Properties

        [Inject]
        private ClientService ClientService { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService AuthService { get; set; }

        #endregion Private Properties

        /// <summary>
        /// Sets interactive WebAssembly rendering with prerendering off, so this page renders only
        /// in the browser.
        /// </summary>
        private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
