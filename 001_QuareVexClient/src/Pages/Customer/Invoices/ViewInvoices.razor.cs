/*
 * Lists a client's QuickBooks invoices in a Telerik grid, with search, client and paid-status
 * filters, running totals, and PDF viewing or download. On startup it checks whether the client is
 * connected to QuickBooks. The grid's read handler builds a filter model from the current filter
 * state, fetches all matching invoices, then pages and sorts them locally. Each filter setter
 * resets the grid to page one and rebinds it, which runs the read handler again. Both PDF actions
 * get the file through the same service call, either streaming it to a browser download or loading
 * its bytes into the viewer.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Customer.Invoices
{
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Authorization;
	using Microsoft.AspNetCore.Components.Routing;
	using QuareVex.Client;
	using QuareVex.Client.Helpers;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http.Json;
	using System.Text.Json;
	using System.Threading.Tasks;
	using Havit.Blazor.Components.Web.Bootstrap;
	using Microsoft.JSInterop;
	using Telerik.Blazor.Components;
	using QuareVex.Shared.Models.Quickbooks;
	using Telerik.DataSource.Extensions;
	using Agilx.Extensions;
	using System;
	using Microsoft.AspNetCore.Authorization;

	public partial class ViewInvoices : ComponentBase, IDisposable
	{
		private QuickbooksInvoicesGridFilterModel Filter { get; set; } = new QuickbooksInvoicesGridFilterModel();
		private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
		private int _debounceDelay = 300;
		private int _minimumChars = 0;
		private bool _gridLoading = false;
		private TelerikGrid<QuickbooksInvoicesGridViewModel> _grid;
		private bool _initialLoad = true;
		private string _selectedInvoiceNumber = "";
		private HxModal _downloadModal;
		private decimal _total = 0;
		private decimal _totalDue = 0;
		private bool _quickbooksConnected = false;
		private HxOffcanvas _pdfOffcanvas;

		protected override async Task OnInitializedAsync()
		{
			_initialLoad = true;
			
			_quickbooksConnected = await this.ClientService.IsClientQuickbooksConnected();
			
			_initialLoad = false;
			
			await base.OnInitializedAsync();
		}

		private async Task ReadItems(GridReadEventArgs args)
		{
			// When the debounce helper returns true, this read ends without setting args.Data, so
			// the grid keeps the rows it already shows.
			if (await DebounceHelper.DebounceAsync(this.SearchText, _minimumChars, _debounceDelay))
			{
				return;
			}

			var filterModel = new QuickbooksInvoicesGridFilterModel
			{
				SearchText = SearchText,
				DataSourceRequest = args.Request,
				ClientIds = ClientIds,
				ShowPaid = ShowPaid
			};

			_gridLoading = true;
			var invoices = await this.QuickbooksService.GetClientInvoiceGridModels(filterModel);
			// Paging and sorting happen here on the fetched list, so the totals below cover every
			// matching invoice, not just the visible page.
			var result = await invoices.ToDataSourceResultAsync(args.Request);

			args.Data = result.Data;
			args.Total = result.Total;
			
			if (invoices != null && invoices.Count > 0)
			{
				// A null Amount counts as zero; for example amounts 100, null and 50 give a total
				// of 150.
				_total = invoices.Sum(x => x.Amount == null ? 0 : x.Amount.Value);
				_totalDue = invoices.Sum(x => x.Balance == null ? 0 : x.Balance.Value);
			}
			else
			{
				// A null or empty result resets both totals to zero.
				_total = 0;
				_totalDue = 0;
			}

			_gridLoading = false;
		}
		
		private async Task DownloadInvoicePdf(string invoiceId, string invoiceNumber)
		{
			await _downloadModal.ShowAsync();
			
			var fileStream = await this.QuickbooksService.DownloadInvoicePdf(invoiceId);
			
			var fileName = "Invoice-" + invoiceNumber + ".pdf";
			
			// The using disposes the stream reference once the JavaScript download call has
			// returned.
			using var streamRef = new DotNetStreamReference(stream: fileStream);
			await JS.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef);
			
			await _downloadModal.HideAsync();
		}
		
		public TelerikPdfViewer PdfViewerRef { get; set; }
		public byte[] FileData { get; set; }
		
		private async Task ViewPdf(string invoiceId, string invoiceNumber)
		{
			// Clearing the bytes first keeps the viewer from showing the previous invoice while
			// the new one loads.
			FileData = null;

			await _pdfOffcanvas.ShowAsync();
			
			_selectedInvoiceNumber = invoiceNumber;
			
			var fileStream = await this.QuickbooksService.DownloadInvoicePdf(invoiceId);
			FileData = fileStream.ToByteArray();
		}
		
		private async Task OpenInvoicePaymentLinkInNewTab(string url)
		{
			await JS.InvokeVoidAsync("open", url, "_blank");
		}

		private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
		{
			// The name comes from the invoice number that ViewPdf stored.
			args.FileName = "Invoice-" + _selectedInvoiceNumber;
		}

		public void Dispose()
		{
			
		}

		private string SearchText
		{
			// Null filter values read back as an empty string or an empty list.
			get => Filter.SearchText ?? "";
			set
			{
				Filter.SearchText = value;
				OnFilter();
			}
		}

		private List<string> ClientIds
		{
			get => Filter.ClientIds ?? new List<string>();
			set
			{
				Filter.ClientIds = value;
				OnFilter();
			}
		}

		private bool ShowPaid
		{
			get => Filter.ShowPaid;
			set
			{
				Filter.ShowPaid = value;
				OnFilter();
			}
		}

		private void OnFilter()
		{
			// Requires the grid reference to be assigned, so a filter setter that runs before the
			// grid renders would fail.
			_grid.CurrentPage = 1;
			_grid.Rebind();
		}

		public async Task ClearFilter()
		{
			// Replacing the model skips the setters, so the grid must be refreshed explicitly.
			Filter = new QuickbooksInvoicesGridFilterModel();
			OnFilter();
		}
	}
}

#pragma warning restore 1591
