/*
 * Runs an offcanvas form that creates or edits a client credential. A caller calls AddEditAsync,
 * which clears old errors, opens the panel and loads the client list, the credential and the
 * applications for its client. Field edits mark the form dirty, so closing first asks for
 * confirmation. A valid submit creates or updates through the credentials service, then hides the
 * panel and raises OffcanvasClosed on success, or shows server validation errors on failure.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.ClientCredentials;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.ClientCredentials;
using QuareVex.Shared.Models.Generic;
using System.ComponentModel.DataAnnotations;

namespace QuareVex.Client.Pages.ClientCredentials;

public partial class ClientCredentialEditOffcanvas
{
    private HxOffcanvas _editOffcanvas;

    private EditContext EditContext { get; set; }

    private ClientCredentialViewModel _clientCredential;

    /// <summary>
    /// Set by any field change and reset at the end of LoadDataAsync, so loading a record leaves
    /// the form clean.
    /// </summary>
    private bool _formIsDirty;

    [Inject]
    public IJSRuntime JS { get; set; }
    [Inject]
    private ApplicationService ApplicationService { get; set; }
    [Inject]
    private ClientService ClientService { get; set; }
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }
    [Inject]
    private ClientCredentialsService ClientCredentialsService { get; set; }
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Server errors returned by ApiResponseHelper for display; cleared at the start of each
    /// AddEditAsync.
    /// </summary>
    private List<string> _additionalErrors = new();

    public List<DropdownItem> _clients;
    public List<DropdownItem> _applications;

    private bool IsNew;
    private bool _saving = false;

    private string Title
    {
        get
        {
            return IsNew
            ? "Add Client Credential"
            : "Edit Client Credential";
        }
    }

    protected override async Task OnInitializedAsync()
    {
    }

    /// <summary>
    /// Client preselected by the caller; it is used only when a new credential is created.
    /// </summary>
    private string _clientId;

    private async Task HandleCloseClick()
    {
        // If the user answers No, the panel stays open and OffcanvasClosed is not raised.
        if (_formIsDirty)
        {
            var result = await MessageBox.ShowAsync("Client has changed", "You have made unsaved changes to this client. Are you sure you wish to discard the changes?", MessageBoxButtons.YesNo);

            if (result == MessageBoxButtons.Yes)
            {
                await _editOffcanvas.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
        }
        else
        {
            await _editOffcanvas.HideAsync();
            await OffcanvasClosed.InvokeAsync();
        }
    }
    [Parameter]
    public EventCallback OffcanvasClosed { get; set; }
    private async Task OnValidSubmit()
    {
        _saving = true;
        var response = IsNew
        ? await ClientCredentialsService.CreateAsync(_clientCredential)
        : await ClientCredentialsService.UpdateAsync(_clientCredential);

        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            MessengerService.AddInformation(IsNew ? "Client Credential created successfully." : "Client updated successfully.");

            await _editOffcanvas.HideAsync();

            await OffcanvasClosed.InvokeAsync();
        }
        else
        {
            // ProcessServerValidation applies the failed response to EditContext, and the list it
            // returns replaces _additionalErrors.
            _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);

            MessengerService.AddError("An error has occurred. Please try again.");
        }
        _saving = false;
    }
    public async Task AddEditAsync(string id = null, string clientId = null)
    {
        _additionalErrors.Clear();
        // The previous credential is dropped before the panel opens, so it is not kept while the
        // new one loads.
        _clientCredential = null;
        _clientId = clientId;
        await _editOffcanvas.ShowAsync();
        await LoadDataAsync(id);
    }
    public async Task HandleClientChangedAsync(string value)
    {
        _clientCredential.ClientId = value;
        // The application choices are reloaded for the newly selected client.
        _applications = (await ApplicationService.GetSelectorByClientId(_clientCredential.ClientId)).ToList();
    }
    private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        _formIsDirty = true;
    }
    private async Task DeleteAsync()
    {
        await ClientCredentialsService.DeleteAsync(_clientCredential.Id);
        await _editOffcanvas.HideAsync();
        
        await OffcanvasClosed.InvokeAsync();
    }
    protected async Task LoadDataAsync(string clientCredentialId = null)
    {
        _clients = (await ClientService.GetSelector()).ToList();
        IsNew = clientCredentialId == null;
        // With an id, the stored credential is fetched, or a blank model is used if the service
        // returns null; IsNew is still false then, so submit calls UpdateAsync. Without an id, a
        // new model starts with the preselected client.
        _clientCredential = clientCredentialId != null ? await ClientCredentialsService.GetByIdAsync(clientCredentialId) ?? new ClientCredentialViewModel() : new() { ClientId = _clientId };

        // With no client set, _applications keeps whatever list it held before.
        if (!string.IsNullOrEmpty(_clientCredential.ClientId))
        {
            _applications = (await ApplicationService.GetSelectorByClientId(_clientCredential.ClientId)).ToList();
        }

        EditContext = new EditContext(_clientCredential);
        // Each load builds a new EditContext and attaches the dirty-tracking handler to it.
        EditContext.OnFieldChanged += EditContext_OnFieldChanged;
        StateHasChanged();
        _formIsDirty = false;
    }
}
