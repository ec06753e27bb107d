/*
 * A side panel lists a test case's existing files, optionally narrowed to one user input, and
 * stages new uploads so they can be attached on save. ShowAsync must run first: it sets the test
 * case id, resets all state, opens the panel and loads the existing files. Telerik upload events
 * set the uploading flag and progress, and each successful upload's JSON response becomes a staged
 * entry. SaveFiles creates the staged files one by one, then closes the panel and notifies the
 * parent through OffcanvasClosed.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.TestSuites;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Constants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.TestSuites;
using System.Security.Cryptography;
using System.Text.Json;

namespace QuareVex.Client.Pages.TestSuites;

public partial class TestFileUploadOffcanvas : ComponentBase
{
    [Inject] private TestSuiteService TestSuiteService { get; set; }

    [Inject] public IJSRuntime JS { get; set; }
    
    private HxOffcanvas _uploadOffcanvas;
    private bool _saving;
    /// <summary>
    /// Uploads staged in this session but not yet created on the server; SaveFiles removes each one
    /// once it is created.
    /// </summary>
    private List<TestCaseFileEditViewModel> _addedFiles = [];
    /// <summary>
    /// Existing files fetched for the current test case and user input.
    /// </summary>
    private List<TestCaseFileEditViewModel> _files = [];
    private string? _testCaseUserInputId;
    private string _testCaseId;
    private bool _readyOnly;
    
    [Parameter] public EventCallback OffcanvasClosed { get; set; }

    protected override async Task OnInitializedAsync()
    {
    }

    private async Task SaveFiles()
    {
        _saving = true;

        // Re-renders so the saving state shows before the first service call is awaited.
        StateHasChanged();

        // Files are created one at a time in staged order. If a call fails or throws, the panel
        // stays open with the files not yet created, for another try.
        try
        {
            // Iterates a copy because successful entries are removed from _addedFiles inside the
            // loop.
            foreach (var addedFile in _addedFiles.ToList())
            {
                // Uses the id from the last ShowAsync call, so staged files attach to the test
                // case the panel was opened for.
                addedFile.TestCaseId = _testCaseId;

                if (!(await TestSuiteService.CreateTestCaseUserInputFile(addedFile)).IsSuccessStatusCode)
                {
                    MessengerService.AddError("An error has occurred. Please try again.");
                    // Leaving here skips closing the panel, while the finally block still clears
                    // _saving.
                    return;
                }
                _addedFiles.Remove(addedFile);
            }
        }
        finally
        {
            _saving = false;
            StateHasChanged();
        }

        // Reached only when every staged file was created, including when none were staged, so an
        // empty save still closes with the success message.
        await _uploadOffcanvas.HideAsync();

        await OffcanvasClosed.InvokeAsync();

        MessengerService.AddInformation("File(s) added successfully");
    }
    
    public async Task ShowAsync(string testCaseId, string? testCaseUserInputId = null, bool readyOnly = false)
    {
        _testCaseId = testCaseId;
        _testCaseUserInputId = testCaseUserInputId;
        _readyOnly = readyOnly;
        _addedFiles = new List<TestCaseFileEditViewModel>();
        _files = new List<TestCaseFileEditViewModel>();
        _saving = false;
        _isUploading = false;
        _additionalErrors.Clear();

        // The panel opens before loading, so _files stays empty until GetTestCaseUserInputFiles
        // returns.
        await _uploadOffcanvas.ShowAsync();

        _files = await TestSuiteService.GetTestCaseUserInputFiles(_testCaseId, _testCaseUserInputId);
    }

    private List<string> _additionalErrors = [];

    private async Task DownloadFile(TestCaseFileEditViewModel file)
    {
        // Passes the original file name and the URL to a page-level JavaScript function named
        // DownloadFile.
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }

    private async Task DeleteFile(string? testCaseUserInputFileId)
    {
        var confirmed = await MessageBoxService.ConfirmAsync("Delete File", "Are you sure you want to delete this file?");
    }

    private TelerikUpload _upload;

    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }

    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
        // Only completed uploads are staged; other operations fall through and just reset the
        // progress state.
        if (e.Operation == UploadOperationType.Upload)
        {
            // Case-insensitive matching lets the response's property names bind to UploadedFile
            // whatever their casing.
            var uploadedFile = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true
            });

            if (uploadedFile != null)
            {
                _addedFiles.Add(new TestCaseFileEditViewModel
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    FileServiceId = uploadedFile.Id
                });

                // Empties the widget's own file list; the staged copy remains in _addedFiles.
                _upload.ClearFiles();
            }
        }

        _fileUploadProgressValue = 0;
        _isUploading = false;

        StateHasChanged();
    }

    private int _fileUploadProgressValue;

    bool _isUploading;

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        // Set when a transfer starts; the success and error handlers clear it.
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        // Resets the same state as a successful upload but stages nothing.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }
}
