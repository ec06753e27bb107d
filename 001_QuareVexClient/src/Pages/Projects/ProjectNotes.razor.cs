/*
 * Code-behind for a Blazor page that lists one project's notes in a Telerik grid and links to
 * pages for creating and editing notes. On initialization it loads the project's details from
 * ProjectService. The grid calls ReadItems, which builds a note filter from the route ProjectId,
 * the search text, the inactive toggle and the grid's own request, then hands the service result
 * back to the grid. Changing the search text or the toggle, or clearing the filter, sends the grid
 * to page one and rebinds it, which runs ReadItems again. _grid must already be bound by the
 * markup before any of these run.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Projects;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client.Pages.Projects;

public partial class ProjectNotes
{

    [Parameter]
    public string ProjectId { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private UserService UserService { get; set; }

    [Inject]
    private Services.Api.Projects.ProjectService ProjectService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }

    [Inject]
    private IAuthorizationService AuthService { get; set; }

    private Helpers.DebounceHelper DebounceHelper { get; set; } = new();

    private int _debounceDelay = 300;

    private int _minimumChars;

    private ProjectNoteGridFilterModel Filter { get; set; } = new ProjectNoteGridFilterModel();
    /// <summary>
    /// The setter writes into Filter and refreshes the grid, so each change bound here starts a new
    /// read; the getter turns null into an empty string for the debounce check and the request.
    /// </summary>
    private string SearchText
    {
        get { return Filter.SearchText ?? ""; }
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }
    private bool ShowInactive
    {
        get { return Filter.ShowInactive; }
        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }


    private bool _initialLoad = true;
    private TelerikGrid<ProjectNoteGridViewModel> _grid;
    private ProjectNoteDeleteModal _deleteModal;

    private ProjectDetailsModel _projectModel;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _projectModel = await ProjectService.GetProjectDetailsModel(ProjectId);
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // When the helper returns true, the read stops without giving args any data; _minimumChars
        // is never assigned here, so it stays 0.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
        {
            return;
        }

        // map Telerik grid request to note filter request
        var request = new ProjectNoteGridFilterModel
        {
            ProjectId = ProjectId,
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive
        };
        var result = await ProjectService.GetProjectNoteGridModels(request);

        result.ToTelerikDataClientResult(args);
        // Cleared only after a read that reached the service, so it stays true while reads are cut
        // short by the debounce.
        _initialLoad = false;
    }

    private void OnFilter()
    {
        // Returning to page 1 before Rebind keeps a narrower result from being asked for at a
        // later page that may no longer exist.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }
    public void ClearFilter()
    {
        // A new Filter resets the search text and the inactive toggle together with one rebind,
        // where the two setters would rebind twice.
        Filter = new ProjectNoteGridFilterModel();
        OnFilter();
    }

    private async Task EditNote(string noteId)
    {
        NavigationManager.NavigateTo("/projects/note/"+noteId);
    }

    private async Task CreateNote()
    {
        NavigationManager.NavigateTo("/projects/"+ProjectId+"/note/new");
    }

    private async Task DeleteNote(string noteId)
    {

    }

    public void Dispose()
    {
    }

}
