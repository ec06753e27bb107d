/*
 * Blazor editor component that receives its type model from a parent and, when initialized, only
 * runs the base component's initialization, adding no setup of its own.
 */
using QuareVex.Shared.Models.TenantIntegrationTypeModels;
using QuareVex.Shared.Models.Tenants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;

namespace QuareVex.Client.Components.TenantIntegrations
{
    public partial class ZohoEmailTenantAppEditor : ComponentBase
    {

        /// <summary>
        /// Assigned by the parent component through Blazor parameter binding.
        /// </summary>
        [Parameter] public ZohoEmailTypeModel TypeModel { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Only the base initialization runs here.
            await base.OnInitializedAsync();
        }
    }
}
