/*
 * Backs an authorized page that lists test suites in a Telerik grid. On initialization it reads
 * the authentication state and loads the project dropdown options. The grid pulls its rows through
 * ReadItems, which copies the grid's request into the shared Filter model and asks
 * TestSuiteService for that page. The search, project and show-closed setters write into the same
 * Filter, then reset to page one and rebind the grid, which triggers another read. Row actions
 * open child edit or email components, or navigate to the detail and user-input pages.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Shared.Models.TestSuites;
using Telerik.Blazor.Components;
using QuareVex.Client.Helpers;
using QuareVex.Shared.Models.Projects;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Extensions;

namespace QuareVex.Client.Pages.TestSuites;

[Authorize]
[Layout(typeof(Layouts.MainLayout))]
[Route("/TestSuites")]
public partial class TestSuitesPage : ComponentBase
{
    #region Injected Services
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private TestSuiteService TestSuiteService { get; set; } = default!;

    [Inject]
    private ProjectService ProjectService { get; set; } = default!;

    [Inject]
    private StateContainer StateContainer { get; set; } = default!;

    [Inject]
    private AuthenticationStateProvider GetAuthenticationStateAsync { get; set; } = default!;

    [Inject]
    private IAuthorizationService AuthService { get; set; } = default!;


    #endregion Injected Services

    #region Private Properties

    /// <summary>
    /// Gets a model to filter the grid where to apply.
    /// </summary>
    private TestSuiteGridFilterModel Filter { get; set; } = new TestSuiteGridFilterModel();

    /// <summary>
    /// Gets the DebounceHelper which is used for the search box.
    /// </summary>
    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();

    /// <summary>
    /// True, if the items are being initially loaded.
    /// </summary>
    private bool _initialLoad = true;

    /// <summary>
    /// Gets or sets the current page for the grid.
    /// </summary>
    private int CurrentPage { get; set; } = 1;

    #endregion Private Properties

    #region Overrides
    protected override async Task OnInitializedAsync()
    {
        // Captured once here, so later changes to the user's sign-in state are not reflected in
        // Auth.
        Auth = await GetAuthenticationStateAsync.GetAuthenticationStateAsync();
        _projectDropdownViewModels = await ProjectService.GetEnhancedDropdownViewModels();
    }
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnParametersSetAsync()
    {
    }

    /// <summary>
    /// Grid read handler: when DebounceAsync returns true for the current search text, the read is
    /// dropped with no result; otherwise the service result is written back into args.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        // debounce for 300 total ms from start of method
        if (await DebounceHelper.DebounceAsync(this.SearchText))
        {
            return;
        }

        // The grid's paging, sorting and filtering request travels inside Filter alongside the
        // search fields, so one object goes to GetGrid.
        Filter.DataSourceRequest = args.Request;

        (await TestSuiteService.GetGrid(Filter))
            .ToTelerikDataClientResult(args);

        // Cleared only after a read completes; a debounced early return leaves it true.
        _initialLoad = false;
    }



    private async Task AddEdit(string? id = null)
    {
        // Nothing happens while no edit modal reference is set.
        if (TestSuiteEditModal == null)
        {
            return;
        }

        await TestSuiteEditModal.AddEdit(id);
    }

    private async Task NotifyTestSuite(string id)
    {
        if (EmailTestSuiteOffcanvas == null)
        {
            return;
        }

        await EmailTestSuiteOffcanvas.Show(id);
    }

    private async Task ViewTestSuite(string? id = null)
    {
        // A null id yields the path "/TestSuite/".
        NavigationManager.NavigateTo($"/TestSuite/{id}");
    }

    #endregion Overrides

    #region Filtering Properties + Functions

    /// <summary>
    /// Gets or sets the search text.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // Any filter change rebinds at once; for typed search, the debounce in ReadItems is
            // what throttles the resulting reads.
            this.OnFilter();
        }
    }

    /// <summary>
    /// Gets or sets the project ids.
    /// </summary>
    private List<string> ProjectIds
    {
        get => Filter.ProjectIds ?? new List<string>();
        set
        {
            Filter.ProjectIds = value;
            this.OnFilter();
        }
    }

    private bool ShowCompleted
    {
        // ShowCompleted is bound to the model's ShowClosed flag.
        get => Filter.ShowClosed;
        set
        {
            Filter.ShowClosed = value;
            this.OnFilter();
        }
    }

    /// <summary>
    /// Resetting to page 1 keeps the grid from asking for a page past the end of a smaller filtered
    /// set; Rebind is skipped while the grid reference is null.
    /// </summary>
    private void OnFilter()
    {
        // reset page when filtering
        this.CurrentPage = 1;

        // rebind the grid
        _grid?.Rebind();
    }

    public void ClearFilter()
    {
        // Replacing the model returns search text, project ids and the show-closed flag to the
        // model defaults, and also drops the stored DataSourceRequest until the next read sets it.
        Filter = new TestSuiteGridFilterModel();
        this.OnFilter();
    }
    #endregion
    private async Task ViewUserInput(string id) {
        // The id goes straight into the path, as in ViewTestSuite.
        NavigationManager.NavigateTo($"/TestSuite/UserInput/{id}");
    }
}
