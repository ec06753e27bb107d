/*
 * Drives a Bootstrap offcanvas that shows one project's client, details, files and links, plus
 * that client's applications. A caller invokes AddEditAsync, which resets the cached models, opens
 * the offcanvas and then loads everything through the injected API services. Four independent
 * loads run concurrently. The client's applications are fetched only after those loads finish,
 * because they need the loaded client's Id. DownloadFile hands a stored project file to a
 * browser-side JavaScript function.
 */
using System.ComponentModel.DataAnnotations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Client.Services.Api.Links;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Links;
using QuareVex.Shared.Models.Projects;
using StateContainer = QuareVex.Client.StateContainer;

namespace QuareVex.Client.Pages.Storyboard;

public partial class DetailsEditOffcanvas : IAsyncDisposable
{
    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] protected ApplicationService ApplicationService { get; set; }
    [Inject] protected ClientService ClientService { get; set; }
    [Inject] protected DevOpsService DevOpsService { get; set; }
    [Inject] protected ProjectService ProjectService { get; set; }
    [Inject] protected EnvironmentService EnvironmentService { get; set; }
    [Inject] protected LinkService LinkService { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] public IJSRuntime JS { get; set; }
    
    [Parameter] public EventCallback OffcanvasClosed { get; set; }
    
    private HxOffcanvas _editOffcanvas;
    private List<ApplicationEditModel> _applicationModels;
    private ClientEditViewModel _clientModel;
    private ProjectDetailsModel _projectModel;
    private List<ProjectFileViewModel> _projectFileViewModels;
    private List<AssetLinkGridViewModel> _linkModels;
    private string _persistentTabId = "details";
    
    protected override async Task OnInitializedAsync() {
        
        
    }

    /// <summary>
    /// Entry point for callers holding a reference to this component. The fields are nulled before
    /// the offcanvas opens so the previous project's client, details, files and applications are
    /// not kept while new ones load. Loading starts only after ShowAsync completes.
    /// </summary>
    public async Task AddEditAsync(string projectId = null) {
        
        _clientModel       = null;
        _projectModel      = null;
        _projectFileViewModels = null;
        _applicationModels = null;

        await _editOffcanvas.ShowAsync();
        
        await LoadDataAsync(projectId);
        
    }
    
    protected async Task LoadDataAsync(string projectId = null) { 
        
        // The four loaders each write a separate field, so they can run in parallel. If any of
        // them throws, WhenAll rethrows after all have finished, and the application lookup below
        // does not run.
        await Task.WhenAll(LoadClientModel(projectId), LoadProjectModel(projectId), LoadProjectFileViewModels(projectId), LoadLinkModels(projectId));
        
        // If no client is found for the project, there are no applications to load.
        if (_clientModel == null) {
            // An empty list, unlike the null set in AddEditAsync, marks loading as finished for a
            // project that has no client.
            _applicationModels = new List<ApplicationEditModel>();
            StateHasChanged();
            return;
        }
        
        var applicationItems = await ApplicationService.GetSelectorByClientId(_clientModel.Id);
        
        // Makes one GetById call per selector item, using the item's Value as the id, and issues
        // them all at once. For example, three items give three concurrent requests, whose results
        // are then sorted by Name.
        var applications = await Task.WhenAll(applicationItems.Select(applicationItem => ApplicationService.GetById(applicationItem.Value)));
        
        _applicationModels = applications.OrderBy(m => m.Name).ToList();

        StateHasChanged();

    }
    
    private async Task LoadClientModel(string projectId) {
        
        _clientModel = await ClientService.GetClientByProjectId(projectId);
        
    }
    
    private async Task LoadProjectModel(string projectId) {
        
        _projectModel = await ProjectService.GetProjectDetailsModel(projectId);
        
    }

    private async Task LoadProjectFileViewModels(string projectId) {
        
        _projectFileViewModels = await ProjectService.GetProjectFileViewModels(projectId);
        
    }
    
    private async Task LoadLinkModels(string projectId) {
        
        _linkModels = await LinkService.GetLinksByProject(projectId);
        
    }
    
    async Task DownloadFile(string fileId) {
        
        var file = await ProjectService.GetProjectFile(fileId);

        // A missing file ends the download silently, with no message shown.
        if (file == null) { return; }
        
        // Passes the file's original name and URL to a JavaScript function named DownloadFile,
        // which must exist on the page.
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
        
    }

    public async ValueTask DisposeAsync() {
        
       
        
    }
}
