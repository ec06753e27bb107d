/*
 * Shows a list of invoices to signed-in users, loaded once when the component initializes. The
 * list's edit and create actions navigate to separate routes, and [Authorize] keeps
 * unauthenticated users from this page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Examples;
using QuareVex.Shared.Models.Examples;

namespace QuareVex.Client.Pages.Developer.Examples
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Developer/Examples/Invoices")]
    public partial class Invoices
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private EX_InvoiceService InvoicesService { get; set; } = default!;

        [Inject]
        private StateContainer StateContainer { get; set; } = default!;

        [Inject]
        private IAuthorizationService AuthService { get; set; } = default!;

        /// <summary>
        /// Stays null until GetInvoices completes, because the first render can happen before the
        /// awaited call returns, so the markup has to cope with null.
        /// </summary>
        private List<EX_InvoiceReportViewModel> _invoices;


        protected override async Task OnInitializedAsync()
        {
            _invoices = await InvoicesService.GetInvoices();
        }

        /// <summary>
        /// The path has no leading slash, so it resolves against the base URI; invoiceId "42" gives
        /// BaseUri plus "Developer/Examples/EditInvoice/42".
        /// </summary>
        private async Task NavigateToInvoice(string invoiceId)
        {
            // navigate to the invoice edit page
            NavigationManager.NavigateTo($"Developer/Examples/EditInvoice/{invoiceId}");
        }


        private async Task CreateInvoice()
        {
            // navigate to the new invoice page
            NavigationManager.NavigateTo($"Developer/Examples/CreateInvoice");
        }

    }
}
