/*
 * Drives a Blazor offcanvas panel for creating or editing a web contact. A parent calls
 * AddEditAsync with an id or null, which opens the panel with no model and then loads the status
 * dropdown items and the edit model through MarketingService. IsNew, set during that load, decides
 * whether submit creates or updates and which message is shown. Save and delete treat only HTTP
 * 200 as success, closing the panel and raising ContactSaved or ContactDeleted for the parent.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Services.Api.Marketing;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.WebContacts;

namespace QuareVex.Client.Pages.Marketing;

public partial class EditWebContactOffcanvas
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject] private MarketingService MarketingService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    private HxOffcanvas _offcanvas;
    private WebContactEditModel _model;
    private IEnumerable<DropdownItem> _contactStatuses;
    /// <summary>
    /// Set by LoadDataAsync from whether an id was passed; read by Title and OnValidSubmit.
    /// </summary>
    private bool IsNew;

    private string Title => IsNew ? "New Web Contact" : "Edit Web Contact";

    [Parameter]
    public EventCallback ContactSaved { get; set; }

    [Parameter]
    public EventCallback ContactDeleted { get; set; }

    public async Task AddEditAsync(string contactId = null)
    {
        // Clearing the model first means the previous contact is not kept while the next one
        // loads.
        _model = null;
        await _offcanvas.ShowAsync();
        await LoadDataAsync(contactId);
    }

    protected async Task LoadDataAsync(string contactId = null)
    {
        IsNew = contactId == null;
        _contactStatuses = await MarketingService.GetWebContactStatusSelectors();

        if (contactId != null)
        {
            // A null result gives an empty model, but IsNew stays false, so saving it still goes
            // through UpdateWebContact.
            _model = await MarketingService.GetWebContactEditModel(contactId) ?? new WebContactEditModel();
        }
        else
        {
            _model = new WebContactEditModel();
        }

        // The load is started by the parent's call rather than this component's own event, so a
        // re-render is requested explicitly.
        StateHasChanged();
    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        // Guards against submitting before LoadDataAsync has produced a model.
        if (_model == null) return;

        HttpResponseMessage res;
        if (IsNew)
        {
            res = await MarketingService.CreateWebContact(_model);
        }
        else
        {
            res = await MarketingService.UpdateWebContact(_model);
        }

        // Only 200 counts as success; a 201 or 204 takes the error branch.
        if (res.StatusCode == System.Net.HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            await ContactSaved.InvokeAsync();
            MessengerService.AddInformation(IsNew ? "Web contact added successfully" : "Web contact updated successfully");
        }
        else
        {
            MessengerService.AddError("Error saving web contact");
        }
    }

    private async Task DeleteAsync()
    {
        if (await MessageBoxService.ConfirmAsync("Delete Web Contact", "Are you sure you want to delete this web contact?"))
        {
            var res = await MarketingService.DeleteWebContact(_model.Id);
            if (res.StatusCode == System.Net.HttpStatusCode.OK)
            {
                await _offcanvas.HideAsync();
                await ContactDeleted.InvokeAsync();
                MessengerService.AddInformation("Web contact deleted successfully");
            }
            else
            {
                MessengerService.AddError("Error deleting web contact");
            }
        }
    }
}
