/*
 * Lists a project's Google Drive documents in a Telerik grid and creates new Drive documents for
 * that project. Initialisation loads the project details and prepares a create model aimed at the
 * project's Drive folder. Each grid read is debounced on the search text, then sends the search,
 * the grid's paging and sort request and the inactive flag to GoogleService and loads the results
 * into the grid. Create first asks GoogleService for authorisation, opening a consent tab once and
 * retrying every five seconds until authorised, failed or disposed, then creates the document and
 * rebinds the grid. Changing any filter returns the grid to page one and rebinds it, which runs
 * ReadItems again.
 */
using System.Net;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Components;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Google;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Google;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;

namespace QuareVex.Client.Pages.Projects;

[Route("/projects/{projectId}/google")]
[Layout(typeof(MainLayout))]
public partial class Google : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private GoogleService GoogleService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private UserService UserService { get; set; } = default!;

    [Inject] private ProjectService ProjectService { get; set; } = default!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = default!;
    [Inject] private StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;

    [Parameter] public string ProjectId { get; set; } = default!;
    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    /// <summary>
    /// Both values are passed to DebounceAsync in ReadItems on each grid read.
    /// </summary>
    private int _minimumChars = 0;
    private int _debounceDelay = 300;

    private TelerikGrid<GoogleFileGridViewModel> _grid = default!;
    private GoogleFileGridFilterModel Filter { get; set; } = new GoogleFileGridFilterModel();
    private bool _isLoading = false;
    private string _loadingText = "Loading...";
    
    private ProjectDetailsModel? _projectModel;
    
    /// <summary>
    /// Each entry pairs a display name with the Google Drive MIME type of a document kind that can
    /// be created.
    /// </summary>
    private List<DocType> _docTypes = new List<DocType>
    {
        new DocType { Name = "Google Doc", MimeType = "application/vnd.google-apps.document" },
        new DocType { Name = "Google Sheet", MimeType = "application/vnd.google-apps.spreadsheet" },
        new DocType { Name = "Google Slides", MimeType = "application/vnd.google-apps.presentation" }
    };
    
    /// <summary>
    /// Stays null when the project details are not found, and Create passes it to CreateGoogleDoc
    /// as it stands.
    /// </summary>
    private GoogleDocCreateModel? _createModel;

    private bool _showNewFileForm = false;
    /// <summary>
    /// Keeps the retry loop in Create from opening a new consent tab on every pass; it is cleared
    /// on error and once authorised.
    /// </summary>
    private bool _consentTabOpened = false;
    /// <summary>
    /// Checked after each five-second wait in Create, so disposing the page ends the retry loop.
    /// </summary>
    private bool _disposed = false;
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _projectModel = await ProjectService.GetProjectDetailsModel(ProjectId);
        if(_projectModel is not null)
        {
            _createModel = new GoogleDocCreateModel
            {
                FolderId = _projectModel.GoogleDriveFolderId,
                ProjectId = _projectModel.ProjectId
            };
        }
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // When DebounceAsync returns true this read is dropped and nothing is fetched.
        var shouldDebounce = await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);
        if (shouldDebounce) return;

        var gridModel = new GoogleFileGridFilterModel
        {
            ProjectId = ProjectId,
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive
        };


        var results = await GoogleService.GetProjectGoogleDocGridViewModels(gridModel);

        // Writes the fetched rows and total count into args so the grid can render them.
        results.ToTelerikDataClientResult(args);

        _isLoading = false;
    }

    public class DocType { public string Name { get; set; } public string MimeType { get; set; } }

    private async Task Create()
    {
        _loadingText = "Creating Document...";
        _isLoading = true;
        var authReponse = await GoogleService.Authorize();

        // On an authorisation error the loader is cleared and the error is shown before returning.
        if (authReponse.Error is not null)
        {
            _consentTabOpened = false;
            _isLoading = false;
            MessengerService.AddError("Google Drive authorization failed.");
            return;
        }
        
        if (!authReponse.IsAuthorized && authReponse.RedirectUri is not null)
        {
            if (!_consentTabOpened)
            {
                NavigateInNewTab(authReponse.RedirectUri);
                _consentTabOpened = true;
            }
            _isLoading = true;
            // The page shows the loader again while the authorisation tab is open; the recursive
            // call repeats this step until the drive reports authorised, an error is returned or
            // the page is disposed.
            await Task.Delay(5000);
            if (_disposed) return;
            await Create();
            return;
        }
        // Cleared so that a later Create needing consent again opens a fresh tab.
        _consentTabOpened = false;
        
        
        var response = await GoogleService.CreateGoogleDoc(_createModel);

        _isLoading = false;

        // Only an OK response resets the form and reloads the grid; other statuses keep the
        // entered values, with the loader already cleared.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // A fresh model with the same folder and project clears the fields entered for the
            // document just created.
            _createModel = new GoogleDocCreateModel
            {
                FolderId = _projectModel.GoogleDriveFolderId,
                ProjectId = _projectModel.ProjectId
            };
            _grid.Rebind();
        }
    }

    private async Task ToggleNewForm()
    {
        _showNewFileForm = !_showNewFileForm;
    }
    
    private async void NavigateInNewTab(string url)
    {
        // Calls the browser's window.open through JS interop with the "_blank" target.
        await JSRuntime.InvokeVoidAsync("open", url, "_blank");
    }
    
    public void Dispose()
    {
        _disposed = true;
    }

    #region Filtering

    private string SearchText
    {
        // A null search text is read as an empty string, so the debounce check and the query never
        // receive null.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // Every change to a filter property re-queries the grid through OnFilter.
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

    private void OnFilter()
    {
        // Going back to page one keeps a smaller filtered result from being shown at a page number
        // that no longer exists.
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    public void ClearFilter()
    {
        // Replacing the whole model clears the search text and the inactive flag together before
        // the grid reloads.
        Filter = new GoogleFileGridFilterModel();
        OnFilter();
    }

    #endregion
}
