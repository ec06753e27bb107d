/*
 * Backs a Blazor offcanvas panel for creating or editing a recurring billable. When the component
 * first initializes, it fills the client, sprint, recurrence type and QuickBooks term and item
 * lists in parallel. Each later opening goes through AddEditAsync, which clears old errors, loads
 * an existing model or creates a blank one, loads that client's projects and then shows the panel.
 * Save calls create or update depending on IsNew. On success it closes the panel and raises
 * BillableSaved; on failure it gathers server messages into _additionalErrors. Changing the client
 * drives the project list, so ProjectId is reset whenever the client changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;

namespace QuareVex.Client.Pages.Billing;

public partial class RecurringBillableEditOffcanvas
{
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private QuickbooksService QuickbooksService { get; set; }
    [Inject] private EmployeeTaskService EmployeeTaskService { get; set; }
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private BillablesService BillablesService { get; set; }

    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    /// <summary>
    /// Raised after a successful save, once the panel is already hidden, so a parent can refresh
    /// its own data.
    /// </summary>
    [Parameter] public EventCallback BillableSaved { get; set; }

    private string Title
    {
        get
        {
            if (IsNew)
                return "New Recurring Billable";
            return "Edit Recurring Billable";
        }
    }

    /// <summary>
    /// Holds the day choices 1 through 31 (31 entries), with _selectedDay starting at 1.
    /// </summary>
    private readonly int[] _daysOfMonth = Enumerable.Range(1, 31).ToArray();
    private int _selectedDay = 1;

    private RecurringBillableEditModel _billableModel;
    private HxOffcanvas _offcanvas;
    private List<string> _additionalErrors = new();
    private IEnumerable<DropdownItem> _sprints;
    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _projects;
    private IEnumerable<DropdownItem> _qbTerms;
    private IEnumerable<DropdownItem> _qbItems;
    private IEnumerable<DropdownItem> _recurranceTypes;
    private bool _qbTermSelectEnabled;
    private bool _qbItemSelectEnabled;
    private List<SprintEnhancedDropdownModel> _enhancedSprints;
    private HxSelect<string, DropdownItem> _clientSelect;
    private HxSelect<string, DropdownItem> _projectSelect;
    private bool _projectSelectEnabled;
    
    /// <summary>
    /// Set by LoadDataAsync from whether an id was passed; it picks the title, the create or update
    /// call and the messages in Save.
    /// </summary>
    private bool IsNew;

    protected override async Task OnInitializedAsync()
    {
        // Selectors load once per component instance rather than on every AddEditAsync, and the
        // QuickBooks lists are requested without a forced refresh.
        await LoadSelectors();
    }
    
    public async Task AddEditAsync(string billableId = null)
    {
        // Clearing errors and the model first means the previous billable's values and messages
        // are not shown with the next one.
        _additionalErrors.Clear();
        _billableModel = null;

        await LoadDataAsync(billableId);
        // The panel opens only after loading finishes, so an exception during loading leaves it
        // closed.
        await _offcanvas.ShowAsync();
    }
    
    protected async Task LoadDataAsync(string billableId = null)
    {
        _projects = null;
        _projectSelectEnabled = false;
        IsNew = billableId == null;
        // If the service returns null for an id, a blank model is used, but IsNew stays false, so
        // Save still takes the update path.
        _billableModel = billableId == null
            ? new RecurringBillableEditModel()
            : await BillablesService.GetRecurringBillableEditModelById(billableId) ?? new RecurringBillableEditModel();
        // A new billable has no client yet, so the project list stays null and disabled until a
        // client is picked.
        if(billableId != null)
            await LoadExistingBillableDropdowns();
        
        StateHasChanged();
    }
    
    private async Task LoadSelectors()
    {
        // The six loads run at the same time and each writes only its own fields. The await
        // finishes once all of them have completed.
        await Task.WhenAll(
            LoadClients(),
            LoadSprints(),
            LoadEnhancedSprints(),
            LoadRecurranceTypes(),
            LoadQbTerms(false),
            LoadQbItems(false)
        );
    }
    
    private async Task LoadClients()
    {
        _clients = await ClientService.GetSelector();
    }
    
    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetOpenSprintSelectors(null, 0);
    }
    
    private async Task LoadEnhancedSprints()
    {
        _enhancedSprints = await SprintService.GetOpenEnhancedSprintSelectors();
    }
    
    private async Task LoadRecurranceTypes()
    {
        _recurranceTypes = await BillablesService.GetRecurringTypeSelectors();
    }

    private async Task Save()
    {
        if (_billableModel == null)
            return;
        var response = IsNew
            ? await BillablesService.CreateRecurringBillable(_billableModel)
            : await BillablesService.UpdateRecurringBillable(_billableModel);

        // Only 200 OK counts as success; any other status, including other 2xx codes, goes to the
        // error branch.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            await _offcanvas.HideAsync();
            await BillableSaved.InvokeAsync();

            // IsNew still holds the value set when the panel opened, so the message matches the
            // call that was made.
            MessengerService.AddInformation(IsNew ? "Billable added successfully" : "Billable updated successfully");
        }
        else
        {
            // A failed save expects a JSON body shaped as field name to message list; every
            // message is appended flat, so field names are dropped and errors from earlier failed
            // attempts stay until the panel is reopened. A body that is not JSON shows a general
            // error instead.
            Dictionary<string, List<string>> model = null;
            try
            {
                model = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
            }
            catch (Exception)
            {
                MessengerService.AddError(IsNew ? "Unable to add billable" : "Unable to update billable");
            }
            if(model != null)
                foreach (var x in model)
                    _additionalErrors.AddRange(x.Value);
        }
    }

    private async Task LoadExistingBillableDropdowns()
    {
        if (_billableModel == null)
            return;
        // load projects and set enabled
        _projects = null;
        _projectSelectEnabled = false;
        if (_billableModel.ClientId != null)
        {
            _projects = await ProjectService.GetSelectorByClientId(_billableModel.ClientId);
            // The select is enabled only when at least one project came back; a null or empty
            // result keeps it disabled.
            _projectSelectEnabled = _projects != null && _projects.Any();
        }
    }

    private async Task OnClientChanged(string arg)
    {
        _billableModel.ClientId = arg;
        // Clearing ProjectId before the new list arrives means a project from the old client
        // cannot be submitted with the new one.
        _billableModel.ProjectId = null;

        // Picking a client reloads projects and resets ProjectId, so no project from the
        // previous client remains set.
        _projects = await ProjectService.GetSelectorByClientId(arg);
        _projectSelectEnabled = _projects != null && _projects.Any();
    }

    private async Task OnProjectChanged(string arg)
    {
        _billableModel.ProjectId = arg;
    }
    
    async Task LoadQbTerms(bool forceRefresh)
    {
        // The select is disabled while the request runs and re-enabled afterwards; if the call
        // throws, it stays disabled.
        _qbTermSelectEnabled = false;
        _qbTerms = await QuickbooksService.GetTermsSelectors(forceRefresh);
        _qbTermSelectEnabled = true;
    }

    private async Task LoadQbItems(bool forceRefresh)
    {
        // Uses the same disable, load and enable order as LoadQbTerms, with forceRefresh passed
        // straight to the service.
        _qbItemSelectEnabled = false;
        _qbItems = await QuickbooksService.GetItemsSelectors(forceRefresh);
        _qbItemSelectEnabled = true;
    }
}
