/*
 * A Blazor page that lets a user pick sprints, employees, clients and projects, then fetches the
 * employee sprint resource models that match. On initialization it loads the selector options. The
 * current sprint and every employee the selector returns become the starting selection. Each
 * selection handler stores its ids both in a display list and in Filter, then calls LoadData,
 * which builds a new request from the display lists alone. A version counter keeps overlapping
 * fetches from replacing newer results with older ones.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Plk.Blazor.DragDrop;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Employees;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.EmployeeResources;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.Layouts;
using Telerik.Blazor.Components;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;

namespace QuareVex.Client.Pages.Administration.Employees;

[Route("/administration/employees/resourceallocation")]
[Layout(typeof(MainLayout))]
public partial class ResourceAllocation
{
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private EmployeeService EmployeeService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private ClientService ClientService { get; set; }
    [Inject] private SprintService SprintService { get; set; }
    [Inject] private EmployeeResourceService EmployeeResourceService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    private List<DropdownItem> _sprints;
    /// <summary>
    /// LoadData copies these selected sprint ids into its request as they are, and ClearFilter sets
    /// them to null.
    /// </summary>
    private List<string> _sprintIdsToDisplay;
    private IEnumerable<DropdownItem> _employees;
    private List<string> _employeeIdsToDisplay;
    private IEnumerable<DropdownItem> _clients;
    private List<string> _clientIdsToDisplay;
    private IEnumerable<DropdownItem> _projects;
    private List<string> _projectIdsToDisplay;
    /// <summary>
    /// Only SelectedClientsChanged sets this flag. It is true when the chosen clients offer at
    /// least one project.
    /// </summary>
    private bool _projectSelectorEnabled;
    private List<EmployeeViewModel> _employeeModels;

    /// <summary>
    /// Filter mirrors every selection, but LoadData does not send it. LoadData builds its own
    /// request from the display lists.
    /// </summary>
    private EmployeeResourceFilterModel Filter { get; set; } = new();

    private List<EmployeeSprintResourceViewModel> _employeeSprintResourceModels;
    /// <summary>
    /// Each LoadData call increments this counter before it awaits, so it identifies the most
    /// recently started fetch.
    /// </summary>
    private int _loadDataVersion;

    private EmployeeResourceEditOffcanvas _editOffcanvas;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadSelectorData();
    }

    private async Task LoadSelectorData()
    {
        // The three loads run concurrently. Sprint and employee loads each call LoadData, so
        // resources can be fetched twice and the most recently started fetch sets the models. The page
        // stays on the loader until employees, sprints and clients are all non-null.
        await Task.WhenAll(
            GetSprintSelectors(), 
            GetEmployeeSelectors(), 
            GetClientSelectors()
        );
    }

    private async Task LoadData()
    {
        var filter = new EmployeeResourceFilterModel
        {
            SprintIds = _sprintIdsToDisplay,
            EmployeeIds = _employeeIdsToDisplay,
            ClientIds = _clientIdsToDisplay,
            ProjectIds = _projectIdsToDisplay
        };

        // Fetch A takes version 1 and fetch B takes version 2. If A finishes after B, 1 != 2, so
        // A's result is dropped and B's result stays.
        var version = ++_loadDataVersion;
        var models = await EmployeeResourceService.GetResourceModels(filter);
        if (version == _loadDataVersion)
            _employeeSprintResourceModels = models;
    }

    private async Task GetSprintSelectors()
    {
        // The open sprint options load first. If there is no current sprint, no sprint is selected
        // and this path starts no resource load.
        _sprints = await SprintService.GetOpenSprintSelectors(null, 7);
        var sprint = await SprintService.GetCurrentSprint();
        if (sprint == null)
            return;

        await SelectedSprintsChanged(new List<string> { sprint.Id });
    }

    private async Task GetEmployeeSelectors()
    {
        _employees = await EmployeeResourceService.GetEmployeesSelector();
        // A null selector result leaves employees unselected, and neither employee view models nor
        // resources load from this path.
        if (_employees == null)
            return;

        await SelectedEmployeesChanged(_employees?.Select(x => x.Value)?.ToList());
    }

    private async Task AddResource(string employeeId)
    {
        // This is the same offcanvas call as EditResource, but with a null resource id.
        await _editOffcanvas.AddEditAsync(employeeId, null);
    }

    private async Task EditResource(string employeeId, string resourceId)
    {
        await _editOffcanvas.AddEditAsync(employeeId, resourceId);
    }

    private async Task GetClientSelectors()
    {
        _clients = await ClientService.GetSelector();
    }

    private async Task GetProjectSelectors(List<string> clientIds)
    {
        _projects = await ProjectService.GetSelectorByClientIds(clientIds);
    }

    private async Task SelectedSprintsChanged(List<string> args)
    {
        _sprintIdsToDisplay = args;
        Filter.SprintIds = args;
        await LoadData();
    }

    private async Task SelectedEmployeesChanged(List<string> args)
    {
        _employeeIdsToDisplay = args;
        Filter.EmployeeIds = args;

        var filter = new EmployeeFilterModel
        {
            EmployeeIds = _employeeIdsToDisplay
        };

        // View models for the selected employee ids are fetched before resources reload, so
        // _employeeModels and the resource models come from two separate calls.
        var employeeModels = await EmployeeService.GetEmployeeViewModels(filter);
        _employeeModels = employeeModels;

        await LoadData();
    }

    /// <summary>
    /// A client change reloads the project options and the resource data.
    /// </summary>
    private async Task SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;
        Filter.ClientIds = args;
        await GetProjectSelectors(args);
        // Only the chosen projects that the new clients still offer stay chosen.
        _projectIdsToDisplay = _projectIdsToDisplay?.Where(id => _projects.Any(x => x.Value == id)).ToList();
        Filter.ProjectIds = _projectIdsToDisplay;
        // The project selector is enabled only when the chosen clients offer at least one project.
        _projectSelectorEnabled = _projects.ToList().Count > 0;
        await LoadData();
    }

    private async Task SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;
        Filter.ProjectIds = args;
        await LoadData();
    }

    private async Task OnFilter()
    {
        await LoadData();
    }

    public async Task ClearFilter()
    {
        _sprintIdsToDisplay = null;
        // Only the sprint display list is cleared. Filter.SprintIds and the employee, client and
        // project selections keep their values before the reload.
        await OnFilter();
    }
}
