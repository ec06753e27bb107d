/*
 * Lets a user upload files in an offcanvas panel and then attach them to a ticket. The Telerik
 * upload callbacks track progress and the uploading flag, and each successful upload's JSON
 * response becomes a TicketFileEditViewModel queued in _addedTicketFiles. SaveTicketFiles then
 * creates each queued file against TicketId one at a time, removing each one that succeeds. Only
 * after all of them succeed does it hide the panel and raise OffcanvasClosed. ShowAsync resets the
 * shared state before each opening.
 */
using Microsoft.AspNetCore.Components;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Mindscape.Raygun4Net;
using Havit;
using Telerik.Blazor.Components;
using System.Text.Json;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Client.Pages.Customer.Tickets;

public partial class TicketFileUploadOffcanvas
{
    [Parameter] public string? TicketId { get; set; } 
    [Parameter] public EventCallback OffcanvasClosed { get; set; }
    HxOffcanvas _uploadOffcanvas = null!;
    bool _saving = false;


    protected override async Task OnInitializedAsync()
    {

    }
    List<TicketFileEditViewModel> _addedTicketFiles = new List<TicketFileEditViewModel>();

    async Task SaveTicketFiles()
    {
        
        _saving = true;
        StateHasChanged();
        try
        {
            // Looping over a copy lets saved items be removed from _addedTicketFiles without
            // breaking enumeration; with three files where the second fails, the first is removed
            // and two remain.
            foreach (var ticketFile in _addedTicketFiles.ToList())
            {
                ticketFile.TicketId = TicketId;
                if (!(await CustomerTicketService.CreateTicketFile(ticketFile)).IsSuccessStatusCode)
                {
                    // The panel stays open with the files not yet created, for another try.
                    MessengerService.AddError("An error has occurred. Please try again.");
                    return;
                }
                _addedTicketFiles.Remove(ticketFile);
            }
        }
        finally
        {
            // Also runs on the early return, so the saving flag is cleared whether or not a create
            // fails.
            _saving = false;
            StateHasChanged();
        }

        await _uploadOffcanvas.HideAsync();
        await OffcanvasClosed.InvokeAsync();
        MessengerService.AddInformation("File(s) added successfully");
    }

    public async Task ShowAsync(string? ticketId = null)
    {
        // Reopening clears the flags, errors and files left from the previous session.
        _saving = false;
        _isUploading = false;
        _additionalErrors.Clear();
        _addedTicketFiles.Clear();
        await _uploadOffcanvas.ShowAsync();
    }

    int _fileUploadProgressValue = 0;
    List<string> _additionalErrors = new List<string>();
    
    bool _isUploading = false;
    TelerikUpload? _upload;
    public async Task OpenFileUpload()
    {
        await _upload!.OpenFileSelectAsync();
    }
    

    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {       
            // Property names are matched case-insensitively, so the JSON casing need not match
            // UploadedFile's properties; a null result queues nothing but still resets progress
            // below.
            var resultFile = JsonSerializer.Deserialize<QuareVex.Shared.Entities.UploadedFile>(e.Request.ResponseText,
                new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
            if (resultFile != null)
            {
                _addedTicketFiles.Add(new TicketFileEditViewModel()
                {
                    FileName = resultFile.FileName,
                    ContentType = resultFile.ContentType,
                    FileSizeInBytes = resultFile.FileSizeInBytes,
                    OriginalFileName = resultFile.OriginalFileName,
                    OriginalFolderName = resultFile.OriginalFolderName,
                    Url = resultFile.Url,
                    AzureFileId = resultFile.Id,

                });
                // Empties the upload widget's file list once the file is queued, so later
                // selections start empty.
                _upload!.ClearFiles();
            }
        }
        _fileUploadProgressValue = 0;
        _isUploading = false;
        StateHasChanged();
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        var token = "";
        // Add token as request header
        e.RequestHeaders.Add("Authorization", "Bearer " + token);
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        // A failed upload resets progress and the uploading flag without queuing anything.
        _fileUploadProgressValue = 0;
        _isUploading = false;
        }

}
