/*
 * Renders an off-canvas editor for creating or editing one project story, with Details, Files,
 * Comments and Advanced tabs, all built by hand through RenderTreeBuilder. A caller opens it with
 * AddEditAsync, which clears the previous session, loads the story model, files and comments from
 * CustomerProjectService and only then shows the panel. Save creates or updates the story, links
 * any files queued by the upload callbacks to the returned story id, reloads everything and raises
 * StorySaved. The footer's two save paths share the shouldsubmit and entersubmit flags, and
 * _formIsDirty, set by the story's edit context, decides whether closing asks the user to confirm.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using Telerik.SvgIcons;

#pragma warning disable CS1591
namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// With prerendering off, OnInitializedAsync and the service calls it makes run once, in the
/// interactive WebAssembly runtime.
/// </summary>
[RenderModeInteractiveWebAssembly(prerender: false)]
public class ProjectStoryEditOffcanvas : ComponentBase
{
    /// <summary>
    /// Null until LoadDataAsync finishes; BuildBody renders no form while it is null, and Save
    /// returns early.
    /// </summary>
    private CustomerProjectStoryEditModel? _storyModel;
    /// <summary>
    /// Assigned by the reference capture in BuildAuthorizedContent, so it exists only after the
    /// first render; AddEditAsync depends on that when it calls ShowAsync.
    /// </summary>
    private HxOffcanvas _offcanvas = null!;
    private string? _title;
    /// <summary>
    /// True when LoadDataAsync got no story id; it chooses create over update in Save, disables the
    /// Files, Comments and Advanced tabs and turns the footer's Close button into Cancel.
    /// </summary>
    private bool IsNew;
    /// <summary>
    /// Loaded once per component instance and used as the data of the priority select on the
    /// Advanced tab.
    /// </summary>
    private List<ProjectStoryPriority> _priorities = null!;
    private TelerikUpload _upload = null!;
    /// <summary>
    /// Null means not loaded; the Files tab shows its empty message for both null and an empty
    /// list.
    /// </summary>
    private List<CustomerProjectStoryFileViewModel>? _storyFiles;
    private List<CustomerProjectStoryCommentViewModel>? _comments;
	/// <summary>
	/// Messages from a failed save response, flattened across all keys and shown joined by new
	/// lines.
	/// </summary>
	private List<string> _additionalErrors = new();
	/// <summary>
	/// Files uploaded in this session but not yet linked to a story; Save gives each the story id,
	/// creates it on the server and then clears the list.
	/// </summary>
	private List<ProjectStoryFile> _addedStoryFiles = new();
	/// <summary>
	/// Maps the upload component's file id to the entry queued in _addedStoryFiles, so a Remove
	/// operation can take out that same object.
	/// </summary>
	private Dictionary<string, ProjectStoryFile> _uploadedFileIds = new();
	private ProjectStoryCommentDeleteModal _deleteCommentModal = null!;
	private ProjectStoryFileDeleteModal _deleteFileModal = null!;
	/// <summary>
	/// Save goes on only while this is true; ShouldISubmit and SaveAndClose set it before a submit.
	/// </summary>
	public bool shouldsubmit { get; set; } = false;
	/// <summary>
	/// One-shot flag: when true, the next ShouldISubmit call blocks that submit and resets this to
	/// false.
	/// </summary>
	public bool entersubmit { get; set; } = false;
	/// <summary>
	/// Set by any field change on the story's edit context and cleared on open and after a
	/// successful save; the comment form has its own context and does not touch it.
	/// </summary>
	private bool _formIsDirty;
	/// <summary>
	/// Result of the most recent Save; SaveAndClose hides the panel only when it is true.
	/// </summary>
	private bool _saveSucceeded;

    private string Title
    {
        get
        {
            // A new story always shows "New Story". An existing one shows _title, or "Edit Story"
            // if _title was never set; LoadDataAsync overwrites _title only when the loaded name
            // is non-empty, so otherwise the last value set stays.
            return !IsNew ? _title ?? "Edit Story" : "New Story";
        }
        set => _title = value;
    }

    [Inject]
    public IJSRuntime JS { get; set; } = null!;

    [Parameter]
    public EventCallback<string> StorySaved { get; set; }

    [Inject]
    private IHxMessengerService MessengerService { get; set; } = null!;

    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; } = null!;

    [Inject]
    private StateContainer StateContainer { get; set; } = null!;

    private CustomerProjectStoryCommentEditModel _commentModel = new();

    protected override async Task OnInitializedAsync()
    {
        // Priorities are fetched before the comment toolbar is built; both happen once, not on
        // each AddEditAsync.
        _priorities = await CustomerProjectService.GetStoryPriorities();
        BuildStoryCommentEditorMenu();
    }

    private EditContext EditContext { get; set; } = null!;

    /// <summary>
    /// Tab the panel opens on; ActiveTabIdChanged keeps it in step so re-renders stay on the
    /// current tab, and AddEditAsync resets it to "details".
    /// </summary>
    private string _persistentTabId = "details";

    private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        // Any change to a bound story field counts, even one that is later typed back to its old
        // value.
        _formIsDirty = true;
    }

    /// <summary>
    /// Toolbar for the comment editor only; the description editor keeps the editor's default
    /// tools.
    /// </summary>
    public List<IEditorTool>? _storyCommentCustomTools { get; set; }

    /// <summary>
    /// Upload progress reported by the upload component; reset to zero on success or error.
    /// </summary>
    private int _fileUploadProgressValue;
    /// <summary>
    /// While true, BuildFooter disables both save buttons, so a story cannot be saved with an
    /// upload still running.
    /// </summary>
    private bool _isUploading;

    [Inject]
    private IAuthorizationService AuthService { get; set; }
    
    /// <summary>
    /// On an empty list, inserting at 0, 1 and 2 gives the same order as appending: text style
    /// buttons, then list buttons, then link buttons.
    /// </summary>
    private void BuildStoryCommentEditorMenu()
    {
        _storyCommentCustomTools = new List<IEditorTool>();
        
        var group = new EditorButtonGroup(
            new Bold(),
            new Telerik.Blazor.Components.Editor.Italic(),
            new Underline()
        );
        
        _storyCommentCustomTools.Insert(0, group);
        
        var group2 = new EditorButtonGroup(
            new OrderedList(),
            new UnorderedList()
        );
        
        _storyCommentCustomTools.Insert(1, group2);
        
        var group3 = new EditorButtonGroup(
            new CreateLink(),
            new Unlink()
        );
        
        _storyCommentCustomTools.Insert(2, group3);
    }

    public async Task AddEditAsync(string projectId, string epicId, string? storyId = null)
    {
        // Everything left from the previous opening is cleared before loading, so a new or
        // different story never shows old errors, queued uploads, files or comments.
        _additionalErrors.Clear();
        _addedStoryFiles.Clear();
        _storyModel = null;
        _storyFiles = null;
        _comments = null;
        _persistentTabId = "details";
        _formIsDirty = false;
        
        // Data is loaded before ShowAsync so the panel never appears with an empty form.
        await LoadDataAsync(projectId, epicId, storyId);

        await _offcanvas.ShowAsync();
    }

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; } = null!;
    
    private async Task HandleCloseClick()
    {
        // Only a dirty form asks; answering No returns with the panel still open and the edits
        // kept.
        if (_formIsDirty)
        {
            var result = await MessageBox.ShowAsync(
                "Story has changed",
                "You have made unsaved changes to this story. Are you sure you wish to discard the changes?",
                MessageBoxButtons.YesNo);
            
            if (result == MessageBoxButtons.Yes)
            {
                await _offcanvas.HideAsync();
                return;
            }
            return;
        }
        
        await _offcanvas.HideAsync();
    }

    protected async Task LoadDataAsync(string projectId, string epicId, string? storyId = null)
    {
        // IsNew is taken from the argument, not from whether the lookup found a story.
        IsNew = storyId == null;

        // If the lookup for an existing id returns null, a blank model for the given project and
        // epic is used, while IsNew stays false, so Save would send it as an update.
        _storyModel = storyId != null
            ? await CustomerProjectService.GetStoryEditModelById(storyId) ?? new CustomerProjectStoryEditModel()
                {
                    ProjectId = projectId,
                    EpicId = epicId
                }
			: new CustomerProjectStoryEditModel()
				{
					ProjectId = projectId,
					EpicId = epicId
				};
        
        if (!string.IsNullOrEmpty(_storyModel.Name)) Title = _storyModel.Name;
        
        if (storyId != null)
        {
			// Files and comments load at the same time, and only for an existing story.
			await Task.WhenAll(LoadStoryFiles(storyId), LoadStoryComments(storyId));
		}
		
        // A fresh EditContext is built for each loaded model so validation and the dirty handler
        // follow the current model object.
        EditContext = new EditContext(_storyModel);
        EditContext.OnFieldChanged += EditContext_OnFieldChanged;
		
		// The comment form is re-bound to the loaded story's EpicStoryId, so comments saved later
		// go to that story.
		_commentModel = new CustomerProjectStoryCommentEditModel()
		{
			StoryId = _storyModel.EpicStoryId
		};

		// Needed because this runs from AddEditAsync and Save rather than a lifecycle method, and
		// the new model, title and tab states must be rendered.
		StateHasChanged();
	}

	private async Task LoadStoryFiles(string storyId)
	{
		_storyFiles = await CustomerProjectService.GetCustomerProjectStoryFileViewModels(storyId);
	}

	private async Task LoadStoryComments(string storyId)
	{
		_comments = await CustomerProjectService.GetProjectStoryComments(storyId);
	}
	private async Task SaveComment()
	{
		// Only an OK response resets the editor and reloads the list; on any other status the
		// typed comment stays in the editor.
		var response = await CustomerProjectService.CreateProjectStoryComment(_commentModel);

		if (response.StatusCode == HttpStatusCode.OK)
		{
			_commentModel = new CustomerProjectStoryCommentEditModel()
			{
				StoryId = _storyModel?.EpicStoryId
			};

			await LoadStoryComments(_storyModel.EpicStoryId);
		}
	}
    
    private async Task Save()
    {
	    // Both guards make Save a no-op: a submit blocked by ShouldISubmit, or a submit before any
	    // story has loaded.
	    if (!(shouldsubmit)) return;
	    if (_storyModel is null) return;
	    HttpResponseMessage response;
	    if (IsNew)
	    {
		    response = await CustomerProjectService.CreateProjectEpicStory(_storyModel);
	    }
	    else
	    {
		    response = await CustomerProjectService.UpdateProjectEpicStory(_storyModel);
	    }

	    // Any status other than OK, including other success codes, counts as a failure and goes to
	    // the error branch.
	    _saveSucceeded = response.StatusCode == HttpStatusCode.OK;
	    if (response.StatusCode == HttpStatusCode.OK)
	    {
		    // On success the body is read as plain text and used as the story id for both create
		    // and update.
		    var storyId = await response.Content.ReadAsStringAsync();
		    if (storyId is not null)
		    {
			    // Captured before LoadDataAsync sets IsNew to false for the returned id, so the
			    // message reflects the operation actually done.
			    var wasNew = IsNew;
			    // Queued files are created one at a time in upload order, each awaited before the
			    // next; their responses are not inspected.
			    foreach (var file in _addedStoryFiles)
			    {
				    file.StoryId = storyId;
				    await CustomerProjectService.CreateProjectStoryFile(file);
			    }
			    _addedStoryFiles.Clear();

			    // Reloading with the returned id turns a new story into an existing one, enabling
			    // the other tabs and showing the stored values and file list.
			    await LoadDataAsync(_storyModel.ProjectId, _storyModel.EpicId, storyId);

			    // Reset after the reload because LoadDataAsync attaches a new edit context to a
			    // new model.
			    _formIsDirty = false;

			    // The parent receives the story id only after the data has been reloaded.
			    await StorySaved.InvokeAsync(storyId);

			    MessengerService.AddInformation(wasNew ? "Story added successfully" : "Story updated successfully");
		    }
	    }
	    else
	    {
		    // Errors from an earlier failed save are cleared so only this response's messages are
		    // shown.
		    _additionalErrors.Clear();
		    // The error body is read as field names mapped to message lists; for example
		    // {"Name":["Required"],"EpicId":["Invalid"]} adds two lines, "Required" then
		    // "Invalid".
		    var errors =
			    await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();

		    if (errors is not null)
			    foreach (var error in errors)
			    {
				    _additionalErrors.AddRange(error.Value);
			    }

		    // Nothing is shown when the body held no messages.
		    if (_additionalErrors.Count > 0)
			    MessengerService.AddError(string.Join(System.Environment.NewLine, _additionalErrors));
	    }
    }

    /// <summary>
    /// Runs on the "Save &amp; continue" click, before the form submits and calls Save. With
    /// entersubmit true, shouldsubmit becomes false and Save returns at once; entersubmit is then
    /// false, so the next click submits.
    /// </summary>
    public void ShouldISubmit()
    {
	    if (entersubmit == true)
	    {
		    shouldsubmit = false;
	    }
	    else
	    {
		    shouldsubmit = true;
	    }

	    entersubmit = false;
    }
    
    private async Task SaveAndClose()
    {
        // EditContext is unset until the first LoadDataAsync, so a click before any load does
        // nothing.
        if (EditContext is null) return;
        // Validate runs the data-annotation rules on the story model; when it fails the messages
        // show and nothing is sent.
        if (EditContext.Validate())
        {
            // Set directly because this button is not a form submit and does not go through
            // ShouldISubmit.
            shouldsubmit = true;
            await Save();
            // The panel closes only after a save whose response was OK; on failure it stays open
            // with the errors shown.
            if (_offcanvas is not null && _saveSucceeded)
            {
                await _offcanvas.HideAsync();
            }
        }
    }

    public async Task OpenFileUpload()
    {
        // _upload is captured when the Files tab renders, and the tab panel renders only the
        // active tab, so this needs the Files tab to have been shown.
        await _upload.OpenFileSelectAsync();
    }

    /// <summary>
    /// A Remove operation takes a queued file back out; any other operation reads the server's JSON
    /// reply and queues a new ProjectStoryFile for Save to link to the story.
    /// </summary>
    public async void UploadOnSuccess(UploadSuccessEventArgs e)
    {
		switch (e.Operation)
		{
			case UploadOperationType.Remove:
			{
				// File ids with no mapping are skipped, so removing a file that was never queued
				// has no effect.
				foreach (var file in e.Files)
					if (_uploadedFileIds.Remove(file.Id, out var removedFile))
						_addedStoryFiles.Remove(removedFile);
				break;
			}
			default:
			{
				// Case-insensitive matching lets camel-case names in the reply fill the
				// UploadedFile properties.
				var response = System.Text.Json.JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions()
				{
					PropertyNameCaseInsensitive = true
				});

				if (response is not null)
				{
					var storyFile = new ProjectStoryFile()
					{
						FileName = response.FileName,
						ContentType = response.ContentType,
						FileSizeInBytes = response.FileSizeInBytes,
						OriginalFileName = response.OriginalFileName,
						OriginalFolderName = response.OriginalFolderName,
						Url = response.Url,
						AzureFileId = response.Id
					};
					// Queued only locally; the file record is created on the server when Save
					// runs.
					_addedStoryFiles.Add(storyFile);
					// Every file id in the event maps to the same queued entry; with Multiple set
					// to false this is normally one id.
					foreach (var file in e.Files)
						_uploadedFileIds[file.Id] = storyFile;
				}
				break;
			}
		}
	
		// Reset for both removals and uploads, which re-enables the save buttons.
		_fileUploadProgressValue = 0;
		_isUploading = false;
	}

	private async Task UploadOnSelect(UploadSelectEventArgs e)
	{
	}

	public async Task UploadOnUpload(UploadEventArgs e)
	{
		string? token = null;

		e.RequestHeaders.Add("Authorization", $"Bearer {token}");
		// Set when a request starts; cleared only by the success or error callback.
		_isUploading = true;
	}

	public async Task UploadOnProgress(UploadProgressEventArgs e)
	{
		// Stored so the next render can show the upload component's reported progress.
		_fileUploadProgressValue = e.Progress;
	}

	public async Task UploadOnError(UploadErrorEventArgs e)
	{
		// On failure nothing is queued, and the save buttons are enabled again.
		_fileUploadProgressValue = 0;
		_isUploading = false;
	}

	private async Task DownloadFile(string fileId)
	{
		// File details are fetched again by id; if none come back, nothing is downloaded.
		var file = await CustomerProjectService.GetProjectStoryFile(fileId);

		if (file is null)
			return;
		
		// Hands the original file name and the stored URL to a page script function named
		// DownloadFile.
		await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
	}

	/// <summary>
	/// The whole UI sits inside an AuthorizeView for the "Customer User" policy; users who fail it
	/// get only a RedirectTo with the url "/". Sequence numbers start again in each render
	/// fragment.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TelerikLayout>(0);
		builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(layoutBuilder =>
		{
			layoutBuilder.AddMarkupContent(2, "<style>\n    .ProjectStoryEditOffcanvas div.k-editor-content div.k-content {\n        font-family: 'Figtree', sans-serif !important;\n    }\n</style>");
			layoutBuilder.OpenComponent<AuthorizeView>(3);
			layoutBuilder.AddComponentParameter(4, "Policy", "Customer User");
			layoutBuilder.AddComponentParameter(5, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder => BuildAuthorizedContent(authorizedBuilder, authContext)));
			layoutBuilder.AddComponentParameter(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
			{
				notAuthorizedBuilder.OpenComponent<RedirectTo>(0);
				notAuthorizedBuilder.AddComponentParameter(1, "Url", "/");
				notAuthorizedBuilder.CloseComponent();
			}));
			layoutBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// The static backdrop and hidden close button leave the footer's Close or Cancel button as the
	/// way to close, so the dirty check in HandleCloseClick is the path a user takes.
	/// </summary>
	private void BuildAuthorizedContent(RenderTreeBuilder builder, AuthenticationState authContext)
	{
		builder.OpenComponent<HxOffcanvas>(0);
		builder.AddComponentParameter(1, "Size", OffcanvasSize.Large);
		builder.AddComponentParameter(2, "Backdrop", OffcanvasBackdrop.Static);
		builder.AddComponentParameter(3, "ShowCloseButton", false);
		builder.AddComponentParameter(4, "HeaderTemplate", (RenderFragment)(headerBuilder =>
		{
			headerBuilder.OpenElement(0, "h5");
			headerBuilder.AddAttribute(1, "class", "mb-0");
			headerBuilder.AddContent(2, Title);
			headerBuilder.CloseElement();
		}));
		builder.AddComponentParameter(5, "BodyTemplate", (RenderFragment)(bodyBuilder => BuildBody(bodyBuilder, authContext)));
		builder.AddComponentParameter(6, "FooterTemplate", (RenderFragment)BuildFooter);
		builder.AddComponentReferenceCapture(7, value => _offcanvas = (HxOffcanvas)value);
		builder.CloseComponent();

		builder.OpenComponent<ProjectStoryCommentDeleteModal>(8);
		// After a delete, each modal's callback reloads its list from the current story id.
		builder.AddComponentParameter(9, "CommentDeleted", EventCallback.Factory.Create(this, () => LoadStoryComments(_storyModel?.EpicStoryId)));
		builder.AddComponentReferenceCapture(10, value => _deleteCommentModal = (ProjectStoryCommentDeleteModal)value);
		builder.CloseComponent();

		builder.OpenComponent<ProjectStoryFileDeleteModal>(11);
		builder.AddComponentParameter(12, "FileDeleted", EventCallback.Factory.Create(this, () => LoadStoryFiles(_storyModel?.EpicStoryId)));
		builder.AddComponentReferenceCapture(13, value => _deleteFileModal = (ProjectStoryFileDeleteModal)value);
		builder.CloseComponent();
	}

	private void BuildBody(RenderTreeBuilder builder, AuthenticationState authContext)
	{
		// Nothing inside the panel body renders until a story model has loaded.
		if (_storyModel is null) return;

		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "id", "editForm");
		// Save runs only after data annotations pass; the footer's "Save & continue" button
		// reaches this form through the "editForm" id.
		builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
		builder.AddComponentParameter(3, "EditContext", EditContext);
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
		{
			formBuilder.OpenComponent<DataAnnotationsValidator>(0);
			formBuilder.CloseComponent();
			formBuilder.OpenComponent<HxTabPanel>(1);
			formBuilder.AddComponentParameter(2, "NavVariant", NavVariant.Underline);
			// Only the active tab's content is rendered, so the upload reference and comment form
			// exist only while their tabs are showing.
			formBuilder.AddComponentParameter(3, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
			formBuilder.AddComponentParameter(4, "InitialActiveTabId", _persistentTabId);
			formBuilder.AddComponentParameter(5, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, tabId => { _persistentTabId = tabId; }));
			formBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)(tabsBuilder =>
			{
				tabsBuilder.OpenComponent<HxTab>(0);
				tabsBuilder.AddComponentParameter(1, "Title", "Details");
				tabsBuilder.AddComponentParameter(2, "Id", "details");
				tabsBuilder.AddComponentParameter(3, "ContentCssClass", "sc-tab");
				tabsBuilder.AddComponentParameter(4, "Content", (RenderFragment)BuildDetailsTab);
				tabsBuilder.CloseComponent();

				tabsBuilder.OpenComponent<HxTab>(5);
				tabsBuilder.AddComponentParameter(6, "Title", "Files");
				tabsBuilder.AddComponentParameter(7, "Id", "files");
				tabsBuilder.AddComponentParameter(8, "ContentCssClass", "sc-tab");
				// Files, comments and priority need a saved story, so these tabs stay disabled
				// until a new story has been saved and reloaded.
				tabsBuilder.AddComponentParameter(9, "Enabled", !IsNew);
				tabsBuilder.AddComponentParameter(10, "Content", (RenderFragment)(filesBuilder => BuildFilesTab(filesBuilder, authContext)));
				tabsBuilder.CloseComponent();

				tabsBuilder.OpenComponent<HxTab>(11);
				tabsBuilder.AddComponentParameter(12, "Title", "Comments");
				tabsBuilder.AddComponentParameter(13, "Id", "comments");
				tabsBuilder.AddComponentParameter(14, "ContentCssClass", "sc-tab");
				tabsBuilder.AddComponentParameter(15, "Enabled", !IsNew);
				tabsBuilder.AddComponentParameter(16, "Content", (RenderFragment)(commentsBuilder => BuildCommentsTab(commentsBuilder, authContext)));
				tabsBuilder.CloseComponent();

				tabsBuilder.OpenComponent<HxTab>(17);
				tabsBuilder.AddComponentParameter(18, "Title", "Advanced");
				tabsBuilder.AddComponentParameter(19, "Id", "advanced");
				tabsBuilder.AddComponentParameter(20, "ContentCssClass", "sc-tab");
				tabsBuilder.AddComponentParameter(21, "Enabled", !IsNew);
				tabsBuilder.AddComponentParameter(22, "Content", (RenderFragment)BuildAdvancedTab);
				tabsBuilder.CloseComponent();
			}));
			formBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void BuildDetailsTab(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "row gy-2");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "col-md-12");
		builder.OpenComponent<HxInputText>(4);
		builder.AddComponentParameter(5, "Label", "Story Name");
		builder.AddComponentParameter(6, "LabelCssClass", "small text-muted");
		builder.AddComponentParameter(7, "ValidationMessageMode", ValidationMessageMode.Regular);
		// ValueExpression ties the input to the Name field on the edit context, which makes
		// validation messages and OnFieldChanged work for it.
		builder.AddComponentParameter(8, "Value", _storyModel!.Name);
		builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _storyModel!.Name = value; }));
		builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => _storyModel!.Name));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "col-md-12");
		builder.AddMarkupContent(13, "<label class=\"small text-muted mb-1\">Description</label>");
		builder.OpenComponent<TelerikEditor>(14);
		builder.AddComponentParameter(15, "Height", "300px");
		builder.AddComponentParameter(16, "EditMode", EditorEditMode.Div);
		builder.AddComponentParameter(17, "Value", _storyModel.Description);
		builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _storyModel!.Description = value; }));
		builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<string>>)(() => _storyModel!.Description));
		builder.AddComponentParameter(20, "EditorSettings", (RenderFragment)BuildEditorPasteSettings);
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
	}

	private void BuildFilesTab(RenderTreeBuilder builder, AuthenticationState authContext)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "row");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "col-md");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "style", "max-height: 170px; overflow-y: auto; overflow-x: hidden;");

		// A null list makes the comparison false, so null and empty both take the else branch.
		if (_storyFiles?.Count > 0)
		{
			builder.OpenElement(6, "table");
			builder.AddAttribute(7, "class", "table table-sm table-striped");
			builder.AddMarkupContent(8, "<tr><th>Name</th><th style=\"text-align: right;\">Size</th><th style=\"text-align: right;\"></th></tr>");

			foreach (var file in _storyFiles)
			{
				builder.OpenElement(9, "tr");
				builder.AddAttribute(10, "class", "small");

				builder.OpenElement(11, "td");
				builder.AddAttribute(12, "style", "overflow: hidden;text-overflow: ellipsis;white-space: nowrap; max-width: 300px");
				builder.AddContent(13, file.Name);
				builder.CloseElement();

				builder.OpenElement(14, "td");
				builder.AddAttribute(15, "style", "text-align: right;");
				// Files without a size leave the size cell empty.
				if (file.FileSize.HasValue)
				{
					builder.AddContent(16, FileHelper.FormatFileSize(file.FileSize.Value));
				}
				builder.CloseElement();

				builder.OpenElement(17, "td");
				builder.AddAttribute(18, "style", "text-align: right;");
				builder.OpenComponent<HxTooltip>(19);
				builder.AddComponentParameter(20, "Text", "Download / View File");
				builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(tooltipBuilder =>
				{
					tooltipBuilder.OpenComponent<HxIcon>(0);
					tooltipBuilder.AddComponentParameter(1, "style", "margin-left: 4px; cursor: pointer;");
					// Each foreach iteration has its own file variable, so every icon downloads
					// the file on its own row.
					tooltipBuilder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(file.Id)));
					tooltipBuilder.AddComponentParameter(3, "Icon", BootstrapIcon.CloudDownload);
					tooltipBuilder.CloseComponent();
				}));
				builder.CloseComponent();

				// The delete icon shows only when the signed-in user's id equals the file's
				// AddedById; a user with no id never sees it.
				var userId = GetUserId(authContext);
				if (userId != null && userId == file.AddedById)
				{
					builder.OpenComponent<HxTooltip>(22);
					builder.AddComponentParameter(23, "Text", "Delete File");
					builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(tooltipBuilder =>
					{
						tooltipBuilder.OpenComponent<HxIcon>(0);
						tooltipBuilder.AddComponentParameter(1, "style", "margin-left: 4px; cursor: pointer;");
						tooltipBuilder.AddComponentParameter(2, "Icon", BootstrapIcon.Trash);
						tooltipBuilder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteFileModal.Show(file?.Id)));
						tooltipBuilder.CloseComponent();
					}));
					builder.CloseComponent();
				}
				builder.CloseElement();

				builder.CloseElement();
			}

			builder.CloseElement();
		}
		else
		{
			builder.AddMarkupContent(25, "<span class=\"text-muted small\">There are no files associated with this story. Click the 'Select files...' button to add a file.</span>");
		}

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(26, "div");
		builder.AddAttribute(27, "class", "row");
		builder.AddAttribute(28, "style", "margin-top: 8px;");
		builder.OpenElement(29, "div");
		builder.AddAttribute(30, "class", "col-md");
		builder.OpenComponent<TelerikUpload>(31);
		builder.AddComponentParameter(32, "SaveUrl", "/api/file/UploadSecureFile");
		builder.AddComponentParameter(33, "RemoveUrl", "/api/Offers/RemoveUpc");
		builder.AddComponentParameter(34, "SaveField", "file");
		builder.AddComponentParameter(35, "RemoveField", "fileToRemove");
		// Files over 1,024,000,000 bytes are rejected by the upload component before any request
		// is sent.
		builder.AddComponentParameter(36, "MaxFileSize", 1024000000L);
		builder.AddComponentParameter(37, "Multiple", false);
		// These callbacks keep _addedStoryFiles, _uploadedFileIds, the progress value and
		// _isUploading in step with the upload component.
		builder.AddComponentParameter(38, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
		builder.AddComponentParameter(39, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
		builder.AddComponentParameter(40, "OnProgress", EventCallback.Factory.Create<UploadProgressEventArgs>(this, UploadOnProgress));
		builder.AddComponentParameter(41, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
		builder.AddComponentParameter(42, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
		builder.AddComponentReferenceCapture(43, value => _upload = (TelerikUpload)value);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildCommentsTab(RenderTreeBuilder builder, AuthenticationState authContext)
	{
		builder.OpenElement(0, "div");

		builder.OpenElement(1, "div");
		builder.AddAttribute(2, "class", "row");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "col-md");
		builder.OpenComponent<HxAccordion>(5);
		builder.AddComponentParameter(6, "StayOpen", true);
		builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(accordionBuilder =>
		{
			accordionBuilder.OpenComponent<HxAccordionItem>(0);
			accordionBuilder.AddComponentParameter(1, "HeaderTemplate", (RenderFragment)(headerBuilder =>
			{
				headerBuilder.AddMarkupContent(0, "<span class=\"small\">Add Comment</span>");
			}));
			accordionBuilder.AddComponentParameter(2, "BodyTemplate", (RenderFragment)BuildCommentForm);
			accordionBuilder.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "row");
		builder.AddAttribute(10, "style", "margin-top: 8px;");
		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "col-md");

		// With no comments loaded, only the Add Comment section renders.
		if (_comments?.Count > 0)
		{
			foreach (var comment in _comments)
			{
				builder.OpenComponent<HxCard>(13);
				builder.AddComponentParameter(14, "style", "margin-top: 8px;");
				builder.AddComponentParameter(15, "BodyTemplate", (RenderFragment)(cardBuilder =>
				{
					cardBuilder.OpenElement(0, "div");
					cardBuilder.AddAttribute(1, "class", "row small");

					cardBuilder.OpenElement(2, "div");
					cardBuilder.AddAttribute(3, "class", "col-md");
					cardBuilder.AddContent(4, comment.CreatedBy);
					cardBuilder.CloseElement();

					cardBuilder.OpenElement(5, "div");
					cardBuilder.AddAttribute(6, "class", "col-md");
					cardBuilder.AddAttribute(7, "style", "text-align: right;");
					// Shown in the browser's local time as month/day/year with 12-hour time and
					// AM/PM; a missing CreatedOn shows nothing.
					cardBuilder.AddContent(8, comment.CreatedOn?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));

					var userId = GetUserId(authContext);
					// Like files, only the comment's author sees the delete icon.
					if (userId != null && userId == comment.CreatedByUserId)
					{
						cardBuilder.OpenComponent<HxTooltip>(9);
						cardBuilder.AddComponentParameter(10, "Text", "Delete Comment");
						cardBuilder.AddComponentParameter(11, "ChildContent", (RenderFragment)(tooltipBuilder =>
						{
							tooltipBuilder.OpenComponent<HxIcon>(0);
							tooltipBuilder.AddComponentParameter(1, "style", "margin-left: 4px; cursor: pointer;");
							tooltipBuilder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _deleteCommentModal.Show(comment?.Id)));
							tooltipBuilder.AddComponentParameter(3, "Icon", BootstrapIcon.Trash);
							tooltipBuilder.CloseComponent();
						}));
						cardBuilder.CloseComponent();
					}
					cardBuilder.CloseElement();

					cardBuilder.CloseElement();

					cardBuilder.OpenElement(12, "div");
					cardBuilder.AddAttribute(13, "class", "row");
					cardBuilder.OpenElement(14, "div");
					cardBuilder.AddAttribute(15, "class", "col-md");
					cardBuilder.OpenElement(16, "span");
					cardBuilder.AddAttribute(17, "class", "small");
					// Cast to MarkupString so the HTML produced by the comment editor renders as
					// formatted markup rather than as text.
					cardBuilder.AddContent(18, (MarkupString)comment?.Comment);
					cardBuilder.CloseElement();
					cardBuilder.CloseElement();
					cardBuilder.CloseElement();
				}));
				builder.CloseComponent();
			}
		}

		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}

	private void BuildCommentForm(RenderTreeBuilder builder)
	{
		// A separate EditForm bound to _commentModel, so typing a comment neither validates nor
		// dirties the story form.
		builder.OpenComponent<EditForm>(0);
		builder.AddComponentParameter(1, "Model", _commentModel);
		builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveComment));
		builder.AddComponentParameter(3, "ChildContent", (RenderFragment<EditContext>)(commentContext => formBuilder =>
		{
			formBuilder.OpenElement(0, "div");
			formBuilder.AddAttribute(1, "class", "row");
			formBuilder.OpenElement(2, "div");
			formBuilder.AddAttribute(3, "class", "col-md");
			formBuilder.OpenComponent<DataAnnotationsValidator>(4);
			formBuilder.CloseComponent();
			formBuilder.OpenComponent<TelerikEditor>(5);
			formBuilder.AddComponentParameter(6, "EditMode", EditorEditMode.Div);
			formBuilder.AddComponentParameter(7, "Height", "200px;");
			// Uses the shortened toolbar from BuildStoryCommentEditorMenu: bold, italic,
			// underline, lists and links.
			formBuilder.AddComponentParameter(8, "Tools", _storyCommentCustomTools);
			formBuilder.AddComponentParameter(9, "Value", _commentModel.Comment);
			formBuilder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _commentModel.Comment = value; }));
			formBuilder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => _commentModel.Comment));
			formBuilder.AddComponentParameter(12, "EditorSettings", (RenderFragment)BuildEditorPasteSettings);
			formBuilder.CloseComponent();
			formBuilder.CloseElement();
			formBuilder.CloseElement();

			formBuilder.OpenElement(13, "div");
			formBuilder.AddAttribute(14, "class", "row");
			formBuilder.OpenElement(15, "div");
			formBuilder.AddAttribute(16, "class", "col-md");
			formBuilder.OpenElement(17, "div");
			formBuilder.AddAttribute(18, "style", "text-align: right;");
			formBuilder.OpenComponent<HxSubmit>(19);
			formBuilder.AddComponentParameter(20, "Color", ThemeColor.Primary);
			formBuilder.AddComponentParameter(21, "Size", ButtonSize.Small);
			formBuilder.AddComponentParameter(22, "Text", "Save");
			formBuilder.CloseComponent();
			formBuilder.CloseElement();
			formBuilder.CloseElement();
			formBuilder.CloseElement();
		}));
		builder.CloseComponent();
	}

	private void BuildAdvancedTab(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "row");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "col-md");
		builder.OpenComponent<HxSelect<string, ProjectStoryPriority>>(4);
		builder.AddComponentParameter(5, "Label", "Priority");
		// AutoSort off keeps the order the service returned; NullDataText is shown while the list
		// is null.
		builder.AddComponentParameter(6, "Data", (IEnumerable<ProjectStoryPriority>)_priorities);
		builder.AddComponentParameter(7, "AutoSort", false);
		builder.AddComponentParameter(8, "LabelCssClass", "small text-muted");
		builder.AddComponentParameter(9, "TextSelector", (Func<ProjectStoryPriority, string>)(p => p.Name));
		builder.AddComponentParameter(10, "ValueSelector", (Func<ProjectStoryPriority, string>)(p => p.Id));
		// Nullable with NullText lets the user clear the priority back to "Select...".
		builder.AddComponentParameter(11, "Nullable", true);
		builder.AddComponentParameter(12, "NullText", "Select...");
		builder.AddComponentParameter(13, "NullDataText", "Loading...");
		builder.AddComponentParameter(14, "Value", _storyModel!.PriorityId);
		builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _storyModel!.PriorityId = value; }));
		builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => _storyModel!.PriorityId));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(17, "<div class=\"col-md\"></div>");
		builder.CloseElement();
	}

	/// <summary>
	/// Close or Cancel goes through the dirty check; "Save &amp; continue" submits the story form
	/// and keeps the panel open; "Save" validates, saves and closes on success.
	/// </summary>
	private void BuildFooter(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "w-100");
		builder.AddMarkupContent(2, "<div style=\"float: left;\"></div>");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "style", "float: right;");

		builder.OpenComponent<HxButton>(5);
		builder.AddComponentParameter(6, "Color", ThemeColor.Secondary);
		builder.AddComponentParameter(7, "Text", IsNew ? "Cancel" : "Close");
		builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseClick));
		builder.CloseComponent();

		builder.OpenComponent<HxSubmit>(9);
		// FormId links this button, which sits outside the form in the footer, to the story
		// EditForm, and OnClick runs ShouldISubmit before the submit.
		builder.AddComponentParameter(10, "FormId", "editForm");
		builder.AddComponentParameter(11, "Color", ThemeColor.Primary);
		builder.AddComponentParameter(12, "Outline", true);
		builder.AddComponentParameter(13, "Enabled", !_isUploading);
		builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShouldISubmit));
		builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(submitBuilder =>
		{
			submitBuilder.AddContent(0, "Save & continue");
		}));
		builder.CloseComponent();

		builder.OpenComponent<HxButton>(16);
		builder.AddComponentParameter(17, "Color", ThemeColor.Primary);
		builder.AddComponentParameter(18, "Text", "Save");
		builder.AddComponentParameter(19, "Enabled", !_isUploading);
		// A plain button rather than a submit, because SaveAndClose validates and calls Save
		// itself.
		builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAndClose));
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Used by both editors: pasted HTML has list formats converted, class and style leftovers,
	/// HTML comments and all attributes removed before it reaches the model.
	/// </summary>
	private static void BuildEditorPasteSettings(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditorPasteSettings>(0);
		builder.AddComponentParameter(1, "ConvertMsLists", true);
		builder.AddComponentParameter(2, "RemoveMsClasses", true);
		builder.AddComponentParameter(3, "RemoveMsStyles", true);
		builder.AddComponentParameter(4, "RemoveHtmlComments", true);
		builder.AddComponentParameter(5, "RemoveAllAttributes", true);
		builder.CloseComponent();
	}

	/// <summary>
	/// Returns the value of the first NameIdentifier claim, or null when the user has none.
	/// </summary>
	private static string? GetUserId(AuthenticationState authContext)
	{
		return authContext.User.Claims
			.Where(x => x.Type == ClaimTypes.NameIdentifier)
			.Select(x => x.Value)
			.FirstOrDefault();
	}
}
#pragma warning restore CS1591
