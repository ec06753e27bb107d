/*
 * Shows one customer project, found by the route ProjectId, along with its files and comments. It
 * wires page actions to child offcanvas and modal components, to planner navigation and to browser
 * downloads. Loading runs in order: project details first, then files and comments. Those two use
 * the project id from the loaded details rather than the raw route value. Each offcanvas and modal
 * field holds a child component reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Projects;


namespace QuareVex.Client.Pages.Customer.Projects;

[Microsoft.AspNetCore.Components.Layout(typeof(QuareVex.Client.Layouts.MainLayout))]
public partial class Project
{
    private CustomerProjectDetailsModel _projectDetailsModel;
    private CustomerProjectEditOffcanvas _editOffcanvas;
    private ProjectFileUploadOffcanvas _fileUploadOffcanvas;
    private ProjectFileDeleteModal _fileDeleteModal;
    private ProjectCommentEditOffcanvas _commentEditOffcanvas;
    private ProjectCommentDeleteModal _commentDeleteModal;
    private List<CustomerProjectFileViewModel> _files;
    private List<CustomerProjectCommentViewModel> _comments;

    private string expandedCommentId;

    [Parameter]
    public string ProjectId { get; set; }

    [Inject]
    public IJSRuntime JS { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadProject();
        // When no project details come back, files and comments are never requested, so _files and
        // _comments stay null.
        if (_projectDetailsModel != null)
        {
            // Both requests start before either is awaited and run concurrently; each writes only
            // its own field, so they never conflict.
            await Task.WhenAll(LoadFiles(), LoadComments());
        }
    }

    private async Task AddEditAsync(string projectId = null, string parentCommentId = null)
    {
        // A null reference means there is no offcanvas to open, so the call returns without doing
        // anything.
        if (_editOffcanvas == null)
            return;
        await _editOffcanvas.AddEditAsync(projectId);
    }

    private async Task LoadProject()
    {
        _projectDetailsModel = await CustomerProjectService.GetProjectDetailsModel(ProjectId);
    }

    private async Task LoadFiles()
    {
        _files = await CustomerProjectService.GetCustomerProjectFileViewModels(_projectDetailsModel?.ProjectId);
    }

    private async Task LoadComments()
    {
        _comments = await CustomerProjectService.GetProjectComments(_projectDetailsModel?.ProjectId);
    }

    private async Task AddComment()
    {
        await _commentEditOffcanvas.AddEditAsync(_projectDetailsModel?.ProjectId);
    }

    private async Task AddComment(string parentCommentId = null)
    {
        await _commentEditOffcanvas.AddEditAsync(_projectDetailsModel?.ProjectId, null, parentCommentId);
    }

    private async Task EditComment(string commentId)
    {
        await _commentEditOffcanvas.AddEditAsync(_projectDetailsModel?.ProjectId, commentId);
    }

    private async Task EditComment(string commentId, string parentCommentId)
    {
        await _commentEditOffcanvas.AddEditAsync(_projectDetailsModel?.ProjectId, commentId, parentCommentId);
    }

    private async Task LaunchProjectPlanner()
    {
        await Task.Run(() => { NavigationManager.NavigateTo("/customer/projects/projectplanner/" + _projectDetailsModel?.ProjectId, false, false); });
    }

    private async Task DownloadFile(string fileId)
    {
        var projectFile = await CustomerProjectService.GetProjectFile(fileId);
        // When the lookup finds no file, no JavaScript call is made.
        if (projectFile == null)
            return;

        // Passes the stored original file name and URL to the page's DownloadFile JavaScript
        // function; its return value is ignored.
        await JS.InvokeAsync<object>("DownloadFile", projectFile.OriginalFileName, projectFile.Url);
    }
}
