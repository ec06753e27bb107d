/*
 * Blazor page code that loads the client named by the route's clientId, then that client's contact
 * view models, through the injected ClientService. It stores both in fields for the page's markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Models.ClientContacts;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Clients;

[Layout(typeof(QuareVex.Client.Layouts.MainLayout))]
[Route("/clients/{clientId}/contacts")]
public partial class ClientContacts
{
    [Inject]
    private QuareVex.Client.Services.Api.Clients.ClientService ClientService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    IAuthorizationService AuthService { get; set; }
    
    private QuareVex.Shared.Models.Clients.ClientEditViewModel _client;

    private bool _isLoading;

    private TelerikGrid<ClientContactViewModel> _grid;

    private ClientContactEditOffcanvas _editOffcanvas;

    private DeleteClientContactModal _deleteModal;

    /// <summary>
    /// Bound from the {clientId} route segment and passed unchanged to both service calls.
    /// </summary>
    [Parameter]
    public string ClientId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        this._client = await ClientService.GetClientById(ClientId);
        await LoadContacts();
    }

    /// <summary>
    /// Raises _isLoading only around the contacts fetch, so the markup can show a loading state
    /// meanwhile.
    /// </summary>
    private async Task LoadContacts()
    {
        _isLoading = true;
        _contacts = await ClientService.GetClientContactViewModels(this.ClientId);
        _isLoading = false;
    }
    /// <summary>
    /// Starts as an empty list so the page can render before the first fetch finishes.
    /// </summary>
    List<ClientContactViewModel> _contacts = new();
}
