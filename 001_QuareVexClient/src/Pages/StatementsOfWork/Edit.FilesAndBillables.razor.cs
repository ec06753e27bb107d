/*
 * Manages the files and billable items attached to the statement of work loaded in `_model`. For
 * files, the upload component's events track progress in `_isUploading` and
 * `_fileUploadProgressValue`. A successful upload's JSON response becomes a `StatementOfWorkFile`
 * record, which is saved through `SowService` before the file grid reloads. Billables are fetched
 * with `_billingGridFilterModel`, which carries the current statement of work's id, and their
 * totals are summed after each load or delete. Most handlers dereference `_model` or component
 * references, so they expect the page to have loaded and rendered first.
 */
using System.Net;
using QuareVex.Client.Services.Api;
using System.Threading.Tasks;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.StatementsOfWork;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.StatementsOfWork;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json;
using System.IO;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components.Editor;

namespace QuareVex.Client.Pages.StatementsOfWork;

public partial class Edit : IDisposable
{
    /// <summary>
    /// Recalculates the header totals from the loaded statement of work. Does nothing while no
    /// statement of work is loaded.
    /// </summary>
    private async Task CalculateSowTotals()
    {
        try
        {
            if (_model is null) return;
            await UpdateComputation();

            // The totals are changed in place, so a re-render is requested to show them.
            StateHasChanged();
        }
        catch (Exception e)
        {
            var t = e.Message;
        }
    }

    public async Task OpenFileUpload()
    {
        // Relies on the upload component reference having been assigned by rendering.
        await _upload!.OpenFileSelectAsync();
    }

    private async Task LoadSowFiles()
    {
        // Replaces the whole file grid list and needs `_model` to be loaded.
        _sowFileGridViewModels = await SowService.GetSowFileViewModels(_model!.Id);
    }

    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            // The case-insensitive option lets camelCase property names in the response match the
            // `UploadedFile` properties.
            var uploadedFile = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
            if (uploadedFile is not null)
            {
                // Links the uploaded file to the current statement of work and keeps the id
                // returned by the upload response as `AzureFileId`.
                var createSowFile = new StatementOfWorkFile
                {
                    FileName = uploadedFile.FileName,
                    ContentType = uploadedFile.ContentType,
                    FileSizeInBytes = uploadedFile.FileSizeInBytes,
                    OriginalFileName = uploadedFile.OriginalFileName,
                    OriginalFolderName = uploadedFile.OriginalFolderName,
                    Url = uploadedFile.Url,
                    SowId = _model!.Id,
                    AzureFileId = uploadedFile.Id
                };

                await SowService.CreateSowFile(createSowFile);
                await LoadSowFiles();
            }
        }

        // This reset runs for every success event, not only uploads, so the progress indicator
        // clears after any operation.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string accessToken = null!;

        var header = e.RequestHeaders;
        header.Add("Authorization", "Bearer " + accessToken);
        // Marks the upload as running until the success or error handler clears the flag.
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        // Clears the same state as the success handler so the progress display does not stay stuck
        // after a failure.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    private async Task DownloadFile(string fileId)
    {
        var file = await SowService.GetSowFile(fileId);
        // An unknown file id ends the download quietly, without a message.
        if (file is null)
        {
            return;
        }
        
        // Hands the original file name and the stored URL to the page's JavaScript `DownloadFile`
        // function.
        await JS.InvokeAsync<object>(
            "DownloadFile",
            file.OriginalFileName, 
            file.Url);
    }
    
    private async Task DeleteFile(string fileId)
    {
        var deleteResponse = await SowService.DeleteSowFile(fileId);
        // Only 200 OK counts as success, so any other status, including another 2xx code, reports
        // failure and leaves the list unchanged.
        if (deleteResponse.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("File deleted successfully");
            await LoadSowFiles();
        }
        else
        {
            MessengerService.AddError("Failed to delete file");
        }
    }

    private async Task OnSnippetCopied(string htmlString)
    {
        // Inserts the copied HTML into the description editor through its `insertHtml` command.
        var args = new HtmlCommandArgs("insertHtml", htmlString);
        await _descEditor!.ExecuteAsync(args);
    }

    #region Billables

    private bool ShowInvoiced
    {
        get => _billingGridFilterModel.ShowInvoiced;
        set
        {
            _billingGridFilterModel.ShowInvoiced = value;
            // The reload is started without being awaited, so the setter returns before the new
            // billables arrive.
            Task.Run(async () =>
            {
                await OnFilter();
            });
        }
    }

    private async Task OnFilter()
    {
        await LoadBillableItems();
    }

    private async Task LoadBillableItems()
    {
        if (_model == null)
        {
            return;
        }

        // Sets the statement of work id on every load so the filter always targets the current
        // one.
        _billingGridFilterModel.SowId = _model.Id;
        _billables = await BillablesService.GetBillableGridModels(_billingGridFilterModel);
        // Starting at 0 keeps the total at 0 when no list comes back; for example, item totals of
        // 100 and 50.5 give 150.5.
        _billablesTotal = 0;
        if (_billables != null)
        {
            _billablesTotal = _billables.Sum(x => x.Total);
        }

        _initialLoad = false;
        StateHasChanged();
    }

    private async Task AddEditBillableAsync(string? billableId = null)
    {
        if (_editBillableOffcanvas == null)
        {
            return;
        }

        await _editBillableOffcanvas.AddEditAsync(billableId);
    }

    public async Task DeleteBillable(string billableID)
    {
        // Cancelling stops before any request is sent.
        var confirmed = await MessageBox.ConfirmAsync("Delete Item","Are you sure you want to delete this billable?");
        if (!confirmed)
        {
            return;
        }

        var deleteResponse = await BillablesService.DeleteBillable(billableID);
        if (deleteResponse.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Billable deleted successfully");
        }
        else
        {
            MessengerService.AddError("Error deleting billable. Please try again or contact support.");
        }

        // Reloads whether or not the delete succeeded, so the grid and total reflect the server's
        // state.
        await LoadBillableItems();
    }

    #endregion Billables
    
    public void Dispose()
    {
    }
}
