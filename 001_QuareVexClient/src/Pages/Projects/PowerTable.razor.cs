/*
 * Shows one project's stories in a Telerik grid with filters, footer hour totals, inline and quick
 * story creation, multi-select actions and Excel export. OnInitializedAsync loads the saved
 * filter, then the project details, then the dropdown selectors; the epic selector needs the
 * project details, so that order matters. Each filter property setter writes into the shared
 * Filter model and calls OnFilter, which saves the filter to the server and rebinds the grid. The
 * rebind triggers ReadItems, which fetches every matching story and lets the grid request apply
 * paging, sorting and grouping in memory. If ProjectId changes on a reused page,
 * OnParametersSetAsync reloads the filter, project, epics and selection.
 */
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Storyboard;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client.Pages.Projects;

public partial class PowerTable : ComponentBase, IDisposable
{
    #region Services, Injection, Parameters

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private StoryboardService StoryboardService { get; set; }

    [Inject]
    private SprintService SprintService { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    #endregion Services, Injection, Parameters

    #region Page Variables

    /// <summary>
    /// Minimum search length passed to the debounce check in ReadItems; it stays 0 here.
    /// </summary>
    private int _minimumChars;
    private ProjectPowerTableFilterModel Filter { get; set; } = new();
    private string GridClass { get; set; } = "PowerTableGrid font-size";
    private string ExportBtnClass { get; set; } = "myExcelExportButton";
    private bool _initialLoad = true;
    private TelerikGrid<ProjectPowerTableGridViewModel> _grid;
    private decimal _totalEstimatedHours;
    private decimal _totalAdjustedHours;
    private IEnumerable<DropdownItem> _epics;
    /// <summary>
    /// The selected ids bound to each multiselect. They are kept beside the Filter lists, and the
    /// change handlers below keep both in sync.
    /// </summary>
    private List<string> _epicIdsToDisplay;
    private IEnumerable<DropdownItem> _sprints;
    private List<string> _sprintIdsToDisplay;
    private IEnumerable<DropdownItem> _statuses;
    private List<string> _statusIdsToDisplay;
    /// <summary>
    /// Null rather than empty when nothing is selected, so one null check covers "no selection".
    /// </summary>
    private List<ProjectPowerTableGridViewModel> _selectedStories;
    private GridExcelExport _excelExport;

    private ProjectStoryEditOffcanvas _storyEditOffcanvas;
    private PowerTableMultiEditOffcanvas _multiEditOffcanvas;

    private TelerikTooltip _hoursTooltip;

    private ProjectPowerTableGridEditModel _newStoryEditModel;
    private HxInputText _storyNameInput;
    private IEnumerable<DropdownItem> _obnoliaUsers;

    [Parameter]
    public string? ProjectId { get; set; }
    private ProjectDetailsModel? _projectModel { get; set; }

    #endregion Page Variables

    #region Page Load

    /// <summary>
    /// Runs after OnInitializedAsync. On the first call _loadedProjectId is null, so nothing is
    /// loaded twice. The branch only runs when the route moves to another project on the same
    /// component instance. It then reloads the project's saved filter, details and epics, and
    /// clears both the grid selection and the stored selection.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        Filter.ProjectId = ProjectId;
        if (_loadedProjectId is not null && _loadedProjectId != ProjectId)
        {
            Filter = await ProjectService.GetProjectPowerTableFilter(ProjectId!) ?? new ProjectPowerTableFilterModel();
            Filter.ProjectId = ProjectId;
            _projectModel = await ProjectService.GetProjectDetailsModel(ProjectId!);
            await InitializeEpics();
            _selectedStories = null;
            _grid?.SelectedItems = Enumerable.Empty<ProjectPowerTableGridViewModel>();
            _grid?.Rebind();
        }
        _loadedProjectId = ProjectId;
        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Project whose data is currently loaded; null until the first parameter set completes.
    /// </summary>
    private string? _loadedProjectId;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var filter = await ProjectService.GetProjectPowerTableFilter(ProjectId!);

        Filter = filter ?? new ProjectPowerTableFilterModel();
        Filter.ProjectId = ProjectId;

        // Must finish before LoadSelectors, because LoadEpics reads _projectModel.ProjectId.
        _projectModel = await ProjectService.GetProjectDetailsModel(ProjectId!);

        // Template for the quick-add row; CreateStory rebuilds it with the same status after each
        // successful create.
        _newStoryEditModel = new ProjectPowerTableGridEditModel
        {
            StatusId = "be850e74-3993-4922-b0cc-818481aa80f8"
        };

        await LoadSelectors();
    }

    private async Task CreateSow()
    {
        // With no selection this is null, because SelectedStoriesChanged stores an empty selection
        // as null.
        List<string> storyIds = _selectedStories?.Select(x => x.StoryId).ToList();

        var response = await ProjectService.CreateSowFromProject(storyIds, _projectModel.ProjectId);

        // Only a 200 response with a non-null body counts as success. For example, a 201 or a null
        // JSON body both show the error and stay on the page.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            StatementOfWork statementOfWork = await response.Content.ReadFromJsonAsync<StatementOfWork>();

            if (statementOfWork is null)
            {
                MessengerService.AddError("Error creating SOW");
                return;
            }

            NavigationManager.NavigateTo($"/statementsofwork/edit/{statementOfWork.Id}");
            MessengerService.AddInformation("SOW created successfully");
        }
        else
        {
            MessengerService.AddError("Error creating SOW");
        }
    }

    private async Task LoadSelectors()
    {
        // The four loads are independent, so they run in parallel and each fills its own field.
        await Task.WhenAll(
                InitializeEpics(),
                LoadSprints(),
                LoadStatuses(),
                LoadObnoliaUsers()
            );
    }

    private async Task InitializeEpics()
    {
        _epics = await LoadEpics(ProjectId!);
    }

    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetAllSprintSelectors();
    }

    private async Task LoadStatuses()
    {
        _statuses = await StoryboardService.GetStoryStatusSelectors();
    }

    private async Task LoadObnoliaUsers()
    {
        _obnoliaUsers = await UserService.GetObnoliaSelector();
    }

    /// <summary>
    /// The font size lives in Filter, so each step also saves the filter and rebinds through the
    /// property setter.
    /// </summary>
    private async Task LowerGridFontSize()
    {
        _gridFontSize--;
    }

    private async Task IncreaseGridFontSize()
    {
        _gridFontSize++;
    }

    #endregion Page Load

    #region GridActions

    private async Task NavigateToProjectPlanner()
    {
        NavigationManager.NavigateTo($"/projects/projectplanner/{ProjectId}");
    }

    /// <summary>
    /// Assigning EpicIds saves the filter and rebinds, so the grid refreshes on every change in the
    /// selection.
    /// </summary>
    private async Task SelectedEpicsChanged(List<string> args)
    {
        _epicIdsToDisplay = args;
        EpicIds = args;
    }

    private async Task SelectedSprintsChanged(List<string> args)
    {
        _sprintIdsToDisplay = args;
        SprintIds = args;
    }

    private async Task SelectedStatusesChanged(List<string> args)
    {
        _statusIdsToDisplay = args;
        StatusIds = args;
    }

    /// <summary>
    /// Clears the selection in the grid and here, so later SOW or multi-edit actions don't act on
    /// stories that were already edited, then reloads the rows.
    /// </summary>
    private async Task HandleMultipleStoriesEdited()
    {
        _grid.SelectedItems = Enumerable.Empty<ProjectPowerTableGridViewModel>();
        _selectedStories = null;
        _grid.Rebind();
    }

    /// <summary>
    /// The projectId argument is not read; the epics come from _projectModel, which must already be
    /// loaded.
    /// </summary>
    private async Task<IEnumerable<DropdownItem>> LoadEpics(string projectId)
    {
        var epics = await ProjectService.GetProjectEpics(_projectModel.ProjectId);

        var dropDownEpics = new List<DropdownItem>();

        foreach (var epic in epics)
        {
            dropDownEpics.Add(new()
            {
                Value = epic.EpicId,
                Name = epic.Name
            });
        }

        return dropDownEpics;
    }

    /// <summary>
    /// When the debounce check returns true, the read stops before args or the totals are touched.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
        {
            return;
        }

        // Built from the property getters, so a null list in Filter arrives here as an empty list.
        var filter = new ProjectPowerTableFilterModel
        {
            SearchText = SearchText,
            ShowInactive = ShowInactive,
            EpicIds = EpicIds,
            SprintIds = SprintIds,
            StatusIds = StatusIds,
            ProjectId = ProjectId
        };

        List<ProjectPowerTableGridViewModel> stories = await ProjectService.GetProjectPowerTableGridModels(filter);

        // The server returns the whole filtered list. The grid's own request (page, sort, group)
        // is applied here on the client, and Total is the count before paging.
        DataSourceResult dsr = await stories.ToDataSourceResultAsync(args.Request);

        args.Data = dsr.Data;
        args.Total = dsr.Total;

        // The footer totals cover every story the filter returns, not just the current page or
        // group. If the result is empty, the totals are reset to zero. For example, stories with
        // estimates 4, null and 6 give a total of 10.
        if (stories is { Count: > 0 })
        {
            _totalEstimatedHours = stories.Sum(x => x.EstimatedHours ?? 0);
            _totalAdjustedHours = stories.Sum(x => x.ActualHours ?? 0);
        }
        else
        {
            _totalEstimatedHours = 0;
            _totalAdjustedHours = 0;
        }

        // Set after the first read that gets past the debounce check.
        _initialLoad = false;
    }

    private async Task UpdateItem(GridCommandEventArgs args)
    {
        // The grid passes the edited row; all editable fields are copied into the update model and
        // sent in one call.
        var storyModel = (ProjectPowerTableGridViewModel)args.Item;

        var updateModel = new ProjectPowerTableGridEditModel
        {
            StoryId = storyModel.StoryId,
            SprintId = storyModel.SprintId,
            StatusId = storyModel.StatusId,
            EstimatedHours = storyModel.EstimatedHours,
            ActualHours = storyModel.ActualHours,
            EpicId = storyModel.EpicId,
            StoryName = storyModel.StoryName,
            AssignedToId = storyModel.AssignedToId
        };

        var response = await ProjectService.UpdatePowerTableStory(updateModel);

        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error updating story");
        }
    }

    private async Task CreateStory()
    {
        // Nothing is sent if the template was never created.
        if (_newStoryEditModel is null)
        {
            return;
        }

        var response = await ProjectService.CreatePowerTableStory(_newStoryEditModel);

        if (response.StatusCode != HttpStatusCode.OK)
        {
            MessengerService.AddError("Error creating story");
        }
        else
        {
            MessengerService.AddInformation("Story created successfully");
            // The model is reset only on success, so a failed create keeps the user's input for a
            // retry. Focus then returns to the name input for the next entry before the grid
            // reloads.
            _newStoryEditModel = new ProjectPowerTableGridEditModel
            {
                StatusId = "be850e74-3993-4922-b0cc-818481aa80f8"
            };

            await _storyNameInput.FocusAsync();
            _grid.Rebind();
        }
    }

    private async Task SelectedStoriesChanged(IEnumerable<ProjectPowerTableGridViewModel> args)
    {
        var list = args.ToList();
        // For example, deselecting the last row gives an empty list, which is stored as null.
        _selectedStories = list.Count > 0 ? list : null;
    }

    private async Task ExportToExcel()
    {
        // For example, with the default class this builds ".myExcelExportButton", which is passed
        // to the JavaScript function clickButton.
        string btnSelector = $".{ExportBtnClass}";
        await JS.InvokeVoidAsync("clickButton", btnSelector);
    }

    #endregion GridActions

    private async Task AddStory()
    {
        await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId);
    }

    private async Task EditStory(ProjectPowerTableGridViewModel storyModel)
    {
        // The null-conditional reads let a null row pass null ids through to the offcanvas.
        await _storyEditOffcanvas.AddEditAsync(_projectModel?.ProjectId, storyModel?.EpicId, storyModel?.StoryId);
    }

    #region Properties

    /// <summary>
    /// The getter turns null into "", so the filter model built in ReadItems never gets a null
    /// search text from here.
    /// </summary>
    private string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    private List<string> EpicIds
    {
        // Returns a new empty list when Filter has none. That list is not stored back, so adding
        // to it does not change the filter.
        get => Filter.EpicIds ?? new List<string>();
        set
        {
            Filter.EpicIds = value;
            OnFilter();
        }
    }

    private List<string> SprintIds
    {
        get => Filter.SprintIds ?? new List<string>();
        set
        {
            Filter.SprintIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Backed by Filter.GridFontSize, so the font size is saved with the filter and restored per
    /// project.
    /// </summary>
    private int _gridFontSize
    {
        get => Filter.GridFontSize;
        set
        {
            Filter.GridFontSize = value;
            OnFilter();
        }
    }

    private List<string> StatusIds
    {
        get => Filter.StatusIds ?? new List<string>();
        set
        {
            Filter.StatusIds = value;
            OnFilter();
        }
    }

    private bool ShowInactive
    {
        get => Filter.ShowInactive;
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }

    #endregion Properties

    private DebounceHelper DebounceHelper { get; set; } = new();
    private int _debounceDelay = 300;

    /// <summary>
    /// Replaces the whole filter and keeps only the project id. This resets search, selections,
    /// inactive flag and font size to the model's defaults.
    /// </summary>
    private async Task ClearFilter()
    {
        Filter = new ProjectPowerTableFilterModel { ProjectId = ProjectId };
        await OnFilter();
        await ProjectService.SaveProjectPowerTableFilter(Filter);
    }

    /// <summary>
    /// Saves first and then rebinds, so the saved filter matches the one the new read uses.
    /// </summary>
    private async Task OnFilter()
    {
        await ProjectService.SaveProjectPowerTableFilter(Filter);
        _grid.Rebind();
    }

    public void Dispose()
    {
    }
}
