/*
 * Creates or edits one billable inside a Blazor offcanvas panel, with cascading dropdowns and file
 * attachments. A caller opens it through AddEditAsync, which shows the panel, loads the selector
 * lists and the billable model, and then rebuilds the EditContext around that model. Picking a
 * client through OnClientChanged fills the project, ticket and task lists and clears every id
 * below the client. A project fills the epics, and an epic fills the stories. SaveAndClose
 * validates the form and saves, and it raises OffcanvasClosed only when the save succeeds. Uploads
 * go through a Telerik upload control, whose success handler records each file against the
 * billable and refreshes the file list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Billables;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Employees;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Client.Services.Api.Tasks;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Billables;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;
using Task = System.Threading.Tasks.Task;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Billing
{
    public partial class BillableEditOffcanvas :  ComponentBase
    {
        [Inject] private IHxMessageBoxService MessageBoxService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }
        [Inject] private QuickbooksService QuickbooksService { get; set; }
        [Inject] private EmployeeTaskService EmployeeTaskService { get; set; }
        [Inject] private TicketService TicketService { get; set; }
        [Inject] private ProjectService ProjectService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private SprintService SprintService { get; set; }
        [Inject] private BillablesService BillablesService { get; set; }
        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }
        [Inject] public IJSRuntime JS { get; set; }

        /// <summary>
        /// The model the form edits. It is null from the start of AddEditAsync until loading
        /// finishes, and Save does nothing while it is null.
        /// </summary>
        private BillableEditModel _billableModel;
        private HxOffcanvas _offcanvas;

        /// <summary>
        /// Lists bound to the selects. The project, epic, story, ticket and task lists depend on
        /// the chosen parent and are reset whenever that parent changes.
        /// </summary>
        private IEnumerable<DropdownItem> _sprints;
        private IEnumerable<DropdownItem> _clients;
        private IEnumerable<DropdownItem> _projects;
        private IEnumerable<DropdownItem> _epics;
        private IEnumerable<DropdownItem> _stories;
        private IEnumerable<DropdownItem> _tickets;
        private IEnumerable<DropdownItem> _tasks;
        private IEnumerable<DropdownItem> _qbTerms;
        private IEnumerable<DropdownItem> _qbItems;
        /// <summary>
        /// Open sprints with their ids, used only to check that the previous sprint is still open
        /// before SprintId defaults to it.
        /// </summary>
        private List<SprintEnhancedDropdownModel> _enhancedSprints;

        /// <summary>
        /// Validation messages returned by a failed save, flattened across all fields. The list is
        /// cleared on each open and on each save.
        /// </summary>
        private List<string> _additionalErrors = [];
        private HxSelect<string, DropdownItem> _clientSelect;
        private HxSelect<string, DropdownItem> _projectSelect;
        private HxSelect<string, DropdownItem> _ticketSelect;

        /// <summary>
        /// A dependent select is enabled only when its list is non-null and holds at least one
        /// entry.
        /// </summary>
        private bool _projectSelectEnabled;
        private bool _ticketSelectEnabled;
        private bool _epicSelectEnabled;
        private bool _storySelectEnabled;
        private bool _taskSelectEnabled;
        /// <summary>
        /// The QuickBooks selects are disabled only while their lists are loading.
        /// </summary>
        private bool _qbTermSelectEnabled;
        private bool _qbItemSelectEnabled;

        /// <summary>
        /// True when AddEditAsync gets no id. It chooses create or update in Save and picks the
        /// title and the toast wording.
        /// </summary>
        private bool IsNew;

        private bool _isLoading;

        private bool _saving;

        /// <summary>
        /// Set by Save and read by SaveAndClose to decide whether the panel closes.
        /// </summary>
        private bool _saveSucceeded;
        
        private TelerikUpload _upload;
        private List<BillableFileViewModel> _billableFiles;
        
        private string _persistentTabId = "details";
        /// <summary>
        /// Upload progress taken from UploadOnProgress. It is reset to 0 after a success or an
        /// error.
        /// </summary>
        private int _fileUploadProgressValue;

        /// <summary>
        /// Hidden while the files tab is active, because attachments are saved by the upload
        /// control rather than by submitting the form.
        /// </summary>
        private bool _submitButtonVisible = true;

        [Parameter]
        public EventCallback OffcanvasClosed { get; set; }

        private string Title => IsNew ? "New Billable" : "Edit Billable";

        // An empty form until the first billable loads: the form renders as soon as the panel opens.
        private EditContext EditContext { get; set; } = new(new BillableEditModel());

        protected override async Task OnInitializedAsync()
        {
        }

        /// <summary>
        /// Public entry point: a null id opens a new billable, and any other id loads that billable
        /// for editing. The model and errors are cleared before the panel shows, so values from the
        /// last billable do not appear while the next one loads.
        /// </summary>
        public async Task AddEditAsync(string billableId = null)
        {
            _additionalErrors.Clear();
            _billableModel = null;
            _submitButtonVisible = true;
            // Needs _offcanvas to be bound already, so it works only after the component has
            // rendered once.
            await _offcanvas.ShowAsync();
            await LoadDataAsync(billableId);
            // The EditContext is built only after loading so that it wraps the model just loaded,
            // and the panel renders again so the form validates through it.
            EditContext = new EditContext(_billableModel);
            StateHasChanged();
        }

        /// <summary>
        /// The selectors load first because both branches below read them. An existing billable's
        /// term and item ids are checked against _qbTerms and _qbItems, while a new billable takes
        /// Net 30 from _qbTerms and checks its sprint against _enhancedSprints.
        /// </summary>
        protected async Task LoadDataAsync(string billableId = null)
        {
            _isLoading = true;
            await LoadSelectors();

            // Lists and flags left over from a billable opened earlier are reset before the new
            // model loads.
            _projects = null;
            _epics = null;
            _stories = null;
            _tickets = null;
            _tasks = null;
            _projectSelectEnabled = false;
            _epicSelectEnabled = false;
            _storySelectEnabled = false;
            _ticketSelectEnabled = false;
            _taskSelectEnabled = false;
            
            IsNew = billableId == null;

            // When the service returns null for an id, an empty model is used, and IsNew stays
            // false in that case.
            _billableModel = billableId != null ? await BillablesService.GetBillableEditModelById(billableId) ?? new BillableEditModel() : new BillableEditModel();

            if (billableId != null)
            {
                // Load what we can.
                await LoadExistingBillableDropdowns();

                // Load files
                await LoadBillableFiles(billableId);
            }
            else
            {
                _billableFiles = [];
                
                // Default qb terms to Net 30
                try
                {
                    // ToLower makes the match ignore case, so "Net 30" and "NET 30" both match.
                    // When no term matches, FirstOrDefault gives null and reading .Value throws,
                    // so the catch below leaves QbTermId unset.
                    _billableModel.QbTermId = _qbTerms?.FirstOrDefault(d => d.Name.ToLower() == "net 30").Value;
                }
                catch (Exception e)
                {
                    Console.WriteLine("unable to select net 30 for terms");
                }
                
                // Default the sprint to the previous completed sprint
                var prevSprint = await SprintService.GetPreviousSprint();
                // The default applies only when the previous sprint's id is among the open sprints
                // from LoadEnhancedSprints. A sprint that has already closed is not preselected.
                if (prevSprint != null && _sprints != null)
                {
                    if (_enhancedSprints.Select(x => x.Id).Contains(prevSprint.Id))
                    {
                        _billableModel.SprintId = prevSprint.Id;
                    }
                }
            }

            _isLoading = false;
            StateHasChanged();
        }

        private async Task LoadSelectors()
        {
            // The five loads run at once, and each writes only its own field, so no order among
            // them matters. WhenAll waits for all of them before the dropdowns are rebuilt.
            await Task.WhenAll([LoadClients(), LoadSprints(), LoadEnhancedSprints(), LoadQbItems(false), LoadQbTerms(false)]);
        }
                
        private async Task LoadClients()
        {
            _clients = await ClientService.GetSelector();
        }

        private async Task LoadSprints()
        {
            _sprints = await SprintService.GetOpenSprintSelectors(null, 0);
        }
        
        private async Task LoadEnhancedSprints()
        {
            _enhancedSprints = await SprintService.GetOpenEnhancedSprintSelectors();
        }

        /// <summary>
        /// Only status 200 counts as success, so any other code, 201 included, takes the error
        /// path. On success the saved Billable is read from the body and the edit model is reloaded
        /// by its id. On failure the body is read as field-to-messages and every message is
        /// appended to _additionalErrors. A body of another shape shows a generic error toast
        /// instead.
        /// </summary>
        private async Task Save()
        {
            if (_billableModel == null)
            {
                return;
            }
            _saving = true;
            _saveSucceeded = false;
            _additionalErrors.Clear();

            HttpResponseMessage result;
            if (IsNew)
            {
                result = await BillablesService.CreateBillable(_billableModel);
            } else
            {
                result = await BillablesService.UpdateBillable(_billableModel);
            }

            if (result.StatusCode == HttpStatusCode.OK)
            {
                var billableResult = await result.Content.ReadFromJsonAsync<Billable>();
                // The reload replaces the model the form was editing with the version the server
                // now holds.
                _billableModel = await BillablesService.GetBillableEditModelById(billableResult.Id);
                MessengerService.AddInformation(IsNew ? "Billable added successfully" : "Billable updated successfully");
                _saveSucceeded = true;
            }
            else
            {
                Dictionary<string, List<string>> errors = null;
                try
                {
                    errors = await result.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
                }
                catch (Exception)
                {
                    MessengerService.AddError(IsNew ? "Unable to add billable" : "Unable to update billable");
                }
                if (errors != null)
                {
                    foreach (var pair in errors)
                    {
                        _additionalErrors.AddRange(pair.Value);
                    }
                }
                
            }
            // Reset after both outcomes, so the saving state ends whether the save worked or not.
            _saving = false;
        }

        /// <summary>
        /// When validation fails, nothing is sent and the panel stays open with its messages. After
        /// a successful save, the callback is raised before the panel hides, which is the reverse
        /// of the order in HandleCloseClick.
        /// </summary>
        private async Task SaveAndClose()
        {
            if (EditContext == null)
            {
                return;
            }

            if (EditContext.Validate())
            {
                await Save();
                if (!_saveSucceeded)
                {
                    return;
                }
                await OffcanvasClosed.InvokeAsync();
                await _offcanvas.HideAsync();
            }
        }

        /// <summary>
        /// Closes without saving. The next AddEditAsync reloads everything, so unsaved edits are
        /// not kept.
        /// </summary>
        private async Task HandleCloseClick()
        {
            await _offcanvas.HideAsync();
            await OffcanvasClosed.InvokeAsync();
        }

        /// <summary>
        /// Rebuilds the dependent lists from the ids stored on the loaded billable, so the selects
        /// can show its saved choices. Client gives projects, completed tasks and tickets, project
        /// gives epics, and epic gives stories. Afterwards it clears any term or item id that is
        /// missing from the loaded QuickBooks lists.
        /// </summary>
        private async Task LoadExistingBillableDropdowns()
        {
            if (_billableModel == null)
            {
                return;
            }

            _projects = null;
            _epics = null;
            _stories = null;

            _projectSelectEnabled = false;
            _epicSelectEnabled = false;
            _storySelectEnabled = false;
            
            if (_billableModel.ClientId != null)
            {
                _projects = await ProjectService.GetSelectorByClientId(_billableModel.ClientId);
                // Every flag below follows the same rule as in OnClientChanged: a list enables its
                // select only when it has entries.
                _projectSelectEnabled = _projects != null && _projects.Any();
                
                _tasks = await EmployeeTaskService.GetCompletedClientTasks(_billableModel.ClientId);
                _taskSelectEnabled = _tasks != null && _tasks.Any();
                
                await LoadTickets(_billableModel.ClientId);
                _ticketSelectEnabled = _tickets != null && _tickets.Any();
            }

            if (_billableModel.ProjectId != null)
            {
                _epics = await ProjectService.GetProjectEpicSelectors(_billableModel.ProjectId, null);
                _epicSelectEnabled = _epics != null && _epics.Any();
            }
            
            if (_billableModel.ProjectEpicId != null)
            {
                var epicStories = await ProjectService.GetProjectEpicStories(_billableModel.ProjectEpicId);

                if (epicStories == null)
                {
                    _stories = null;
                    _storySelectEnabled = false;
                    return;
                }
                // Select is lazy, so Any() and every later enumeration run the projection again
                // over epicStories.
                _stories = epicStories.Select(x => new DropdownItem
                {
                    Name = x.Name, Value = x.EpicStoryId,
                });
                // The Select result is never null, so this test comes down to Any(). An empty
                // story list is stored as null.
                if (_stories != null && _stories.Any())
                {
                    _storySelectEnabled = true;
                } else
                {
                    _stories = null;
                    _storySelectEnabled = false;
                }
                
            }

            if (_billableModel.QbTermId != null)
            {
                // If _qbTerms is null, ?. yields null and the stored term id is cleared too. For
                // example, term id "x" with no matching entry becomes null.
                var term = _qbTerms?.FirstOrDefault(t => t.Value == _billableModel.QbTermId);
                if (term == null)
                {
                    _billableModel.QbTermId = null;
                }
            }
            if (_billableModel.QbItemId != null)
            {
                var item = _qbItems?.FirstOrDefault(t => t.Value == _billableModel.QbItemId);
                if (item == null)
                {
                    _billableModel.QbItemId = null;
                }
            }
        }

        /// <summary>
        /// A client's default term replaces the current term only when the client has one,
        /// otherwise the current term stays. Project, epic, story, ticket and task ids are cleared
        /// because they belonged to the previous client.
        /// </summary>
        private async Task OnClientChanged(string arg)
        {
            _billableModel.ClientId = arg;

            var client = await ClientService.GetClientById(_billableModel.ClientId);
            if (client != null)
            {
                if (client.QbDefaultTermId != null)
                {
                    _billableModel.QbTermId = client.QbDefaultTermId;
                }
            }
            
            _billableModel.ProjectId = null;
            _billableModel.ProjectEpicId = null;
            _billableModel.ProjectStoryId = null;
            _billableModel.TicketId = null;
            _billableModel.EmployeeTaskId = null;

            // The three lists load at once, and the flags are computed only after all of them
            // finish.
            await Task.WhenAll([LoadProjects(arg), LoadTickets(arg), LoadTasks(arg)]);
            _projectSelectEnabled = _projects != null && _projects.Any();
            _ticketSelectEnabled = _tickets != null && _tickets.Any();
            _taskSelectEnabled = _tasks != null && _tasks.Any();
            // Epics and stories are emptied because the project was just cleared, and they stay
            // empty until a new project is chosen.
            _epics = null;
            _stories = null;
            _epicSelectEnabled = false;
            _storySelectEnabled = false;
            
            StateHasChanged();
        }

        private async Task LoadProjects(string clientId)
        {
            _projects = await ProjectService.GetSelectorByClientId(clientId);
        }
        
        private async Task LoadTickets(string clientId)
        {
            _tickets = await TicketService.GetClientTicketSelector(clientId);
        }
        
        private async Task LoadTasks(string clientId)
        {
            _tasks = await EmployeeTaskService.GetCompletedClientTasks(clientId);
        }

        /// <summary>
        /// Clears the epic and story ids and reloads the epics for the chosen project. Stories stay
        /// empty until an epic is picked.
        /// </summary>
        private async Task OnProjectChanged(string arg)
        {
            _billableModel.ProjectId = arg;
            _billableModel.ProjectEpicId = null;
            _billableModel.ProjectStoryId = null;
            _epics = await ProjectService.GetProjectEpicSelectors(arg, null);
            _epicSelectEnabled = _epics != null && _epics.Any();
            _stories = null;
            _storySelectEnabled = false;
            StateHasChanged();

        }

        /// <summary>
        /// Builds the story list the same way as LoadExistingBillableDropdowns does. A null result
        /// from the service empties the list and disables the select.
        /// </summary>
        private async Task OnEpicChanged(string arg)
        {
            _billableModel.ProjectEpicId = arg;
            _billableModel.ProjectStoryId = null;
            var epicStories = await ProjectService.GetProjectEpicStories(arg);

            if (epicStories == null)
            {
                _stories = null;
                _storySelectEnabled = false;
                return;
            }
            _stories = epicStories.Select(x => new DropdownItem
            {
                Name = x.Name, Value = x.EpicStoryId,
            });
            if (_stories != null && _stories.Any())
            {
                _storySelectEnabled = true;
            } else
            {
                _stories = null;
                _storySelectEnabled = false;
            }
            StateHasChanged();
        }

        /// <summary>
        /// The select is disabled during the request and enabled afterwards, even if the list comes
        /// back null.
        /// </summary>
        private async Task LoadQbTerms(bool forceRefresh)
        {
            _qbTermSelectEnabled = false;
            _qbTerms = await QuickbooksService.GetTermsSelectors(forceRefresh);
            _qbTermSelectEnabled = true;
        }
        
        /// <summary>
        /// The inner call always runs with forceRefresh set to true, so it can never call itself
        /// again.
        /// </summary>
        private async Task LoadQbItems(bool forceRefresh)
        {
            _qbItemSelectEnabled = false;
            _qbItems = await QuickbooksService.GetItemsSelectors(forceRefresh);
            // If the item list comes back null without a forced refresh, the load is repeated
            // once with forceRefresh set to true.
            if (_qbItems == null && !forceRefresh)
            {
                await LoadQbItems(true);
            }
            // Enabled even if the list is still null after the second attempt.
            _qbItemSelectEnabled = true;
        }
        
        /// <summary>
        /// Only the tab named "files" hides the submit button, and every other tab shows it again.
        /// </summary>
        private void ActiveTabChanged(string tabName)
        {
            if (tabName == "files")
            {
                _submitButtonVisible = false;
                return;
            }

            _submitButtonVisible = true;
        }
        
        /// <summary>
        /// Replaces the whole list with what the server returns for this billable.
        /// </summary>
        private async Task LoadBillableFiles(string billableId)
        {
            _billableFiles = await BillablesService.GetBillableFileViewModels(billableId);
        }

        /// <summary>
        /// Fetches the file record and passes its original name and Url to the page's DownloadFile
        /// JavaScript function. Nothing happens when no record is found.
        /// </summary>
        private async Task DownloadFile(string fileId)
        {
            var file = await BillablesService.GetBillableFile(fileId);
            if (file == null)
            {
                return;
            }

            await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
        }

        /// <summary>
        /// Runs only after the user confirms. On 200 the list is reloaded from the server instead
        /// of dropping the entry locally.
        /// </summary>
        private async Task DeleteFile(string fileId)
        {
            var confirm = await MessageBoxService.ConfirmAsync("Delete File", "Are you sure you wish to delete this attachment?");
            if (!confirm)
            {
                return;
            }

            var response = await BillablesService.DeleteBillableFile(fileId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                _billableFiles = await BillablesService.GetBillableFileViewModels(_billableModel.BillableId);
                MessengerService.AddInformation("File deleted successfully");
            }
            else
            {
                MessengerService.AddError("Unable to delete file");
            }
        }

        /// <summary>
        /// Opens the browser's file picker through the Telerik upload control.
        /// </summary>
        public async Task OpenFileUpload()
        {
            await _upload.OpenFileSelectAsync();

        }

        /// <summary>
        /// Handles only Save operations. The upload endpoint's response text is read without regard
        /// to case into UploadedFile, and its Id is stored as AzureFileId on a new BillableFile. A
        /// record is created only when the billable already has a BillableId. Otherwise nothing is
        /// attached, and only the progress is reset.
        /// </summary>
        public async void UploadOnSuccess(UploadSuccessEventArgs e)
        {
            if (e.Operation == UploadOperationType.Save)
            {
                // Parse the raw response content as JSON
                var uploadResult = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                
                if (uploadResult != null && _billableModel != null && _billableModel.BillableId != null)
                {
                    BillableFile file = new BillableFile
                    {
                        FileName = uploadResult.FileName,
                        ContentType = uploadResult.ContentType,
                        FileSizeInBytes = uploadResult.FileSizeInBytes,
                        OriginalFileName = uploadResult.OriginalFileName,
                        OriginalFolderName = uploadResult.OriginalFolderName,
                        AzureFileId = uploadResult.Id,
                    };
                    file.BillableId = _billableModel.BillableId;
                    await BillablesService.CreateBillableFile(file);
                    await LoadBillableFiles(_billableModel.BillableId);
                    MessengerService.AddInformation("File uploaded and attached to billable successfully");
                    // Empties the control's file list once the attachment record exists and the
                    // list has been reloaded.
                    _upload.ClearFiles();
                    StateHasChanged();
                }
                
            }
            
            _fileUploadProgressValue = 0;
        }

        private async Task UploadOnSelect(UploadSelectEventArgs e)
        {
        }
        
        /// <summary>
        /// Runs before each upload request is sent, and any header added to e.RequestHeaders goes
        /// out with that request.
        /// </summary>
        public async Task UploadOnUpload(UploadEventArgs e)
        {
            string token = null;
            e.RequestHeaders.Add("Authorization", $"Bearer {token}");
        }
               
        public async Task UploadOnProgress(UploadProgressEventArgs e)
        {
            // Stores the percentage the control reports, which the progress display reads.
            _fileUploadProgressValue = e.Progress;
        }
        
        /// <summary>
        /// Only resets progress, and no error message is shown.
        /// </summary>
        public async Task UploadOnError(UploadErrorEventArgs e)
        {
            _fileUploadProgressValue = 0;
        }
    }
}
