/*
 * Backs a Blazor page that creates or edits a project. On initialization it loads the project
 * model and every dropdown source in parallel, then loads the sprint selectors that depend on the
 * loaded model, and then wraps the model in an EditContext. Saving goes through OnValidSubmit,
 * which creates or updates the project depending on IsNew; after a successful create it switches
 * the page into edit mode using the returned Id. Comments and files are fetched only when the
 * model has an Id, and each list is reloaded after an item is added or deleted. Telerik upload
 * events switch an uploading flag and a progress value on and off, and a successful upload
 * registers the file with the project.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;


namespace QuareVex.Client.Pages.Projects;


public partial class Edit : ComponentBase
{
    [Inject]
    private StateContainer StateContainer { get; set; }
    [Inject]
    private UserService UserService { get; set; }
    [Inject]
    private BillablesService BillablesService { get; set; }
    [Inject]
    private SprintService SprintService { get; set; }
    [Inject]
    private ProjectService ProjectService { get; set; }
    [Inject]
    private ClientService ClientService { get; set; }
    [Inject]
    private EmployeeTaskService EmployeeTaskService { get; set; }
    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Parameter]
    public string? ProjectId { get; set; } = null;
    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }

    /// <summary>
    /// Holds null until LoadProjectModel runs; after that it is never null, because a project that
    /// the API cannot return is replaced by a new active model.
    /// </summary>
    private ProjectEditModel? _projectModel;

    private IEnumerable<DropdownItem>? _clientItems;

    private IEnumerable<DropdownItem>? _productOwnerItems;
    private IEnumerable<DropdownItem>? _developerItems;
    private IEnumerable<DropdownItem>? _projectTypeItems;
    private IEnumerable<DropdownItem>? _sprintStartDropdownItems;
    private IEnumerable<DropdownItem>? _sprintEndDropdownItems;

    private IEnumerable<DropdownItem>? _slackChannels;

    /// <summary>
    /// Holds errors not tied to a form field: a failed save fills it from server validation, a
    /// failed delete fills it from the API's errors, and each delete attempt clears it first.
    /// </summary>
    private List<string> _additionalErrors = new List<string>();

    private string Title;
    private bool IsNew;
    private bool _canEditBillables;
    private bool _canViewBillables;
    private bool _saving = false;
    private bool _loading = false;
    /// <summary>
    /// OnValidSubmit sets this so SaveAndClose can decide whether to leave the page.
    /// </summary>
    private bool _saveSucceeded = false;

    private ProjectGoogleDriveModal _googleDriveModal;

    private List<ProjectCommentViewModel> _comments;
    private ProjectCommentEditOffcanvas _commentOffcanvas;

    [Parameter]
    public EventCallback OffcanvasClosed { get; set; }

    private string _persistentTabId = "details";
    private EditContext EditContext { get; set; }

    private async Task LoadComments()
    {
        // Depends on _projectModel.Id, so it is only called once the model is known to have an Id.
        _comments = await ProjectService.GetProjectComments(this._projectModel.Id);
    }

    private async Task AddEditComment(
        string? commentId = null,
        string? parentCommentId = null)
    {
        // The offcanvas reference exists only after it has rendered; calls made before then do
        // nothing.
        if (this._commentOffcanvas is null)
        {
            return;
        }

        await this._commentOffcanvas.AddEditAsync(commentId, parentCommentId);
    }

    private async Task DeleteProjectComment(string commentId)
    {
        var result = await ProjectService.DeleteProjectComment(commentId);

        // Only an exact 200 counts as success; any other status, including other 2xx codes,
        // reports failure and leaves the loaded comments as they are.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Comment deleted successfully");

            await LoadComments();
        }
        else
        {
            MessengerService.AddError("Failed to delete comment");
        }
    }

    public static string StripHTML(string input)
    {
        // The lazy pattern removes everything from each '<' to the nearest '>', so "<b>Hi</b>"
        // becomes "Hi"; a '<' with no closing '>' stays in the text.
        return System.Text.RegularExpressions.Regex.Replace(input, "<.*?>", string.Empty);
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadProject(ProjectId);

        // The EditContext is created after loading so that it wraps the final model instance;
        // SaveAndClose does nothing while this is still null.
        EditContext = new EditContext(_projectModel);
    }

    private async Task LoadProject(string projectId)
    {
        _loading = true;

        // The seven loads run at the same time and each writes its own field; only
        // LoadProjectModel sets _projectModel, so nothing that reads the model can join this
        // batch.
        await Task.WhenAll(
            LoadClientItems(),
            LoadProductOwnerItems(),
            LoadDeveloperItems(),
            LoadProjectTypeItems(),
            LoadSlackChannels(),
            LoadBillables(),
            LoadProjectModel(projectId));

        // These calls wait for the batch to finish because they pass in the loaded model's
        // starting and ending sprint ids.
        _sprintStartDropdownItems = await SprintService.GetOpenSprintSelectors(_projectModel?.StartingSprintId);
        _sprintEndDropdownItems = await SprintService.GetOpenSprintSelectors(_projectModel?.EndingSprintId);

        // A stored Slack channel name that is not in the fetched channel list is cleared, so the
        // model never holds a name the dropdown does not offer.
        if (!_slackChannels.Select(m => m.Name).Contains(_projectModel.SlackChannelName))
        {
            _projectModel.SlackChannelName = null;
        }

        _loading = false;
    }

    private async Task LoadClientItems()
    {
        this._clientItems = await ClientService.GetSelector();
    }

    private async Task LoadProductOwnerItems()
    {
        this._productOwnerItems = await UserService.GetObnoliaSelector();
    }

    private async Task LoadDeveloperItems()
    {
        this._developerItems = await UserService.GetObnoliaSelector();
    }

    private async Task LoadProjectTypeItems()
    {
        this._projectTypeItems = await ProjectService.GetTypeSelector();
    }

    private async Task LoadSlackChannels()
    {
        this._slackChannels = await ProjectService.GetSlackChannelSelectors();
    }

    private async Task LoadBillables()
    {
        var state = await AuthState;

        // View rights and edit rights are separate checks on the "Permission" claim, so a user can
        // have either one without the other.
        _canViewBillables = state.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.Project.ViewBillables" });
        _canEditBillables = state.User.Claims.HasClaimAnyValue("Permission", new[] { "Permissions.Project.EditBillables" });
    }

    private async Task LoadProjectModel(string projectId)
    {
        // A null ProjectId means add mode. An id the API cannot resolve still counts as edit mode
        // but gets a blank active model.
        this.IsNew = projectId == null;

        this._projectModel = projectId != null
            ? (await ProjectService.GetProjectEditModelById(projectId) ?? new ProjectEditModel() { IsActive = true })
            : new ProjectEditModel() { IsActive = true };

        this.Title = IsNew ? "Add Project" : _projectModel.Name;

        // Files and comments are fetched only when the model has an Id, and both requests run at
        // the same time.
        if (this._projectModel.Id is not null)
        {
            await Task.WhenAll(
                LoadProjectFiles(),
                LoadComments());
        }
    }

    private async Task SelectedClientChanged(string arg)
    {
        _projectModel.ClientId = arg;
    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;
        _saveSucceeded = false;

        if (this._projectModel is not null)
        {
            var apiResponse = IsNew == true
                ? await ProjectService.Create(this._projectModel)
                : await ProjectService.Update(this._projectModel);

            if (apiResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                this.MessengerService.AddInformation(this.IsNew ? "Project created successfully." : "Project updated successfully.");

                // After a create, the page moves to edit mode with the Id the API returned, so the
                // next save updates the project instead of creating a second one; if the response
                // has no Data, the Id becomes null.
                IsNew = false;
                _projectModel.Id = apiResponse.Data?.Id;
                ProjectId = _projectModel.Id;
                _saveSucceeded = true;
            }
            else
            {
                // Server-side field errors go onto the edit context, and the helper's return value
                // replaces the list shown for other errors.
                this._additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, apiResponse);

                this.MessengerService.AddError("An error has occurred. Please try again.");
            }
        }

        _saving = false;
    }

    private async Task HandleCloseClick()
    {
        // Returns to the project list without forcing a full page reload.
        NavigationManager.NavigateTo($"/projects", false, false);
    }

    private async Task SaveAndClose()
    {
        if (EditContext == null)
        {
            return;
        }

        // Runs the form's validators by hand, so this path reaches OnValidSubmit under the same
        // rule as a normal form submit.
        var isValid = EditContext.Validate();

        if (isValid)
        {
            await OnValidSubmit(EditContext);

            if (_saveSucceeded)
            {
                await HandleCloseClick();
            }
        }
    }

    private async Task DeleteAsync()
    {
        _additionalErrors.Clear();

        // If the user cancels the confirmation, nothing else happens.
        if (await this.MessageBox.ConfirmAsync("Delete Project", $"Are you sure you want to delete project {_projectModel.Name}?"))
        {
            var apiResponse = await this.ProjectService.Delete(_projectModel.Id);

            if (apiResponse.HttpResponseMessage.IsSuccessStatusCode)
            {
                await HandleCloseClick();
            }
            else
            {
                _additionalErrors = apiResponse.AdditionalErrors;
            }
        }
    }

    private bool _isUploading = false;

    private TelerikUpload _upload;

    public async Task OpenFileUpload()
    {
        // _upload is a component reference that is set only once the upload component has
        // rendered.
        await _upload.OpenFileSelectAsync();
    }

    private List<ProjectFileViewModel> _projectFileViewModels;

    private async Task LoadProjectFiles()
    {
        _projectFileViewModels = await ProjectService.GetProjectFileViewModels(_projectModel.Id);
    }

    private List<ProjectFile> _addedProjectFiles = new List<ProjectFile>();

    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            // Reads the upload endpoint's response body without regard to property-name case; a
            // body of null produces no file record.
            UploadedFile? uploadedFile = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            if (uploadedFile is not null)
            {
                // The file is linked to the project through the model's current Id and keeps the
                // upload's own id as AzureFileId.
                ProjectFile projectFile = new ProjectFile()
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    ProjectId = this._projectModel.Id,
                    AzureFileId = uploadedFile.Id,
                };

                await ProjectService.CreateProjectFile(projectFile);

                await LoadProjectFiles();
            }
        }

        // Runs after every success event, whatever its operation type, so the progress display
        // always goes back to idle.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {

    }

    private async Task DownloadFile(string fileId)
    {
        var projectFile = await ProjectService.GetProjectFile(fileId);

        if (projectFile is null)
        {
            return;
        }

        // Hands the original file name and URL to a JavaScript function named DownloadFile; if the
        // API cannot find the file, nothing happens.
        await JS.InvokeAsync<object>("DownloadFile", projectFile.OriginalFileName, projectFile.Url);
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string token = null;

        e.RequestHeaders.Add("Authorization", $"Bearer {token}");

        // The flag stays true from the start of the request until UploadOnSuccess or UploadOnError
        // clears it.
        _isUploading = true;
    }

    private int _fileUploadProgressValue = 0;

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        // Stores the progress value that the upload component reports, for display while
        // _isUploading is true.
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task DeleteFile(string fileId)
    {
        var result = await ProjectService.DeleteProjectFile(fileId);

        // Success is decided as for comment deletion: the file list is reloaded only on a 200
        // response.
        if (result.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("File deleted successfully");

            await LoadProjectFiles();
        }
        else
        {
            MessengerService.AddError("Failed to delete file");
        }
    }

    [Inject]
    public IJSRuntime JS { get; set; }

    private async Task ShowGoogleFolderModal()
    {
        await _googleDriveModal.Show();
    }

    private async Task HideGoogleFolderModal(string? folderId = null)
    {
        // Closing the modal without a folder id keeps the current GoogleDriveFolderId, so the
        // modal can set the folder but cannot clear it.
        if (folderId != null)
        {
            this._projectModel.GoogleDriveFolderId = folderId;
        }

        await _googleDriveModal.Hide();
    }
}
