/*
 * Presents an offcanvas panel for adding or editing a tenant. A caller invokes AddEditAsync with
 * an optional tenant id, which loads that tenant through TenantService or starts a blank model,
 * then opens the panel on the details tab. On a valid submit the model is added when it has no Id
 * and updated otherwise. Success hides the panel, while a failed response maps server validation
 * onto the form and the extra error list.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Shared;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Shared.Models.Tenants;
using QuareVex.Client.Services.Api;
using System.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Authorization;
using Havit.Blazor.Components.Web;
using Telerik.Blazor.Components;
using QuareVex.Client.Components.Generic.Environment;

namespace QuareVex.Client.Pages.Administration.Tenants;

[Authorize]
[Microsoft.AspNetCore.Components.Layout(typeof(Layouts.MainLayout))]
public partial class TenantEditModal
{
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Inject]
    private TenantService TenantService { get; set; }

    TenantEditModel TenantEditModel { get; set; } = new TenantEditModel();
    List<string> _additionalErrors = new List<string>();

    [Parameter]
    public EventCallback OffCanvasClosed { get; set; }

    private string _persistentTabId = "details";

    private bool _saving = false;

    private string Title
    {
        get
        {
            if (IsNew)
            {
                return "Add Tenant";
            }
            return "Edit Tenant";
        }
    }

    /// <summary>
    /// A blank model has a null Id, so an id that GetById cannot find also leads to the Add path on
    /// submit.
    /// </summary>
    private bool IsNew => TenantEditModel?.Id == null;

    HxOffcanvas _addEditTenantOffCanvas;

    protected async Task LoadDataAsync(string? tenantId = null)
    {
        // The fallback covers both a missing id and a null result from the service, so
        // TenantEditModel is never left null here.
        TenantEditModel = (tenantId != null ? await TenantService.GetById(tenantId) : null) ?? new TenantEditModel();

        StateHasChanged();

    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;
        _additionalErrors.Clear();

        var apiResponse = IsNew
            ? await TenantService.Add(TenantEditModel)
            : await TenantService.Update(TenantEditModel);

        if (apiResponse.HttpResponseMessage.IsSuccessStatusCode)
        {
            await _addEditTenantOffCanvas.HideAsync();
        }
        else
        {
            // This replaces the list cleared at the start of the submit rather than appending to
            // it.
            _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, apiResponse);
        }

        _saving = false;
    }

    public async Task AddEditAsync(string? tenantId = null)
    {
        // Returns without loading or showing anything while no panel reference has been set.
        if (_addEditTenantOffCanvas is null) return;
        _additionalErrors.Clear();

        await LoadDataAsync(tenantId);

        await _addEditTenantOffCanvas.ShowAsync();
        _persistentTabId = "details";
    }

    private async Task HandleCloseClick()
    {
        if (_addEditTenantOffCanvas is null) return;
        await _addEditTenantOffCanvas.HideAsync();
        // Only this close path notifies the parent; a successful save hides the panel without
        // invoking OffCanvasClosed.
        await OffCanvasClosed.InvokeAsync();
    }
}
