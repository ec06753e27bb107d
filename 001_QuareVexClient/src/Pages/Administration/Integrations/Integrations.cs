/*
 * Page component at /administration/integrations that fetches the tenant's integrations from
 * TenantService when it initializes and keeps them in _appViewModels. The render code in the other
 * half of this partial class reads that list and the captured offcanvas reference. A nested
 * attribute makes the page run interactively in WebAssembly with prerendering turned off.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Shared.Models.TenantIntegrations;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Integrations;

[Route("/administration/integrations")]
[Layout(typeof(MainLayout))]
[Integrations.WebAssemblyNoPrerenderAttribute]
public partial class Integrations : ComponentBase
{
    [Inject]
    private TenantService TenantService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Inject]
    public IJSRuntime JS { get; set; }


    /// <summary>
    /// Stays null until the first fetch completes, and the render code shows a loader while it is
    /// null. LoadTenantApps replaces the whole list on each call.
    /// </summary>
    private List<TenantIntegrationViewModel> _appViewModels;
    
    /// <summary>
    /// Assigned by a component reference capture during rendering, so it stays null until the
    /// loaded branch of the page has rendered once.
    /// </summary>
    private IntegrationEditOffcanvas _editOffcanvas;

    protected override async Task OnInitializedAsync()
    {
        await LoadTenantApps();
    }


    private async Task LoadTenantApps()
    {
        _appViewModels = await TenantService.GetTenantIntegrations();
    }
    
    private async Task CopyToClipboard(string text)
    {
        // Depends on a JavaScript function named "copyText" being available globally in the
        // browser page.
        await JS.InvokeAsync<object>("copyText", text);
    }

    private sealed class WebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false disables prerendering, so the component is rendered only in the browser
        /// and initialization runs there.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
