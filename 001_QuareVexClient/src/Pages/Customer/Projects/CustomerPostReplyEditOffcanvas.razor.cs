/*
 * Drives an offcanvas panel for creating or editing a reply to a project discussion post,
 * including the reply's attached files. Show picks the title, loads the reply, its parent post and
 * its files through CustomerProjectService, and only then opens the panel. Saving and deleting
 * report the outcome through MessengerService; on success they raise OnSave and close the panel.
 * The Telerik upload callbacks share _isUploading and _fileUploadProgressValue. After each
 * successful upload, the file's metadata is registered against the current reply and the file list
 * is reloaded.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using Havit.Blazor.Components.Web.Bootstrap;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Projects;
using QuareVex.Shared.Models.Customers.Projects;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using QuareVex.Client.Layouts;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Customer;

namespace QuareVex.Client.Pages.Customer.Projects;

public partial class CustomerPostReplyEditOffcanvas
{
    #region Lifecycle

    /// <summary>
    /// Panel that Show opens and that a successful save or delete closes.
    /// </summary>
    private HxOffcanvas _offcanvas = default!;

    /// <summary>
    /// True only while LoadData is running.
    /// </summary>
    private bool _loading;
    private ProjectPostReplyEditModel? _model;
    private CustomerProjectPostEditModel? _parentPost;
    private bool _saveEnabled = true;
    private string? _title;
    private bool _isUploading = false;
    /// <summary>
    /// Upload progress as reported by UploadOnProgress; set back to 0 when an upload succeeds or
    /// fails.
    /// </summary>
    private int _fileUploadProgressValue = 0;

    private List<ProjectPostReplyFileViewModel> _files = new();

    private TelerikUpload _upload = default!;

    /// <summary>
    /// Raised after a successful save or delete and before the panel hides, so the host can
    /// refresh.
    /// </summary>
    [Parameter] public EventCallback OnSave { get; set; }

    /// <summary>
    /// A null replyId selects create mode, where parentPostId names the post the new reply belongs
    /// to.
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
        // A new reply starts with no Id and is bound only to its parent post; an existing reply is
        // fetched from the service.
        _model = replyId == null 
            ? new ProjectPostReplyEditModel { ProjectPostId = parentPostId }
            : await CustomerProjectService.GetProjectPostReplyEditModelById(replyId);
        
        // Load parent post for context
        if (parentPostId != null)
        {
            _parentPost = await CustomerProjectService.GetProjectPostEditModelById(parentPostId);
        }
        else if (_model?.ProjectPostId != null)
        {
            _parentPost = await CustomerProjectService.GetProjectPostEditModelById(_model.ProjectPostId);
        }
        
        // Only a saved reply has an Id and therefore server-side files; a new reply starts with an
        // empty list.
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

    private async Task SavePost()
    {
        if (_model == null) return;
        
        HttpResponseMessage response;
        // A null Id selects create; otherwise the reply is updated.
        if (_model.Id == null)
        {
            response = await CustomerProjectService.CreateProjectPostReply(_model);
        }
        else
        {
            response = await CustomerProjectService.UpdateProjectPostReply(_model);
        }

        // Only status 200 counts as success; any other code, including other 2xx codes, shows the
        // error message.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Discussion Post Reply Saved Successfully");
            await OnSave.InvokeAsync();
            await _offcanvas.HideAsync();
        }
        else
        {
            MessengerService.AddError("Failed to save Discussion Post Reply");
        }
    }

    private async Task DeletePost()
    {
        if (_model.Id == null) return;
        
        // Nothing is deleted unless the user confirms.
        var response = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this post?");
        if (response)
        {
            var deleteResponse = await CustomerProjectService.DeleteProjectPostReply(_model.Id);
            if (deleteResponse.StatusCode == System.Net.HttpStatusCode.OK)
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

    #endregion

    #region Files

    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }

    private async Task LoadPostFiles()
    {
        // Replaces _files wholesale with the list from the server.
        _files = await CustomerProjectService.GetProjectPostReplyFileViewModels(_model.Id);
    }

    /// <summary>
    /// Only Save operations register a file record, but the upload flags below are reset after
    /// every operation.
    /// </summary>
    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Save)
        {
            // The upload endpoint's response body is parsed into UploadedFile, matching property
            // names case-insensitively.
            var uploadedFile = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(
                e.Request.ResponseText,
                new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }
            );

            if (uploadedFile != null)
            {
                // Copies the upload metadata into a reply-file record, links it to the current
                // reply via _model.Id and keeps the upload's own Id as AzureFileId.
                var file = new ProjectPostReplyFile
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    ProjectPostReplyId = _model.Id,
                    AzureFileId = uploadedFile.Id
                };

                var response = await CustomerProjectService.CreateProjectPostReplyFile(file);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    MessengerService.AddInformation("File uploaded successfully");
                }
                else
                {
                    MessengerService.AddError("Failed to upload file");
                }

                // The list is reloaded whether or not registration succeeded.
                await LoadPostFiles();
            }
        }
            
        _isUploading = false;
        _fileUploadProgressValue = 0;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e){}
    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string? token = null;
        e.RequestHeaders.Add("Authorization", "Bearer " + token);
        // Marks the panel as uploading until UploadOnSuccess or UploadOnError clears the flag.
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        // Clears progress and the uploading flag so the panel leaves upload mode after a failure.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task DownloadFile(string fileId)
    {
        // Returns silently when the file is not found; otherwise the browser-side DownloadFile
        // function receives the original name and URL.
        var file = await CustomerProjectService.GetProjectPostReplyFile(fileId);
        if (file == null) return;
        
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }

    private async Task DeleteReplyFile(string fileId)
    {
        var confirmed = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this file?");
        if (!confirmed) return;
        
        var response = await CustomerProjectService.DeleteProjectPostReplyFile(fileId);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            MessengerService.AddInformation("File Deleted Successfully");
            // The file list is refreshed only after a successful delete.
            await LoadPostFiles();
        }
        else
        {
            MessengerService.AddError("Failed to delete file");
        }
    }

    #endregion
}
