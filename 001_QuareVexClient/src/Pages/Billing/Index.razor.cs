using System.Net;
using System.Net.Http.Json;
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.Services;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Constants.Tickets;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Quickbooks;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Billing;

/// <summary>
/// Index.razor class
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/billing")]
[RenderModeInteractiveWebAssembly(prerender: false)]
public partial class Index : IDisposable
{
    #region Injections

    /// <summary>
    /// Bootstrap UI Modal Service 
    /// </summary>
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; } = default!;

    /// <summary>
    /// Authentication State
    /// </summary>
    [Inject]
    private AuthenticationStateProvider AuthState { get; set; } = default!;
    #endregion

    #region Private Variables
    /// <summary>
    /// Stores the search text for the grid filtering.
    /// </summary>
    private string? _searchText;

    /// <summary>
    /// Reference to the Telerik Grid component displaying billable items
    /// </summary>
    private TelerikGrid<BillableViewModel>? _grid;
    /// <summary>
    /// Reference to the Telerik Grid component displaying recurring billables
    /// </summary>
    private TelerikGrid<RecurringBillableViewModel>? _recurringGrid;
    /// <summary>
    /// Reference to the Telerik Grid component displaying billable support items
    /// </summary>
    private TelerikGrid<BillableStoryViewModel>? _billableStoryGrid;
    /// <summary>
    /// Holds the Authentication State
    /// </summary>
    private AuthenticationState _auth = default!;

    /// <summary>
    /// List of available clients in the dropdown selector
    /// </summary>
    private IEnumerable<DropdownItem>? _clients;

    /// <summary>
    /// Currently selected client IDs for filtering
    /// </summary>
    private List<string>? _clientIdsToDisplay;

    /// <summary>
    /// Currently selected project IDs for filtering
    /// </summary>
    private List<string>? _projectIdsToDisplay;

    /// <summary>
    /// List of available sprints in the dropdown selector
    /// </summary>
    private IEnumerable<DropdownItem>? _sprints;

    /// <summary>
    /// Currently selected sprint IDs for filtering
    /// </summary>
    private List<string>? _sprintIdsToDisplay;

    /// <summary>
    /// Controls whether the project selector is enabled based on client selection
    /// </summary>
    private bool _projectSelectorEnabled;

    /// <summary>
    /// Reference to the billable edit offcanvas component
    /// </summary>
    private BillableEditOffcanvas? _editOffcanvas;
    /// <summary>
    /// Reference to the recurring billable edit offcanvas component
    /// </summary>
    private RecurringBillableEditOffcanvas? _recurringEditOffcanvas;

    /// <summary>
    /// Reference to the billable recurring modal
    /// </summary>
    private CreateBillablesFromRecurringModal? _createBillablesFromRecurringModal;
    /// <summary>
    /// Reference to the billable support modal
    /// </summary>
    private CreateBillablesFromSupportModal? _createBillablesFromSupportModal;
    /// <summary>
    /// Reference to the Story Edit offcanvas
    /// </summary>
    private StoryboardStoryEditOffcanvas? _storyEditOffcanvas;
    /// <summary>
    /// Reference to the Ticket Edit offcanvas
    /// </summary>
    private TicketEditOffcanvas? _ticketEditOffcanvas;

    /// <summary>
    /// List of recurring billables for the selected client
    /// </summary>
    private List<RecurringBillableViewModel>? _recurringBillables;

    /// <summary>
    /// List of billable support items for the selected client
    /// </summary>
    private List<BillableStoryViewModel>? _billableStories;

    /// <summary>
    /// List of billable items for the selected client
    /// </summary>
    private List<BillableViewModel>? _billables;

    /// <summary>
    /// Currently selected client IDs for filtering (support tab).
    /// </summary>
    private List<string>? _supportClientIdsToDisplay;

    /// <summary>
    /// Currently selected project IDs for filtering (support tab).
    /// </summary>
    private List<string>? _supportProjectIdsToDisplay;

    /// <summary>
    /// Currently selected sprint IDs for filtering (support tab).
    /// </summary>
    private List<string>? _supportSprintIdsToDisplay;

    /// <summary>
    /// Controls whether the project selector is enabled for support tab.
    /// </summary>
    private bool _supportProjectSelectorEnabled;

    /// <summary>
    /// Reference to the Quickbooks invoice creation confirmation modal
    /// </summary>
    private HxModal _qbModal = default!;
    /// <summary>
    /// Controls the visibility of the invoice creation modal
    /// </summary>
    private bool _creatingInvoices;

    /// <summary>
    /// Controls whether billables should be sent as attachments in quickbooks
    /// </summary>
    private bool _sendBillableAttachments;
    /// <summary>
    /// Controls whether an invoice creation has completed.
    /// Used in modal to show either a confirm or complete status.
    /// </summary>
    private bool _invoiceCreationComplete;

    /// <summary>
    /// Total amount of the listed billable items
    /// </summary>
    private decimal? _total;
    /// <summary>
    /// Total payments of the listed billable items
    /// </summary>
    private decimal? _totalPayments;

    private decimal? _totalSupportAmount;
    private decimal? _totalSupportHours;
    /// <summary>
    /// Aggregated recurring billable values
    /// </summary>
    private decimal? _totalRecurringAmount;
    /// <summary>
    /// Count of recurring billables
    /// </summary>
    private int _recurringCount;

    /// <summary>
    /// Count of billable stories
    /// </summary>
    private int _billableStoryCount;

    /// <summary>
    /// The hub connection.
    /// </summary>
    private HubConnection? _hubConnection;

    /// <summary>
    /// Preview PDF Offcanvas
    /// </summary>
    private HxOffcanvas? _pdfOffcanvas;

    /// <summary>
    /// Indicates whether the support tab is the active tab
    /// </summary>
    private bool IsSupportTabSelected;

    /// <summary>
    /// Indicates whether the SignalR hub connection is connected
    /// </summary>
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;
    #endregion

    #region Lifecycle Methods
    /// <summary>
    /// Initializes the component and loads required data.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _auth = await AuthState.GetAuthenticationStateAsync();

        // The hub connection is set up before any data loads, so hub messages that arrive during
        // the initial load can already be received.
        await ConfigureHubConnection();
        // _initialLoad stays true for the whole first load and is reset only after all three grids
        // have loaded.
        _initialLoad = true;

        await LoadSelectorData();

        // Runs after the selectors load and before the grids load, so the first grid queries
        // already carry the current sprint in Filter.SprintIds.
        await LoadCurrentSprint();

        // The three grid loads run concurrently; each calls StateHasChanged on its own, so
        // whichever finishes first renders while the others are still null.
        await Task.WhenAll(LoadBillables(), LoadRecurringBillables(), LoadBillableStories());

        _initialLoad = false;
    }

    /// <summary>
    /// Attempts to load the current sprint and set default values
    /// </summary>
    private async Task LoadCurrentSprint()
    {
        var sprint = await SprintService.GetCurrentSprint();

        // With no current sprint the sprint filters stay as they were and the first load is not
        // narrowed by sprint.
        if (sprint is null) return;

        // The same sprint is written to the support tab selector, the shared filter and the
        // billables tab selector so all three agree on first display.
        _supportSprintIdsToDisplay = [sprint.Id];
        Filter.SprintIds = [sprint.Id];
        _sprintIdsToDisplay = [sprint.Id];
    }

    /// <summary>
    /// Loads recurring billables
    /// </summary>
    private async Task LoadRecurringBillables()
    {
        // Selection is cleared before reloading, because selected rows would otherwise refer to
        // items no longer in the reloaded list.
        _selectedRecurring = [];
        _recurringBillables = await BillablesService.GetRecurringBillableGridModels();
        // An empty or null result gives a count of zero; the amount total stays null when the list
        // is null.
        _recurringCount = _recurringBillables?.Count ?? 0;
        _totalRecurringAmount = _recurringBillables?.Sum(x => x.Amount);

        StateHasChanged();
    }
    /// <summary>
    /// Loads billable support stories
    /// </summary>
    private async Task LoadBillableStories()
    {
        // Support stories share the same Filter as the billables grid, so client, project and
        // sprint choices narrow both tabs.
        _billableStories = await BillablesService.GetBillableStoryGridModels(Filter);
        _billableStoryCount = _billableStories?.Count ?? 0;

        _totalSupportAmount = _billableStories?.Sum(x => x.Amount);
        _totalSupportHours = _billableStories?.Sum(x => x.BillableHours);

        StateHasChanged();
    }

    /// <summary>
    /// Loads billables based on the current filter settings
    /// </summary>
    private async Task LoadBillables()
    {
        // Selected billables are dropped on every reload so a batch invoice or delete never acts
        // on rows from an older result.
        _selectedBillables = [];
        _billables = await BillablesService.GetBillableGridModels(Filter);

        // _total is reset to zero while _totalPayments keeps its last value when the service
        // returns null.
        _total = 0;
        if (_billables is not null)
        {
            _total = _billables.Sum(x => x.Total);
            // Missing payments count as zero, e.g. payments of 100, null and 50 give 150.
            _totalPayments = _billables.Sum(x => x.TotalPayments.GetValueOrDefault());
        }

        StateHasChanged();
    }

    /// <summary>
    /// Loads data for the client and project selectors
    /// </summary>
    private async Task LoadSelectorData()
    {
        await GetClientSelectors();

        // Sprint selectors load before projects; with no client chosen yet, all projects are
        // loaded.
        await GetSprintSelectors();

        await GetProjectSelectors();
    }
    #endregion

    #region Service Methods
    /// <summary>
    /// Deletes a recurring billable after confirmation
    /// </summary>
    /// <param name="billableId">The ID of the recurring billable to delete</param>
    private async Task DeleteRecurringBillableClicked(string billableId)
    {
        var confirmed = await MessageBox.ConfirmAsync("Delete Recurring Billable?",
            "Are you sure you want to delete this recurring billable?");
        if (!confirmed) return;

        if ((await BillablesService.DeleteRecurringBillable(billableId)).StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Billable deleted successfully");
            await LoadRecurringBillables();
        }
        else
        {
            MessengerService.AddError("Failed to delete billable");
        }
    }

    /// <summary>
    /// Gets all client dropdown selectors
    /// </summary>
    private async Task GetClientSelectors()
    {
        // The cast yields null when the selector result is not a List of DropdownItem, leaving the
        // client dropdown empty.
        _clients = (await ClientService.GetSelector()) as List<DropdownItem>;
    }
    /// <summary>
    /// Add mode for the editor
    /// </summary>
    private async Task AddEditAsync(string? billableId = null)
    {
        if (_editOffcanvas is null) return;
        await _editOffcanvas.AddEditAsync(billableId);
    }
    /// <summary>
    /// Add mode for the editor
    /// </summary>
    private async Task AddEditRecurringAsync(string? billableId = null)
    {
        if (_recurringEditOffcanvas is null) return;
        await _recurringEditOffcanvas.AddEditAsync(billableId);
    }

    /// <summary>
    /// Updates project selectors based on selected clients
    /// </summary>
    /// <param name="clientIds">List of selected client IDs</param>
    private async Task GetProjectSelectors(List<string>? clientIds = null)
    {
        // With client IDs, one request per client is made and the results are concatenated; an
        // empty list gives no projects.
        if (clientIds is not null)
        {
            _projects = [];
            foreach (var clientId in clientIds)
            {
                var projects = await ProjectService.GetSelectorByClientId(clientId);
                _projects = _projects.Concat(projects);
            }
        }
        else
        {
            // Without client IDs every project is offered.
            var projects = await ProjectService.GetSelector();


            _projects = projects;
        }
    }
    private async Task GetSprintSelectors()
    {
        _sprints = await SprintService.GetOpenSprintSelectors();
    }

    /// <summary>
    /// Handles client selection changes and updates project filtering
    /// </summary>
    /// <param name="args">List of selected client IDs</param>
    private async Task SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        Filter.ClientIds = args;

        // Both branches reload the grids; only a non-empty selection rebuilds the project list and
        // decides whether the project selector is enabled.
        if (args.Count == 0)
        {
            await LoadBillables();
            await LoadBillableStories();
        }
        else
        {
            await LoadBillables();
            await LoadBillableStories();
            await GetProjectSelectors(args);

            // The project selector is enabled only when the chosen clients have at least one
            // project.
            _projectSelectorEnabled = _projects.ToList().Count > 0;
        }
    }

    private async Task SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;

        Filter.ProjectIds = args;
        await LoadBillables();
        await LoadBillableStories();
    }
    private async Task SelectedSprintsChanged(List<string> args)
    {
        _sprintIdsToDisplay = args;

        Filter.SprintIds = args;
        await LoadBillables();
        await LoadBillableStories();
    }
    /// <summary>
    /// Handles changes to selected billable item checkboxes
    /// </summary>
    /// <param name="billable">The billable item that was changed</param>
    /// <param name="e">Event arguments containing the new checkbox state</param>
    private async Task SelectedBillablesChanged(BillableViewModel billable, ChangeEventArgs e)
    {
        if (bool.Parse(e.Value.ToString()!))
        {
            _selectedBillables?.Add(billable);
        }
        else
        {
            _selectedBillables?.Remove(billable);
        }
    }

    /// <summary>
    /// Handles the "Select All" checkbox for billables
    /// </summary>
    /// <param name="e">Event arguments from the checkbox</param>
    private async Task SelectAllBillablesChanged(ChangeEventArgs e)
    {
        if (bool.Parse(e.Value.ToString()!))
        {
            // Select all takes only billables that are configured for Quickbooks and not yet
            // invoiced, so the batch never includes rows that cannot be invoiced.
            _selectedBillables = _billables?
                .Where(b => b.IsQuickbooksConfigured && b.QuickbooksInvoiceId is null)
                .ToList();
        }
        else
        {
            _selectedBillables = [];
        }
    }

    private async Task SelectedRecurringChanged(IEnumerable<RecurringBillableViewModel> args)
    {
        var validModels = args.ToList();
        // An empty selection is stored as a fresh empty list, not the incoming sequence.
        _selectedRecurring = validModels.Count > 0
            ? validModels
            : [];
    }
    /// <summary>
    /// Maintains a list of selected support items to construct billable items
    /// </summary>
    private async Task SelectedBillableStoriesChanged(IEnumerable<BillableStoryViewModel> args)
    {
        var validModels = args.ToList();
        _selectedBillableStories = validModels.Count > 0
            ? validModels
            : [];
    }


    /// <summary>
    /// Shows the Batch Invoice Confirmation Modal
    /// </summary>
    private async Task ShowInvoiceCreationModal()
    {
        // Both flags are reset so the modal opens in its confirm state rather than showing a
        // previous run's result.
        _creatingInvoices = false;
        _invoiceCreationComplete = false;
        await _qbModal.ShowAsync();
    }

    /// <summary>
    /// Creates quickbooks invoices for selected billable items
    /// </summary>
    private async Task CreateBatchInvoices()
    {
        // Nothing is sent when no billables are selected.
        if (_selectedBillables is null
            || _selectedBillables.Count <= 0) return;

        _invoiceCreationComplete = false;

        // Clear out existing hub messages
        _invoicesCreatedHubMessageModels = [];

        // Setting this before the request switches the modal into its in-progress state.
        _creatingInvoices = true;

        // Rows that already have an invoice ID are excluded again here, since individual
        // checkboxes can add any row regardless of the select-all rule.
        var models = _selectedBillables
            .Where(b => b.QuickbooksInvoiceId is null)
            .Select(x => x.BillableId!)
            .ToList();

        var response = await QuickbooksService.CreateBatchInvoicesFromBillables(models, _emailInvoices, _sendBillableAttachments);
        // A null response returns early and leaves the modal in its in-progress state.
        if (response is null) return;

        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Success", "Invoices created successfully");
        }
        else
        {
            // On a non-OK status the body is read as a batch response and its error text is shown.
            var deserialized = await response.Content
                .ReadFromJsonAsync<QuickbooksBatchInvoiceResponseModel>();

            MessengerService.AddError("Error", deserialized?.ErrorBlob);
        }

        // The selection is cleared and the modal marked complete before reloading, so the modal's
        // complete state does not depend on the reloads.
        _selectedBillables = [];
        _invoiceCreationComplete = true;
        await LoadBillables();

        await LoadBillableStories();

        _grid.Rebind();
    }

    private async Task ShowCreateBillableFromRecurringModal()
    {
        if (_selectedRecurring is null) return;
        await _createBillablesFromRecurringModal.Show(_selectedRecurring);
    }
    private async Task ShowCreateBillableFromSupportModal()
    {
        if (_selectedBillableStories is null) return;
        await _createBillablesFromSupportModal.Show(_selectedBillableStories);
    }
    private async Task BillablesCreatedFromRecurring()
    {
        // Recurring selection is cleared to null here; LoadRecurringBillables then resets it to an
        // empty list.
        _selectedRecurring = null;
        await LoadBillables();
        await LoadBillableStories();
        await LoadRecurringBillables();
    }


    /// <summary>
    /// Deletes a billable item after confirmation
    /// </summary>
    /// <param name="billableId">The ID of the billable item to delete</param>
    public async Task DeleteBillable(string? billableId)
    {
        // A null ID exits before asking for confirmation.
        if (billableId is null) return;

        var confirmed = await MessageBox.ConfirmAsync("Delete Billable?",
            "Are you sure you want to delete this billable?");
        if (!confirmed) return;

        if ((await BillablesService.DeleteBillable(billableId)).StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Billable deleted successfully");
            await LoadBillables();
        }
        else
        {
            MessengerService.AddError("Failed to delete billable");
        }
    }
    /// <summary>
    /// Deletes all selected billables.
    /// Shows a confirmation dialog and processes deletions sequentially.
    /// </summary>
    /// <returns>Task representing the asynchronous operation</returns>
    private async Task DeleteSelectedBillables()
    {
        if (_selectedBillables is null) return;

        var success = true;

        var confirmed = await MessageBox.ConfirmAsync("Delete Billables?",
            "Are you sure you want to delete these billables?");
        if (confirmed)
        {
            // Deletions run one after another; a failure does not stop the loop, it only switches
            // the final message to an error.
            foreach (var billable in _selectedBillables)
            {
                var response = await BillablesService.DeleteBillable(billable.BillableId);

                if (response.StatusCode != HttpStatusCode.OK) success = false;
            }

            if (success)
            {
                MessengerService.AddInformation("Billables deleted successfully");
                await LoadBillables();
            }
            else
            {
                MessengerService.AddError("Failed to delete billables");
            }

            // The grid reloads after the loop whether or not any deletion failed, so successful
            // deletions still disappear.
            await LoadBillables();
        }
    }

    private async Task BillablesCreatedFromSupport()
    {
        // Selected stories are cleared because they have just been turned into billables.
        _selectedBillableStories = [];
        await LoadBillables();
        _grid.Rebind();
        await LoadBillableStories();
        _billableStoryGrid.Rebind();
    }

    /// <summary>
    /// Called with the grid's edited row; anything other than a BillableStoryViewModel is ignored.
    /// </summary>
    private async Task UpdateSupportStory(GridCommandEventArgs args)
    {
        if (args.Item is not BillableStoryViewModel model) return;

        var response = await BillablesService.UpdateSupportStoryBillableHours(model);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The support grid is reloaded only on success, so a failed update leaves the edited
            // row in the grid.
            await LoadBillableStories();
            _billableStoryGrid.Rebind();
        }
        else
        {
            MessengerService.AddError("Failed to update billable");
        }
    }

    /// <summary>
    /// Sync Quickbooks payments for a selected invoice
    /// </summary>
    /// <param name="invoiceTrxId">Quickbooks Invoice TrxId</param>
    private async Task SyncQbPayments(string invoiceTrxId)
    {
        var response = await QuickbooksService.SyncQbPaymentsForInvoice(invoiceTrxId);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Success", "Payments synced successfully");
        }
        else
        {
            MessengerService.AddError("Error", "Failed to sync payments");
        }
    }
    #endregion

    #region PDF Viewer Methods
    /// <summary>
    /// PDF Viewer Method
    /// </summary>
    public TelerikPdfViewer PdfViewerRef { get; set; }
    /// <summary>
    /// PDF Viewer Method
    /// </summary>
    public byte[]? FileData { get; set; }

    /// <summary>
    /// View invoice pdf
    /// </summary>
    private async Task ViewPdf(string invoiceId, string invoiceNumber)
    {
        // FileData is cleared before the offcanvas opens so the previous invoice is not shown
        // while the new PDF downloads.
        FileData = null;

        await _pdfOffcanvas.ShowAsync();

        // Set the global invoice number used for the download file name
        _selectedInvoiceNumber = invoiceNumber;

        var stream = await QuickbooksService.DownloadInvoicePdf(invoiceId);
        FileData = stream.ToByteArray();
    }

    private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
    {
        // e.g. invoice number 1042 gives the file name "Invoice-1042".
        args.FileName = $"Invoice-{_selectedInvoiceNumber}";
    }
    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose() { }

    #endregion

    #region Filter Methods

    /// <summary>
    /// Each filter setter starts a reload on a background task without awaiting it, so setting a
    /// value returns before the grids refresh.
    /// </summary>
    private string SearchText
    {
        get { return Filter.SearchText ?? ""; }
        set
        {
            Filter.SearchText = value;
            // Text is stored on the shared Filter, so it affects both the billables and the
            // support grid.
            Task.Run(async () => await OnFilter());
        }
    }

    private bool ShowInactive
    {
        get { return Filter.ShowInactive; }
        set
        {
            Filter.ShowInactive = value;
            Task.Run(async () => await OnFilter());
        }
    }

    private bool ShowInvoiced
    {
        get { return Filter.ShowInvoiced; }
        set
        {
            Filter.ShowInvoiced = value;
            Task.Run(async () => await OnFilter());
        }
    }

    /// <summary>
    /// This toggle is for the support tab but writes to the same Filter used by the billables grid.
    /// </summary>
    private bool SupportShowBilled
    {
        get { return Filter.ShowBilled; }
        set
        {
            Filter.ShowBilled = value;
            Task.Run(async () => await OnFilter());
        }
    }

    private bool OnlyShowCompletedStories
    {
        get { return Filter.OnlyShowCompletedStories; }
        set
        {
            Filter.OnlyShowCompletedStories = value;
            Task.Run(async () => await OnFilter());
        }
    }

    /// <summary>
    /// Selected support stories are cleared after both reloads because the story list may have
    /// changed.
    /// </summary>
    private async Task OnFilter()
    {
        await LoadBillables();
        await LoadBillableStories();
        _selectedBillableStories = [];
    }

    /// <summary>
    /// Clears filter
    /// </summary>
    public async Task ClearFilter()
    {
        // Setting SearchText through the property also starts a background reload before the rest
        // of the filter is cleared.
        SearchText = "";

        Filter.ClientIds = null;
        _clientIdsToDisplay = null;

        Filter.ProjectIds = null;
        _projectIdsToDisplay = null;

        Filter.SprintIds = null;
        _sprintIdsToDisplay = null;

        // The filter object is replaced after its fields are nulled, so any filter setting not
        // cleared above is also reset to its default.
        Filter = new BillableGridFilterModel();
        await OnFilter();
    }
    #endregion

    #region Offcanvas Methods

    /// <summary>
    /// The tab defaults to "details" when none is given.
    /// </summary>
    private async Task EditStory(string storyId, string? tabName = "details")
    {
        if (_storyEditOffcanvas is null) return;
        await _storyEditOffcanvas.AddEditAsync(tabName, storyId);
    }

    private async Task EditTicket(string? ticketId = null)
    {
        if (_ticketEditOffcanvas is null) return;
        await _ticketEditOffcanvas.AddEditAsync(ticketId);
    }
    #endregion

    private async Task ActiveTabChanged(string tabId)
    {
        // Only the tab with ID "support" sets this; any other tab ID clears it.
        IsSupportTabSelected = tabId == "support";
    }
}
