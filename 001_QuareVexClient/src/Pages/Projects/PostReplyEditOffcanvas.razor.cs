/*
 * Drives an offcanvas panel for creating or editing a reply to a project discussion post, along
 * with the files attached to that reply. Show sets the title, and LoadData fetches the reply (or
 * builds a blank one tied to the parent post), the parent post and the file list before the panel
 * opens. SavePost and DeletePost call ProjectService, report the outcome through MessengerService
 * and raise OnSave so the owner can refresh. Upload callbacks track the upload state, and a
 * successful upload becomes a reply-file record whose ProjectPostReplyId comes from _model, after
 * which the file list is reloaded.
 */
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

public partial class PostReplyEditOffcanvas : ComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private ProjectService ProjectService { get; set; }

    [Inject]
    private IHxMessageBoxService MessageBoxService { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; }

    [Inject]
    private StateContainer StateContainer { get; set; }
    
    [Inject]
    private IAuthorizationService AuthService { get; set; }

    [Parameter]
    public EventCallback OnSave { get; set; }

    /// <summary>
    /// Used by Show, SavePost and DeletePost to open and close the panel.
    /// </summary>
    private HxOffcanvas _offcanvas;

    private bool _saveEnabled = true;

    private bool _loading;

    private ProjectPostReplyEditModel? _model;

    private ProjectPostEditModel _parentPost;

    private string _title;
    /// <summary>
    /// Upload state that upload events set and that both the success and error callbacks reset to
    /// idle.
    /// </summary>
    private bool _isUploading;
    private int _fileUploadProgressValue;
    private List<ProjectPostReplyFileViewModel>? _files = new();


    private TelerikUpload _upload = default!;

    /// <summary>
    /// Data is loaded before the panel opens, so it never shows stale fields; a null replyId means
    /// a new reply under parentPostId.
    /// </summary>
    public async Task Show(string? replyId = null, string? parentPostId = null)
    {
        _title = replyId == null ? "Create Reply" : "Edit Reply";
        await LoadData(replyId, parentPostId);
        await _offcanvas.ShowAsync();
    }
    

    private async Task LoadData(string? replyId = null, string? parentPostId = null)
    {
        _loading = true;
        _model = replyId == null
            ? new ProjectPostReplyEditModel { ProjectPostId = parentPostId }
            : await ProjectService.GetProjectPostReplyEditModelById(replyId);
        
        // An explicit parentPostId wins; otherwise the parent comes from the loaded reply. If
        // neither exists, _parentPost keeps whatever the previous call left.
        if (parentPostId != null)
        {
            _parentPost = await ProjectService.GetProjectPostEditModelById(parentPostId);
        }
        else if(_model?.ProjectPostId != null)
        {
            _parentPost = await ProjectService.GetProjectPostEditModelById(_model.ProjectPostId);
        }

        // A reply without an Id has not been saved yet, so the list is reset rather than left over
        // from a reply shown earlier.
        if (_model?.Id != null)
        {
            await LoadPostFiles();
        }
        else
        {
            _files = new();
        }
        
        _loading = false;
    }

    /// <summary>
    /// The Id decides between create and update, and only status 200 counts as success.
    /// </summary>
    private async Task SavePost(bool closeAfterSave = false)
    {
        if (_model == null)
        {
            return;
        }
            
        var response = _model.Id == null
            ? await ProjectService.CreateProjectPostReply(_model)
            : await ProjectService.UpdateProjectPostReply(_model);
            
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Discussion Post Reply Saved Successfully");
                
            // OnSave fires before either hiding or reloading, so the owner refreshes on both
            // paths.
            await OnSave.InvokeAsync();
            if (closeAfterSave)
            {
                await _offcanvas.HideAsync();
            }
            else
            {
                // The saved reply is read back and reloaded by its Id. A newly created reply thus
                // gains its Id, and the panel continues in edit mode with its file list. The
                // parent post is then resolved through _model.ProjectPostId.
                var model = await response.Content.ReadFromJsonAsync<ProjectPostReply>();
                if (model != null)
                {
                    await LoadData(model.Id);
                }
            }

        }
        else
        {
            MessengerService.AddError("Failed to save Discussion Post Reply");
        }
    }

    /// <summary>
    /// A reply with no Id has nothing stored to delete. Otherwise the user must confirm, and on 200
    /// the owner is notified and the panel closes.
    /// </summary>
    private async Task DeletePost()
    {
        if (_model.Id == null)
        {
            return;
        }

        var confirm = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this post?");

        if (confirm)
        {
            var response = await ProjectService.DeleteProjectPostReply(_model.Id);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Reply Deleted Successfully");
                await OnSave.InvokeAsync();
                await _offcanvas.HideAsync();
            }
            else
            {
                MessengerService.AddError("Failed to delete Discussion Post Reply");
            }
        }
    }
    
    /// <summary>
    /// Opens the upload component's file-selection dialog from code.
    /// </summary>
    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }
    
    private async Task LoadPostFiles()
    {
        _files = await ProjectService.GetProjectPostReplyFileViewModels(_model.Id);
    }


    /// <summary>
    /// Only the Upload operation creates a record. The upload response JSON is read
    /// case-insensitively into UploadedFile, and its Id is kept as AzureFileId. The upload state
    /// resets after every success callback, whatever the operation.
    /// </summary>
    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            var responseModel =
                JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            if (responseModel != null)
            {
                var file = new ProjectPostReplyFile()
                {
                    FileName = responseModel.FileName,
                    ContentType = responseModel.ContentType,
                    FileSizeInBytes = responseModel.FileSizeInBytes,
                    OriginalFileName = responseModel.OriginalFileName,
                    OriginalFolderName = responseModel.OriginalFolderName,
                    Url = responseModel.Url,
                    ProjectPostReplyId = _model.Id, 
                    AzureFileId = responseModel.Id
                };

                var response = await ProjectService.CreateProjectPostReplyFile(file);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    MessengerService.AddInformation("File uploaded successfully");
                }
                else
                {
                    MessengerService.AddError("Failed to upload file");
                }

               // Runs whether or not the file record was created, so the list matches the server
               // either way.
               await LoadPostFiles();
            }
        }
        
        _isUploading = false;
        _fileUploadProgressValue = 0;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    /// <summary>
    /// Marks the upload as started for the UI before the request is sent.
    /// </summary>
    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string? jwtToken = null;
        e.RequestHeaders.Add("Authorization", $"Bearer {jwtToken}");
        _isUploading = true;
    }
    
    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        // Progress reported by the upload component becomes the displayed progress value.
        _fileUploadProgressValue = e.Progress;
    }
    
    /// <summary>
    /// Returns the upload state to idle so the UI leaves upload mode after a failure.
    /// </summary>
    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }
    
    /// <summary>
    /// Looks up the file record by Id and passes its original name and URL to the JavaScript
    /// function DownloadFile. A missing record ends the method quietly.
    /// </summary>
    private async Task DownloadFile(string fileId)
    {
        //get model
        var file = await ProjectService.GetProjectPostReplyFile(fileId);

        if (file == null)
        {
            return;
        }

        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }

    /// <summary>
    /// Deletion runs only after confirmation, and the file list reloads only when the server
    /// answers 200.
    /// </summary>
    private async Task DeleteReplyFile(string fileId)
    {
        var confirm = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this file?");

        if (confirm)
        {
            var response = await ProjectService.DeleteProjectPostReplyFile(fileId);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("File Deleted Successfully");
                await LoadPostFiles();
            }
            else
            {
                MessengerService.AddError("Failed to delete file");
            }
        }
    }
}
