/*
 * Drives a Blazor offcanvas panel that creates, edits and deletes a client, along with its files,
 * QuickBooks customer and terms choices, and invoices. A caller opens it with AddEditAsync, which
 * resets pending state, shows the panel, loads the lookups, client model and file list in
 * parallel, and then builds a fresh EditContext over the model. Field edits mark the form dirty,
 * so closing asks for confirmation first. Files uploaded through the Telerik widget wait in a
 * pending list and are linked to the client only after a successful save, which then reloads the
 * model and file list. Closing, deleting and save-and-close all hide the panel and raise
 * OffcanvasClosed.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Clients;
using QuareVex.Shared.Models.Generic;
using System.Text.Json;
using Telerik.Blazor.Components;
using AuthService = Microsoft.AspNetCore.Authorization.IAuthorizationService;

namespace QuareVex.Client.Pages.Clients
{
    [Authorize(Policy = "Company User")]
    public partial class ClientEditOffcanvas
    {
        [Inject]
        public IJSRuntime JS { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private QuickbooksService QuickbooksService { get; set; }

        [Inject]
        private UtilitiesService UtilitiesService { get; set; }

        [Inject]
        private ClientService ClientService { get; set; }

        [Inject]
        protected IHxMessageBoxService MessageBox { get; set; }

        [Inject]
        private IHxMessengerService MessengerService { get; set; }

        [Inject]
        private StateContainer StateContainer { get; set; }

        [Inject]
        private AuthService AuthService { get; set; }

        [Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        private HxOffcanvas _editOffcanvas;
        /// <summary>
        /// Holds server-side messages: filled from ProcessServerValidation after a failed save or
        /// from AdditionalErrors after a failed delete, and cleared on open and before a delete.
        /// </summary>
        private List<string> _additionalErrors = new List<string>();
        private ClientEditViewModel _clientModel;
        private List<State> _states;
        private TelerikNotification NotificationComponent { get; set; }
        private TelerikUpload _upload;
        /// <summary>
        /// Files uploaded in this session that are not yet stored against a client; OnValidSubmit
        /// stamps each with the saved client's id, creates it, then clears the list.
        /// </summary>
        private List<QuareVex.Shared.Entities.ClientFile> _addedClientFiles = new List<QuareVex.Shared.Entities.ClientFile>();
        /// <summary>
        /// Maps the upload widget's per-file id to the pending ClientFile built from its response,
        /// so a Remove in the widget drops that same entry from _addedClientFiles; several widget
        /// files in one response share one ClientFile.
        /// </summary>
        private Dictionary<string, QuareVex.Shared.Entities.ClientFile> _uploadedFileIds = new Dictionary<string, QuareVex.Shared.Entities.ClientFile>();
        private List<ClientFileViewModel> _clientFiles;
        private DeleteClientFileModal _deleteFileModal;
        private EditContext EditContext { get; set; }
        /// <summary>
        /// Set by any field change and cleared only when a save returns a client; HandleCloseClick
        /// reads it to decide whether to prompt.
        /// </summary>
        private bool _formIsDirty = false;
        public List<DropdownItem> _qbCustomers;
        public List<DropdownItem> _clientStatuses;
        public List<DropdownItem> _qbTerms;
        public List<DropdownItem> _timeZones;
        private ClientGoogleDriveModal _googleDriveModal;
        private List<Intuit.Ipp.Data.Invoice> _clientInvoices;

        private bool _qbCustomerSelectEnabled;
        private bool _qbTermSelectEnabled;
        private bool _loadingQbInvoices = false;

        /// <summary>
        /// True when loading without an id; it chooses Create over Update in OnValidSubmit and sets
        /// the title.
        /// </summary>
        private bool IsNew = false;

        private bool _saving = false;
        /// <summary>
        /// Lets SaveAndClose see the outcome of OnValidSubmit, which returns no result.
        /// </summary>
        private bool _saveSucceeded = false;

        private int _fileUploadProgressValue;
        private bool _isUploading;

        private string _persistentTabId = "details";

        private string Title
        {
            get
            {
                if (!IsNew)
                    return "Edit Client";

                return "Add Client";
            }
        }

        protected override async Task OnInitializedAsync()
        {

        }

        /// <summary>
        /// Attached to each new EditContext in LoadDataAsync, so any edit counts as unsaved even if
        /// the value is later typed back.
        /// </summary>
        private void EditContext_OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            _formIsDirty = true;
        }

        private async Task HandleCloseClick()
        {
            //if form is dirty, prompt before closing
            if (_formIsDirty)
            {
                var messageBoxResult = await MessageBox.ShowAsync("Client has changed", "You have made unsaved changes to this client. Are you sure you wish to discard the changes?", MessageBoxButtons.YesNo);

                // Any answer but Yes keeps the panel open with the edits in place.
                if (messageBoxResult != MessageBoxButtons.Yes)
                    return;
            }

            await _editOffcanvas.HideAsync();
            await OffcanvasClosed.InvokeAsync();
        }

        /// <summary>
        /// Saves through Create or Update. On success with a returned client, pending files are
        /// created against its id and the model and file list are fetched again, so the panel shows
        /// stored data and switches to edit mode; on failure, server validation is mapped onto the
        /// EditContext.
        /// </summary>
        private async Task OnValidSubmit()
        {
            _saving = true;

            // Captured first because a successful save sets IsNew to false, yet the message must
            // still say "created" for a new client.
            var isNew = IsNew;
            var response = IsNew ? await ClientService.Create(_clientModel) : await ClientService.Update(_clientModel);
            _saveSucceeded = response.HttpResponseMessage.IsSuccessStatusCode;
            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                var client = response.Data;

                //loop through added files and save
                if (client != null)
                {
                    // Files are created one at a time, and only now, because the client id exists
                    // only after Create returns.
                    foreach (var file in _addedClientFiles)
                    {
                        file.ClientId = client.Id;
                        
                        await ClientService.CreateClientFile(file);
                    }

                    _clientModel = await ClientService.GetClientById(client.Id);
                    await LoadClientFiles(client.Id);

                    _addedClientFiles.Clear();

                    // When the response carries no client, the dirty flag and IsNew stay
                    // unchanged, though the success message is still shown.
                    _formIsDirty = false;
                    IsNew = false;
                }

                MessengerService.AddInformation(isNew ? "Client created successfully." : "Client updated successfully.");
            }
            else
            {
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(EditContext, response);
                MessengerService.AddError("An error has occurred. Please try again.");
            }

            _saving = false;
        }

        /// <summary>
        /// Public entry point; a null clientId opens the panel in create mode. The model is nulled
        /// before showing, so the previous client's data is not rendered while loading.
        /// </summary>
        public async Task AddEditAsync(string clientId = null)
        {
            _additionalErrors.Clear();
            _addedClientFiles.Clear();

            _clientModel = null;

            await _editOffcanvas.ShowAsync();
            await LoadDataAsync(clientId);
        }

        protected async Task LoadDataAsync(string clientId = null)
        {
            _clientInvoices = null;

            // A null id means a new client.
            IsNew = clientId == null;

            _timeZones = await UtilitiesService.GetTimezones();

            var getStatesTask = UtilitiesService.GetStates();
            var getClientStatusesTask = ClientService.GetClientStatusSelectors();
            // The six tasks run concurrently. The Load helpers assign their own fields, while
            // states and statuses are read from Result afterwards, when both tasks have already
            // completed.
            await Task.WhenAll(new Task[]
            {
                getStatesTask,
                getClientStatusesTask,
                LoadQbTerms(false),
                LoadQbCustomers(false),
                LoadClientModel(clientId),
                LoadClientFiles(clientId),
            });

            _states = getStatesTask.Result;
            _clientStatuses = getClientStatusesTask.Result;

            // Must follow LoadClientModel, since the context wraps _clientModel; it is rebuilt on
            // every load and the dirty handler is attached to the new one.
            EditContext = new EditContext(_clientModel);
            EditContext.OnFieldChanged += EditContext_OnFieldChanged;

            StateHasChanged();
        }

        /// <summary>
        /// If GetClientById returns null, a blank active model is used while IsNew stays false, so
        /// a save goes through Update.
        /// </summary>
        private async Task LoadClientModel(string clientId = null)
        {
            if (clientId != null)
            {
                var clientModel = await ClientService.GetClientById(clientId);
                if (clientModel == null)
                {
                    clientModel = new ClientEditViewModel()
                    {
                        IsActive = true
                    };
                }

                _clientModel = clientModel;
            }
            else
            {
                _clientModel = new ClientEditViewModel()
                {
                    IsActive = true
                };
            }
        }

        /// <summary>
        /// Invoices load lazily, each time the invoices tab is selected, and only for a client
        /// linked to a QuickBooks customer.
        /// </summary>
        private async Task ActiveTabChanged(string selectedTabId)
        {
            if(selectedTabId == "invoices")
            {
                if(_clientModel?.QuickbooksCustomerId != null)
                {
                    await LoadClientInvoices(_clientModel.Id);
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// The select is disabled while fetching; LoadDataAsync passes false for forceRefresh.
        /// </summary>
        private async Task LoadQbCustomers(bool forceRefresh)
        {
            _qbCustomerSelectEnabled = false;

            _qbCustomers = await QuickbooksService.GetCustomerSelectors(forceRefresh);

            _qbCustomerSelectEnabled = true;
        }

        private async Task LoadQbTerms(bool forceRefresh)
        {
            _qbTermSelectEnabled = false;

            _qbTerms = await QuickbooksService.GetTermsSelectors(forceRefresh);

            _qbTermSelectEnabled = true;
        }

        /// <summary>
        /// A new client has no id to query, so the call is skipped.
        /// </summary>
        private async Task LoadClientFiles(string clientId)
        {
            if (clientId == null)
                return;

            _clientFiles = await ClientService.GetClientFileViewModels(clientId);
        }

        /// <summary>
        /// The flag drives the loading state of the invoices tab while QuickBooks is queried.
        /// </summary>
        private async Task LoadClientInvoices(string clientId)
        {
            _loadingQbInvoices = true;

            _clientInvoices = await QuickbooksService.GetInvoicesForClient(clientId);

            _loadingQbInvoices = false;
        }

        private async Task ShowGoogleFolderModal()
        {
            await _googleDriveModal.Show();
        }

        /// <summary>
        /// A null folderId means the modal closed without a choice. A chosen id only updates the
        /// model and is stored on the next save.
        /// </summary>
        private async Task HideGoogleFolderModal(string folderId = null)
        {
            if(folderId != null)
                _clientModel.GoogleDriveFolderId = folderId;

            await _googleDriveModal.Hide();
        }

        /// <summary>
        /// Deletes only after confirmation; on success the panel closes, otherwise the server's
        /// errors are shown and the panel stays open.
        /// </summary>
        private async Task DeleteAsync()
        {
            _additionalErrors.Clear();

            var confirmResult = await MessageBox.ConfirmAsync("Delete Client", $"Are you sure you want to delete client {_clientModel.Name}?");
            if (confirmResult)
            {
                var response = await ClientService.Delete(_clientModel.Id);

                if (response.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await _editOffcanvas.HideAsync();
                    await OffcanvasClosed.InvokeAsync();
                }
                else
                {
                    _additionalErrors = response.AdditionalErrors;
                }
            }
        }

        private async Task SaveAndClose()
        {
            // Does nothing until LoadDataAsync has built the context.
            if (EditContext == null)
                return;

            // The panel closes only when both validation and the save succeed.
            if (EditContext.Validate())
            {
                await OnValidSubmit();
                if (!_saveSucceeded)
                    return;

                await _editOffcanvas.HideAsync();
                await OffcanvasClosed.InvokeAsync();
            }
        }

        public async Task OpenFileUpload()
        {
            await _upload.OpenFileSelectAsync();
        }

        public async void UploadOnSuccess(UploadSuccessEventArgs e)
        {
            // A completed upload adds a pending file and a removal in the widget takes it out again.
            // Every operation resets the progress state below.
            if (e.Operation == UploadOperationType.Upload)
            {
                // The upload endpoint's response text is parsed case-insensitively into
                // UploadedFile, whose fields are copied into a new pending ClientFile, with its Id
                // kept as AzureFileId.
                var uploadResponse = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                if (uploadResponse != null)
                {
                    var clientFile = new QuareVex.Shared.Entities.ClientFile() { FileName = uploadResponse.FileName, ContentType = uploadResponse.ContentType, FileSizeInBytes = uploadResponse.FileSizeInBytes, OriginalFileName = uploadResponse.OriginalFileName, OriginalFolderName = uploadResponse.OriginalFolderName, Url = uploadResponse.Url, AzureFileId = uploadResponse.Id};
                    _addedClientFiles.Add(clientFile);
                    foreach (var file in e.Files)
                        _uploadedFileIds[file.Id] = clientFile;
                }
            }
            else if (e.Operation == UploadOperationType.Remove)
            {
                foreach (var file in e.Files)
                    if (_uploadedFileIds.Remove(file.Id, out var removedFile))
                        _addedClientFiles.Remove(removedFile);
            }

            _fileUploadProgressValue = 0;
            _isUploading = false;
        }

        private async Task UploadOnSelect(UploadSelectEventArgs e)
        {
        }


        /// <summary>
        /// Adds a bearer Authorization header to the outgoing upload request and marks an upload in
        /// progress; the success and error handlers clear that mark.
        /// </summary>
        public async Task UploadOnUpload(UploadEventArgs e)
        {
            var credentials = string.Empty;
            e.RequestHeaders.Add("Authorization", $"Bearer {credentials}");

            _isUploading = true;
        }

        public async Task UploadOnProgress(UploadProgressEventArgs e)
        {
            // Keeps the latest progress value reported by the widget for the upload display.
            _fileUploadProgressValue = e.Progress;
        }

        public async Task UploadOnError(UploadErrorEventArgs e)
        {
            // A failed upload resets the progress state the same way success does, leaving the
            // pending files untouched.
            _fileUploadProgressValue = 0;
            _isUploading = false;
        }

        /// <summary>
        /// Fetches the file record first and stops quietly if none is found, then calls the page's
        /// DownloadFile script function with the original file name and URL.
        /// </summary>
        private async Task DownloadFile(string fileId)
        {
            var clientFile = await ClientService.GetClientFile(fileId);
            if (clientFile == null) return;

            await JS.InvokeAsync<object>("DownloadFile", clientFile.OriginalFileName, clientFile.Url);
        }
    }
}
