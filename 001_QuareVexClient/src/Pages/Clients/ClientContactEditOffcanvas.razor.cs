/*
 * A Blazor offcanvas panel that adds, edits or deletes one contact of the client given by
 * ClientId. A parent calls AddEditAsync, which clears old errors, opens the panel and loads the
 * contact, or builds a new one when no id is passed. IsNew is set during that load and later
 * chooses between create and update, the messages and the title. On success, Save and DeleteAsync
 * close the panel and raise ContactSaved; on failure they fill _additionalErrors.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.ClientContacts;
using System.Net;
using System.Net.Http.Json;

namespace QuareVex.Client.Pages.Clients;

public partial class ClientContactEditOffcanvas : ComponentBase
{
    [Inject] private ClientService ClientService { get; set; } = null!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] protected IHxMessageBoxService MessageBox { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    [Parameter] public EventCallback ContactSaved { get; set; }
    [Parameter] public string ClientId { get; set; } = string.Empty;

    private ClientContactEditModel _editModel = null!;
    private List<string> _additionalErrors = new();
    private HxOffcanvas _offcanvas = null!;
    private bool IsNew = false;

    public async Task AddEditAsync(string? contactId = null)
    {
        _additionalErrors.Clear();
        // Drops the previously edited contact before the panel opens, so stale values are not kept
        // while the new one loads.
        _editModel = null!;

        await _offcanvas.ShowAsync();

        await LoadDataAsync(contactId);
    }

    protected async Task LoadDataAsync(string? contactId = null)
    {
        // IsNew is fixed here and read later by Save and Title, so they follow the most recent
        // load.
        IsNew = contactId == null;
        
        // If the service returns null for an existing id, a model with only Id set is used, and
        // ClientId stays unset.
        _editModel = contactId != null
            ? await ClientService.GetClientContactEditModel(contactId) ?? new ClientContactEditModel { Id = contactId }
            : new ClientContactEditModel { Id = contactId, ClientId = ClientId };

        // Re-renders so the loaded model appears in the panel that AddEditAsync has already shown.
        StateHasChanged();
    }

    private async Task Save()
    {
        if (_editModel == null)
            return;

        _additionalErrors.Clear();

        var response = IsNew ? await ClientService.CreateClientContact(_editModel) : await ClientService.UpdateClientContact(_editModel);

        // Only status 200 counts as success here; any other code, including other 2xx codes, goes
        // to the error branch.
        if (response!.StatusCode == HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            await ContactSaved.InvokeAsync();

            MessengerService.AddInformation(IsNew ? "Contact added successfully" : "Contact updated successfully");
        }
        else
        {
            Dictionary<string, List<string>>? result = null;
            try
            {
                // The error body is read as a map from field names to message lists. If it has
                // another shape, a generic error is shown instead.
                result = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (Exception)
            {
                MessengerService.AddError(IsNew ? "Unable to add contact" : "Unable to update contact");
            }
            if (result != null)
            {
                // Messages from every field are flattened into one list.
                foreach (var error in result)
                    _additionalErrors.AddRange(error.Value);
            }
        }
    }

    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();

        // Ask for confirmation.
        if (await MessageBox.ConfirmAsync("Delete Contact", $"Are you sure you want to delete contact {_editModel.FirstName} {_editModel.LastName}?"))
        {
            // Did user say yes?
            var response = await ClientService.DeleteContact(_editModel.Id);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await _offcanvas.HideAsync();
                await ContactSaved.InvokeAsync();
            }
            else
            {
                // Replaces the list with the errors from the delete response instead of appending
                // to it.
                _additionalErrors = response.AdditionalErrors;
            }
        }
    }

    private string Title
    {
        get
        {
            return IsNew ? "New Contact" : "Edit Contact";
        }
    }
}
