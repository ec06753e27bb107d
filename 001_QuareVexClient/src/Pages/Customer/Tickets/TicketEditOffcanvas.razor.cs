/*
 * Runs a side panel for creating or editing a customer ticket. A caller opens it with
 * AddEditAsync, which resets the per-open state, shows the panel, loads the lookup lists in
 * parallel and then loads the ticket model. For a new ticket it also adds the current user as a
 * watcher when that user is in the selector. Files finished by the upload component collect in
 * _addedTicketFiles and are saved only after the ticket itself saves, each taking the returned
 * ticket Id. A successful save, or closing the ticket, hides the panel and notifies the parent
 * through OffcanvasClosed.
 */
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Helpers;
using Telerik.Blazor.Components;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Utilities;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Customers.Tickets;
using Telerik.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Services.Api;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Tickets;

namespace QuareVex.Client.Pages.Customer.Tickets;

public partial class TicketEditOffcanvas
{
	#region Injects

	[Inject] private ClientService ClientService { get; set; }
	[Inject] protected IHxMessageBoxService MessageBox { get; set; }
	[Inject] private CustomerProjectService CustomerProjectService { get; set; }
	[Inject] private NavigationManager NavigationManager { get; set; }
	[Inject] private CustomerTicketService CustomerTicketService { get; set; }
	[Inject] private UtilitiesService UtilitiesService { get; set; } 
	[Inject] private IHxMessengerService MessengerService { get; set; }
	[Inject] private StateContainer StateContainer { get; set; }
	[Inject] private IAuthorizationService AuthService { get; set; }
	
	#endregion


	#region Local Variable

	private HxOffcanvas? _editOffcanvas;

	/// <summary>
	/// Replaced on each LoadDataAsync call, so it is null until the panel is first opened.
	/// </summary>
	private CustomerTicketEditModel _ticketModel;
	private List<TicketStatus> _ticketStatuses;
	private List<TicketType> _ticketTypes;
	private List<TicketSeverity> _ticketSeverities;
	private List<DropdownItem> _projects;
	private IEnumerable<DropdownItem> _clientUsers;
	/// <summary>
	/// Holds uploads from the current open session that are not yet linked to a ticket;
	/// AddEditAsync clears it.
	/// </summary>
	private List<TicketFileEditViewModel> _addedTicketFiles = new();
	private List<TicketFile> _ticketFiles = null;

	private TelerikEditor? _editor;
	/// <summary>
	/// Set by LoadDataAsync from whether a ticket id was passed; it picks the title, create versus
	/// update, and the watcher default.
	/// </summary>
	private bool IsNew;
	private bool _saving;
	private List<string> _additionalErrors = new();
	private int _fileUploadProgressValue = 0;
	private bool _isUploading = false;
	private TelerikUpload? _upload;

	#endregion

	#region General

	[CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }

	/// <summary>
	/// For example, TicketNumber 42 gives "Edit Ticket #42", while an edit with no number yet gives
	/// "Edit Ticket".
	/// </summary>
	private string Title
	{
		get
		{
			if (IsNew)
				return "New Ticket";

			if (_ticketModel?.TicketNumber == null)
				return "Edit Ticket";

			return $"Edit Ticket #{_ticketModel.TicketNumber}";
		}
	}
	#endregion

	#region Event Callbacks

	/// <summary>
	/// OnValidSubmit passes the saved ticket's Id; SetTicketStatusToClosed invokes it with no
	/// argument.
	/// </summary>
	[Parameter] public EventCallback<string?> OffcanvasClosed { get; set; }

	#endregion

	#region Lifecycle

	protected override async Task OnInitializedAsync()
	{
	}

	#endregion
	
	#region HTTP Calls
	
	private async Task LoadTickeSeverities()
	{
		_ticketSeverities = await CustomerTicketService.GetTicketSeverities();
	}
	
	private async Task LoadTicketStatuses()
	{
		_ticketStatuses = await CustomerTicketService.GetTicketStatuses();
	}

	private async Task LoadTicketTypes()
	{
		_ticketTypes = await CustomerTicketService.GetTicketTypes();
	}

	private async Task LoadProjects()
	{
		_projects = await CustomerProjectService.GetClientProjectsDropdowns();
	}

	private async Task LoadWatchList()
	{
		_clientUsers = await ClientService.GetClientUserSelector(null);
	}

	private async Task OnValidSubmit(EditContext editContext)
	{
		_saving = true;
		// Renders the busy state before the API call is awaited.
		StateHasChanged();

		ApiResponse<CustomerTicketEditModel> response;

		if (IsNew)
		{
			response = await CustomerTicketService.CreateFromEditModel(_ticketModel);
		}
		else
		{
			response = await CustomerTicketService.UpdateFromEditModel(_ticketModel);
		}

		if (response.HttpResponseMessage.IsSuccessStatusCode)
		{
			// Save the ticket files
			foreach (var file in _addedTicketFiles)
			{
				// Files are saved one call at a time, after the ticket, so a newly created
				// ticket's Id is known before they are attached.
				file.TicketId = response.Data?.Id;
				await CustomerTicketService.CreateTicketFile(file);
			}

			await _editOffcanvas.HideAsync();

			await OffcanvasClosed.InvokeAsync(response.Data?.Id);
			MessengerService.AddInformation(IsNew ? "Ticket created successfully." : "Ticket updated successfully.");
		}
		else
		{
			// Server validation results are applied to the edit context, and whatever the helper
			// returns is kept in _additionalErrors.
			_additionalErrors = ApiResponseHelper.ProcessServerValidation<CustomerTicketEditModel>(editContext, response);
			MessengerService.AddError("An error has occurred. Please try again.");
		}

		_saving = false;
	}

	#endregion
	
	/// <summary>
	/// Order matters: the lookups must finish before the watcher default checks _clientUsers, and
	/// LoadDataAsync must replace _ticketModel before the user is added to it.
	/// </summary>
	public async Task AddEditAsync(string? ticketId = null)
	{
		// Reset state
		_saving = false;
		_additionalErrors.Clear();
		_addedTicketFiles.Clear();
		
		// Open Offcanvas
		await _editOffcanvas.ShowAsync();
		
		// Load Selection List Values
		var loadTasks = new[]
		{
			LoadTickeSeverities(),
			LoadTicketStatuses(),
			LoadTicketTypes(),
			LoadProjects(),
			LoadWatchList()
		};
		
		// The five loads run concurrently; each one writes only its own field.
		await Task.WhenAll(loadTasks);
		
		// Load Models
		await LoadDataAsync(ticketId);
		
		// Watch List Defaults
		var authState = await AuthState;
		if (IsNew)
		{
			var userId = authState.User.GetId();
			
			// The user is added only when the watcher selector offers them. The list is created if
			// it is null, and the user is not added twice.
			var watchListContainsUser = _clientUsers.Select(m => m.Value).Contains(userId);

			if (watchListContainsUser)
			{
				_ticketModel.WatcherUserIds ??= new();
				if (!_ticketModel.WatcherUserIds.Contains(userId))
				{
					_ticketModel.WatcherUserIds.Add(userId);
				}
			}
		}
	}

	protected async Task LoadDataAsync(string? ticketId = null)
	{
		IsNew = ticketId == null;

		// If an id is given but the service returns null, a blank active model is used in its
		// place.
		_ticketModel = ticketId != null
			? await CustomerTicketService.GetTicketEditModelByTicketId(ticketId) ?? new CustomerTicketEditModel { IsActive = true }
			: new CustomerTicketEditModel { IsActive = true };

		StateHasChanged();
	}

	public async Task OpenFileUpload()
	{
		await _upload.OpenFileSelectAsync();
	}

	public async void UploadOnSuccess(UploadSuccessEventArgs e)
	{
		if (e.Operation == UploadOperationType.Upload)
		{
			// The upload endpoint's JSON is read case-insensitively; its Id is stored as
			// AzureFileId.
			var result = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText,
				new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

			if (result != null)
			{
				_addedTicketFiles.Add(new TicketFileEditViewModel
				{
					FileName = result.FileName,
					ContentType = result.ContentType,
					FileSizeInBytes = result.FileSizeInBytes,
					OriginalFileName = result.OriginalFileName,
					OriginalFolderName = result.OriginalFolderName,
					Url = result.Url,
					AzureFileId = result.Id
				});

				// Clears the component's file list once the file is recorded in _addedTicketFiles.
				_upload.ClearFiles();
			}
		}

		// Progress and uploading flags reset for every success event, whether or not it was an
		// Upload operation.
		_fileUploadProgressValue = 0;
		_isUploading = false;
		StateHasChanged();
	}

	private async Task UploadOnSelect(UploadSelectEventArgs e)
	{
	}

	public async Task UploadOnUpload(UploadEventArgs e)
	{
		var token = default(String);
		e.RequestHeaders.Add("Authorization", "Bearer " + token);
		// Marks the upload as in progress until UploadOnSuccess or UploadOnError clears it.
		_isUploading = true;
	}

	public async Task UploadOnProgress(UploadProgressEventArgs e)
	{
		// Holds the component's progress value until success or error resets it to 0.
		_fileUploadProgressValue = e.Progress;
	}

	public async Task UploadOnError(UploadErrorEventArgs e)
	{
		_fileUploadProgressValue = 0;
		_isUploading = false;
	}
	
	private async Task CloseModal()
	{
		await _editOffcanvas.HideAsync();
	}

	/// <summary>
	/// Does nothing if the user declines. Otherwise it sets the status whose name is exactly
	/// "Closed", or null if there is none, then updates the ticket, saves the pending files, hides
	/// the panel, notifies the parent and navigates to the customer ticket list.
	/// </summary>
	private async Task SetTicketStatusToClosed()
	{
		var msgBoxReply = await MessageBox.ConfirmAsync("Close Ticket",
			"Are you sure you want to close this ticket?");

		if (msgBoxReply)
		{
			_saving = true;
			_ticketModel.StatusId = _ticketStatuses.FirstOrDefault(x => x.Name == "Closed")?.Id;

			ApiResponse<CustomerTicketEditModel> response = await CustomerTicketService.UpdateFromEditModel(_ticketModel);

			if (response.HttpResponseMessage.IsSuccessStatusCode)
			{
				// Save the ticket files
				foreach (var file in _addedTicketFiles)
				{
					file.TicketId = response.Data?.Id;
					await CustomerTicketService.CreateTicketFile(file);
				}

				await _editOffcanvas.HideAsync();
				
				await OffcanvasClosed.InvokeAsync();
				MessengerService.AddInformation("Ticket updated successfully.");
				
				NavigationManager.NavigateTo("/customer/tickets");
			}
			else
			{
				MessengerService.AddError("An error has occurred. Please try again.");
			}

			_saving = false;
		}
	}
}
