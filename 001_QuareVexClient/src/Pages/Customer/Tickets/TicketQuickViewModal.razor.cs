/*
 * Backs a customer-policy modal that shows a ticket's quick-view data. The public show method
 * first fetches the model through the injected ticket service, stores it and re-renders, and only
 * then opens the modal.
 */
using System.Threading.Tasks;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Models.Customers.Tickets;

namespace QuareVex.Client.Pages.Customer.Tickets;

[Authorize(Policy = "Customer User")]
public partial class TicketQuickViewModal
{
    [Inject]
    private CustomerTicketService CustomerTicketService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Stays null until the first load completes, and each later load replaces it.
    /// </summary>
    private CustomerTicketQuickViewModel _model;

    // Reference to details modal
    private HxModal _detailsModal;

    #region Public Methods

    /// <summary>
    /// Shows the ticket details modal for a specific ticket
    /// </summary>
    public async Task ShowDetailesModal(string ticketId = null)
    {
        await LoadDataAsync(ticketId);
        // Runs only after the awaited load, so the modal opens with the fetched model already
        // rendered.
        await _detailsModal.ShowAsync();
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Loads the quick view data for the ticket
    /// </summary>
    protected async Task LoadDataAsync(string ticketId)
    {
        // The ticket id is passed through unchanged, including the null default.
        _model = await CustomerTicketService.GetCustomerTicketQuickViewModel(ticketId);

        // Force UI update
        StateHasChanged();
    }
    #endregion
}
