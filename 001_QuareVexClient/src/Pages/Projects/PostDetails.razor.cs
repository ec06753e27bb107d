/*
 * Shows one discussion post, chosen by the route's postId, as an interactive WebAssembly page.
 * Users can edit its fields, close or reopen it, attach and download files, read its history, and
 * link stories to it; replies to the post are listed beneath. OnInitializedAsync loads the
 * selector lists, then the post, which also sets the permission flags and loads replies, files and
 * events, and then joins a SignalR group for this post so that changes made by other users reload
 * the page. Almost every handler and render method reads the shared _model field. Rendering stays
 * empty until that model has loaded. The render tree is built by hand with fixed sequence numbers,
 * and the footer's submit button reaches the details form only through the shared form id
 * "edit-form".
 */
using System.Linq.Expressions;
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Clients;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// The route segment {postId} binds to the PostId parameter. The nested
/// InteractiveWebAssemblyModeAttribute at the end of the class supplies the render mode, so this
/// page runs in the browser and is not prerendered on the server.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/projects/postdetails/{postId}")]
[InteractiveWebAssemblyMode]
public class PostDetails : ComponentBase, IAsyncDisposable
{
    #region Page State
    /// <summary>
    /// Stays null until LoadPost gets a model from the service. RenderPost draws nothing while it
    /// is null, and most handlers dereference it without a check, so those handlers can only be
    /// reached once the page has rendered a loaded post.
    /// </summary>
    private ProjectPostEditModel _model;
    
    /// <summary>
    /// These hold data for the dropdowns. LoadSelectors fills _projects with the full project list,
    /// and LoadPost or ClientSelected then replace it with the projects of the chosen client.
    /// _clientUsers is filled only once a client is known.
    /// </summary>
    private IEnumerable<DropdownItem> _clients;
    private IEnumerable<DropdownItem> _projects;
    private IEnumerable<DropdownItem> _clientUsers;
    private IEnumerable<DropdownItem> _companyUsers;
    
    /// <summary>
    /// These start as empty lists so that count checks and loops work during the first render,
    /// before the service calls have returned. Each loader replaces its list wholesale.
    /// </summary>
    private List<ProjectPostReplyViewModel> _replies = new ();
    private List<ProjectPostFileViewModel> _files = new ();
    private List<ProjectPostEventViewModel> _events = new();
    
    /// <summary>
    /// Set in LoadPost. Each flag is true when the current user created the post or holds the
    /// matching "any post" permission. They decide whether the form inputs are enabled and whether
    /// the Save, Close and Open buttons appear.
    /// </summary>
    private bool _canEdit;
    private bool _canClose;
    private bool _canOpen;
    /// <summary>
    /// Set by ActiveTabChanged, so the Save button is enabled only while the Details tab, which
    /// holds the form, is active.
    /// </summary>
    private bool _saveEnabled = true;
    /// <summary>
    /// ReadStories rewrites this title with the count of linked stories each time the grid reads
    /// its data.
    /// </summary>
    private string _storiesTabTitle = "Stories";
    
    /// <summary>
    /// Both references are filled by component reference captures in RenderPost. They stay null
    /// until that part has rendered, and the click handlers that open the panels depend on them.
    /// </summary>
    private PostReplyEditOffcanvas _replyEditOffcanvas;
    private StoryboardStoryEditOffcanvas _storyEditOffcanvas;
    
    /// <summary>
    /// Supplied by the authentication provider higher in the tree. LoadPost and the hub callback
    /// read its Result to get the current user.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }
    
    [Parameter]
    public string PostId { get; set; }
    
    /// <summary>
    /// Captured when the Stories tab renders. LoadStories calls Rebind on it, which makes the grid
    /// invoke ReadStories again.
    /// </summary>
    private TelerikGrid<ProjectPowerTableGridViewModel> _storiesGrid;
    
    /// <summary>
    /// Upload state shared by the Telerik upload callbacks and the Files tab. _isUploading shows
    /// the loader overlay, and _fileUploadProgressValue feeds its progress bar on a 0 to 100 scale.
    /// _upload is the hidden upload component whose file picker the Upload File button opens.
    /// </summary>
    private bool _isUploading;
    private int _fileUploadProgressValue;
    private TelerikUpload _upload;
    
    /// <summary>
    /// Created in SetupSignalR and disposed in DisposeAsync. _disposed lets setup skip creating a
    /// connection once the page has already been torn down.
    /// </summary>
    private HubConnection _hubConnection;
    private bool _disposed;
    /// <summary>
    /// True only when a connection exists and its state is Connected, so it is false before setup,
    /// while reconnecting and after disposal.
    /// </summary>
    public bool IsConnected => _hubConnection is { State: HubConnectionState.Connected };
    
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private IJSRuntime JS { get; set; }
    [Inject]
    private UserService UserService { get; set; }
    [Inject]
    private ClientService ClientService { get; set; }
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
    
    #endregion
    #region Page Methods
    /// <summary>
    /// The order matters. The selectors load first so that LoadPost can then replace the generic
    /// project list with the client-specific one. The hub connection is opened last, once the post
    /// is on screen.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadSelectors();
        await LoadPost();
        await SetupSignalR();
    }

    private async Task SetupSignalR()
    {
        // With no route id there is no group to join. If disposal already ran during the earlier
        // awaits, a connection created here would never be disposed, so setup stops.
        if (PostId == null || _disposed)
        {
            return;
        }
        
        // The hub URL is resolved against the app's base address. WithAutomaticReconnect lets the
        // connection retry after a drop, and the handler registered below stays attached across
        // reconnects.
        _hubConnection = new HubConnectionBuilder()
                    .WithUrl(NavigationManager.ToAbsoluteUri("/discussionhub"), options =>
                    {
                        // Each HTTP handler the connection creates is wrapped, so its requests
                        // pass through IncludeRequestCredentialsMessageHandler before the inner
                        // handler.
                        options.HttpMessageHandlerFactory = innerHandler =>
                        {
                            return new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
                        };
                    })
                    .WithAutomaticReconnect()
                    .Build();
        // Runs whenever the hub sends "PostUpdated" to the group this connection joined. The model
        // carries the acting user's id and display name and the kind of change.
        _hubConnection.On<ProjectPostSignalRModel>("PostUpdated", (actionModel) =>
        {
            // if the user is the one that made the change, we don't need to do anything
            if (AuthState.Result.User.GetUserId() == actionModel.UserId)
            {
                return;
            }
            
            // The work is pushed onto Task.Run so the hub callback returns at once. The reload and
            // re-render happen afterwards, outside the callback.
            Task.Run(async () =>
            {
                // Deletions are announced as errors and additions or updates as information. An
                // action with no matching case shows no notice but still falls through to the
                // reload below.
                switch (actionModel.Action)
                {
                    case DiscussionPostSignalRActionEnum.ReplyCreated:
                        MessengerService.AddInformation($"{actionModel.UserDisplayName} has replied to this post");
                        break;
                    
                    case DiscussionPostSignalRActionEnum.ReplyUpdated:
                        MessengerService.AddInformation($"{actionModel.UserDisplayName} has updated a reply to this post");
                        break;
                    
                        
                    case DiscussionPostSignalRActionEnum.ReplyDeleted:
                        MessengerService.AddError($"{actionModel.UserDisplayName} has deleted a reply to this post");
                        break;
                    
                    case DiscussionPostSignalRActionEnum.PostFileAdded:
                        MessengerService.AddInformation($"{actionModel.UserDisplayName} has added a file to this post");
                        break;
                    case DiscussionPostSignalRActionEnum.PostFileDeleted:
                        MessengerService.AddError($"{actionModel.UserDisplayName} has deleted a file from this post");
                        break;
                }
                // The whole post is reloaded, not just the part that changed, so the files,
                // replies, events and permission flags all refresh together.
                await LoadPost();
                // The callback does not run on the renderer's dispatcher, so StateHasChanged is
                // routed through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            });
            
        });
        
        // The connection must be started before any message can be sent on it.
        await _hubConnection.StartAsync();

        if (_hubConnection != null)
        {
            // Joins the hub group named by this post's id, so "PostUpdated" messages arrive only
            // for this post.
            await _hubConnection.SendAsync("AddToGroup", PostId);
        }
    }

    /// <summary>
    /// Fetches the edit model for the route's PostId and, when one comes back, refreshes everything
    /// that depends on it. If the service returns null, the earlier flags and lists are left as
    /// they were and the page keeps rendering nothing.
    /// </summary>
    private async Task LoadPost()
    {
        if (PostId != null)
        {
            _model = await ProjectService.GetProjectPostEditModelById(PostId);
            
            if (_model != null)
            {
                // An existing post that already belongs to a client needs that client's projects
                // and users in the dropdowns. Without them, the saved ProjectId and
                // AssignedClientUserIds would have no matching items to show.
                if(_model?.ClientId != null)
                {
                    _projects = await ProjectService.GetSelectorByClientId(_model.ClientId!);
                    _clientUsers = await ClientService.GetClientUserSelector(_model.ClientId!);
                }
                    
                var user = AuthState.Result.User;
                // Example: if the current user's id equals CreatedById, all three flags are true
                // whatever claims they hold. Another user who holds only the EditAnyPost
                // permission gets _canEdit true, but the Close and Open buttons are hidden.
                _canEdit = user.GetId() == _model.CreatedById || user.HasPermission("Permissions.Discussion.EditAnyPost");
                _canClose = user.GetId() == _model.CreatedById || user.HasPermission("Permissions.Discussion.CloseAnyPost");
                _canOpen = user.GetId() == _model.CreatedById || user.HasPermission("Permissions.Discussion.OpenAnyPost");
                // These three calls run one after another, and each replaces its own list.
                // LoadPostFiles reads _model.Id itself, while the other two are passed the id.
                await LoadReplies(_model.Id);
                await LoadPostFiles();
                await LoadPostEvents(_model.Id);
            }
        }
    }
    
    private async Task LoadReplies(string postId)
    {
        _replies = await ProjectService.GetProjectPostReplyModels(postId);
    }
    
    private async Task LoadPostEvents(string postId)
    {
        _events = await ProjectService.GetProjectPostEvents(postId);
    }

    /// <summary>
    /// Fills the client and company-user dropdowns and the unfiltered project list. These are the
    /// lists used before any client is chosen.
    /// </summary>
    private async Task LoadSelectors()
    {
        _clients = await ClientService.GetSelector();
        _projects = await ProjectService.GetSelector();
        _companyUsers = await UserService.GetObnoliaSelector();
    }

    /// <summary>
    /// Bound to the Client select's ValueChanged, so choosing a client also resets the fields that
    /// depend on it. The model's ClientId changes only through this handler.
    /// </summary>
    private async Task ClientSelected(string clientId)
    {
        // Clearing the nullable select sends null, which is ignored. The previous client, its
        // projects and its assigned users stay in place.
        if (clientId == null)
        {
            return;
        }
        
        // The project and assigned client users belong to the previous client, so they are cleared
        // before the new ClientId is set and the new client's lists are fetched.
        _model.ProjectId = null;
        _model.AssignedClientUserIds = null;
        _model.ClientId = clientId;
        
        _projects = await ProjectService.GetSelectorByClientId(clientId);
        _clientUsers = await ClientService.GetClientUserSelector(clientId);
    }

    /// <summary>
    /// Sends the whole model to the create endpoint when it has no Id, and to the update endpoint
    /// otherwise. Only an HTTP 200 counts as success. After success the post is reloaded through
    /// the route's PostId, so the flags and lists reflect what the server stored.
    /// </summary>
    private async Task SavePost()
    {
        if (_model == null)
        {
            return;
        }
        
        HttpResponseMessage response;
        
        if (_model.Id == null)
        {
            response = await ProjectService.CreateProjectPost(_model);
        }
        else
        {
            response = await ProjectService.UpdateProjectPost(_model);
        }
        
        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Discussion Post Saved Successfully");
            await LoadPost();
        }
        else
        {
            MessengerService.AddError("Failed to save Discussion Post");
        }
    }

    /// <summary>
    /// Needs a post that has been saved already. After the user confirms, it sets the status on the
    /// local model and sends the full model through the same update call that Save uses, so any
    /// unsaved field edits go along with it.
    /// </summary>
    private async Task ClosePost()
    {
        if (_model == null || _model.Id == null)
        {
            return;
        }
        
        // ConfirmAsync returns false when the user cancels, and in that case nothing is changed.
        var result = await MessageBoxService.ConfirmAsync("Are you sure you want to close this post?");
        if (result)
        {
            _model.Status = ProjectPostStatus.Closed;
            var response = await ProjectService.UpdateProjectPost(_model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Closed Successfully");
                await LoadPost();
            }
            else
            {
                MessengerService.AddError("Failed to close Discussion Post");
            }
        }
    }

    /// <summary>
    /// Mirrors ClosePost. A reopened post is given OpenPendingCustomerResponse as its status, and
    /// the full model, including any pending edits, is sent through UpdateProjectPost.
    /// </summary>
    private async Task OpenPost()
    {
        if (_model == null || _model.Id == null)
        {
            return;
        }
        
        var result = await MessageBoxService.ConfirmAsync("Are you sure you want to open this post?");
        if (result)
        {
            // Reopening always sets this one status, whatever open state the post was in before it
            // was closed.
            _model.Status = ProjectPostStatus.OpenPendingCustomerResponse;
            var response = await ProjectService.UpdateProjectPost(_model);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Opened Successfully");
                await LoadPost();
            }
            else
            {
                MessengerService.AddError("Failed to open Discussion Post");
            }
        }
    }

    /// <summary>
    /// After the user confirms, it deletes the reply by id. On success only the replies list is
    /// reloaded, so files, events and permission flags are left as they are.
    /// </summary>
    private async Task DeleteReply(string replyId)
    {
        if (_model.Id == null)
        {
            return;
        }
        
        var result = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this reply?");
        if (result)
        {
            var response = await ProjectService.DeleteProjectPostReply(replyId);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Reply Deleted Successfully");
                await LoadReplies(_model.Id);
            }
            else
            {
                MessengerService.AddError("Failed to delete Discussion Post Reply");
            }
        }
    }

    #region Stories
    /// <summary>
    /// Called by the Stories grid whenever it needs data, including after Rebind. Every story
    /// linked to this post is fetched through a filter on ProjectPostId, and the grid's own request
    /// is then applied in memory by ToDataSourceResultAsync.
    /// </summary>
    private async Task ReadStories(GridReadEventArgs args)
    {
        // filter the data for the provided args - paging, sorting, filtering
        var data = await (await ProjectService.GetProjectPowerTableGridModels(
            new ProjectPowerTableFilterModel
            {
                ProjectPostId = _model?.Id
            })).ToDataSourceResultAsync(args.Request);
            
        // set the total number of records (used by pager); if there are filter or group descriptors, the filtered count is used as total by default
        args.Data = data.Data;
        args.Total = data.Total;
        // Example: with seven linked stories the tab reads "Stories (7)". The new title appears on
        // the next render of the tabs.
        _storiesTabTitle = $"Stories ({data.Total})";
    }
    /// <summary>
    /// Unlinks a story from this post by loading its edit model, clearing ProjectPostId and saving
    /// it. The grid is rebound even when the story was not found, so a row that is already gone
    /// disappears.
    /// </summary>
    private async Task RemoveAttachedStory(string storyId)
    {
        var story = await ProjectService.GetStoryEditModelById(storyId);
        if (story != null)
        {
            story.ProjectPostId = null;
            await ProjectService.UpdateProjectStory(story);
        }
        await LoadStories();
    }

    /// <summary>
    /// Rebind makes the grid call ReadStories again, which also refreshes the tab title. The story
    /// panel's saved and deleted callbacks use this method too.
    /// </summary>
    private async Task LoadStories()
    {
        _storiesGrid.Rebind();
        StateHasChanged();
    }

    #endregion
    
    #region Events
    /// <summary>
    /// The tab panel reports the id of the newly active tab. Only "details" holds the form, so Save
    /// is enabled only there.
    /// </summary>
    private async Task ActiveTabChanged(string tabId)
    {
        _saveEnabled = tabId == "details";
    }
    #endregion
    #region Files
    /// <summary>
    /// Opens the browser file picker of the hidden TelerikUpload. _upload is set only after the
    /// Files tab has rendered the component.
    /// </summary>
    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }
    
    /// <summary>
    /// Replaces the file list with the files stored for the current post id.
    /// </summary>
    private async Task LoadPostFiles()
    {
        _files = await ProjectService.GetProjectPostFileViewModels(_model.Id);
    }
    
    /// <summary>
    /// Runs after the upload component has posted a file to SaveUrl. The server's JSON response
    /// describes the stored file, and a ProjectPostFile record is then created to link that file to
    /// this post. The file list is reloaded whether or not the record was created.
    /// </summary>
    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            // Case-insensitive matching lets camelCase JSON property names map onto the model's
            // PascalCase properties.
            var model = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true
            });
            
            if (model != null)
            {
                // The id returned for the stored file is kept as AzureFileId, while ProjectPostId
                // ties the record to the post that is open.
                var file = new ProjectPostFile
                {
                    FileName = model.FileName,
                    ContentType = model.ContentType,
                    FileSizeInBytes = model.FileSizeInBytes,
                    OriginalFileName = model.OriginalFileName,
                    OriginalFolderName = model.OriginalFolderName,
                    Url = model.Url,
                    ProjectPostId = _model.Id,
                    AzureFileId = model.Id
                };
                
                var response = await ProjectService.CreateProjectPostFile(file);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    MessengerService.AddInformation("File uploaded successfully");
                }
                else
                {
                    MessengerService.AddError("Failed to upload file");
                }
                await LoadPostFiles();
            }
        }
        
        // The loader is reset after every success event, including operations other than Upload,
        // so the overlay never stays up once the component reports success.
        _isUploading = false;
        _fileUploadProgressValue = 0;
    }
    
    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    /// <summary>
    /// Runs just before the component sends the file. It adds an Authorization header built from
    /// token and raises the loader flag.
    /// </summary>
    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string token = null;
        
        e.RequestHeaders.Add("Authorization", "Bearer " + token);

        // Shows the loader overlay and its progress bar in the Files tab until the success or
        // error handler clears it.
        _isUploading = true;
    }
    
    /// <summary>
    /// The progress value is a percentage, matching the progress bar's Max of 100.
    /// </summary>
    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        _fileUploadProgressValue = e.Progress;
    }
    
    /// <summary>
    /// Clears the overlay and progress so a failed upload leaves the Files tab usable. No message
    /// is shown to the user.
    /// </summary>
    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }
    
    /// <summary>
    /// Looks up the stored file record and hands its original name and URL to the JavaScript
    /// function "DownloadFile" through JS interop. An unknown id returns without doing anything.
    /// </summary>
    private async Task DownloadFile(string fileId)
    {
        var file = await ProjectService.GetProjectPostFile(fileId);
        if (file == null)
        {
            return;
        }
        
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }
    
    /// <summary>
    /// Same as DownloadFile, but it reads the file record from the reply files rather than the post
    /// files.
    /// </summary>
    private async Task DownloadReplyFile(string fileId)
    {
        var file = await ProjectService.GetProjectPostReplyFile(fileId);
        if (file == null)
        {
            return;
        }
        
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }
    
    /// <summary>
    /// After the user confirms, it deletes the post file by id and reloads the file list on
    /// success. Cancelling or a failure leaves the list unchanged.
    /// </summary>
    private async Task DeletePostFile(string fileId)
    {
        var result = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this file?");
        if (result)
        {
            var response = await ProjectService.DeleteProjectPostFile(fileId);
            if (response.StatusCode == HttpStatusCode.OK)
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
    #endregion

    /// <summary>
    /// _disposed is set before the awaited dispose, so a SetupSignalR still pending at the time
    /// skips creating a connection.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _disposed = true;
        if (_hubConnection != null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
    #endregion

    #region Rendering
    /// <summary>
    /// Wraps the page in AuthorizeView with the "Company User" policy. Users who meet it get
    /// RenderPost, and everyone else gets RedirectToLogin. Sequence numbers such as 564 and 565 are
    /// fixed constants that the renderer uses to diff trees. They must not be computed at run time
    /// or reused for a different element, though gaps between them are fine.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(2);
            layout.AddComponentParameter(3, "Policy", "Company User");
            layout.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content => RenderPost(content, authContext)));
            layout.AddAttribute(564, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => content =>
            {
                content.OpenComponent<RedirectToLogin>(565);
                content.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the page body: a breadcrumb, warning alerts for internal and closed posts, a card
    /// holding the tabbed details with the action footer, a card of replies, and the two edit
    /// panels. It returns nothing until _model has loaded.
    /// </summary>
    private void RenderPost(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        if (_model == null)
        {
            return;
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(9);
        builder.AddComponentParameter(10, "Divider", ">");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(crumbs =>
        {
            crumbs.OpenComponent<HxBreadcrumbItem>(12);
            crumbs.AddComponentParameter(13, "Href", "/projects/posts");
            crumbs.AddComponentParameter(14, "Text", "Discussion");
            crumbs.CloseComponent();
            crumbs.AddMarkupContent(15, " ");
            crumbs.OpenComponent<HxBreadcrumbItem>(16);
            crumbs.AddComponentParameter(17, "Text", $"#{_model.PostNumber} - {_model.Title}");
            crumbs.AddComponentParameter(18, "Active", true);
            crumbs.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The internal warning follows the model's IsInternal flag as held on this page, so
        // toggling the switch shows or hides it before the post is saved.
        if (_model.IsInternal)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-md");
            builder.OpenComponent<HxAlert>(23);
            builder.AddComponentParameter(24, "Color", ThemeColor.Warning);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(alert =>
            {
                alert.AddMarkupContent(26, "This post is internal and will not be visible to clients.");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        if (_model.Status == ProjectPostStatus.Closed)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-md");
            builder.OpenComponent<HxAlert>(31);
            builder.AddComponentParameter(32, "Color", ThemeColor.Danger);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(alert =>
            {
                alert.OpenElement(34, "div");
                alert.AddAttribute(35, "class", "d-flex w-100 justify-content-between");
                alert.AddMarkupContent(36, "<span>This post is closed</span> ");
                alert.OpenElement(37, "div");
                // The Open button appears only on a saved post that is closed, and only for users
                // with _canOpen. For anyone else the alert shows just the text.
                if (_model.Id != null && _model.Status == ProjectPostStatus.Closed && _canOpen)
                {
                    alert.OpenComponent<HxButton>(38);
                    alert.AddComponentParameter(39, "Color", (ThemeColor?)ThemeColor.Danger);
                    alert.AddComponentParameter(40, "Outline", (bool?)true);
                    alert.AddComponentParameter(41, "Icon", (IconBase)BootstrapIcon.DoorOpen);
                    alert.AddComponentParameter(42, "Text", " Open");
                    alert.AddComponentParameter(43, "style", "margin-left: 8px;");
                    alert.AddComponentParameter(44, "Size", (ButtonSize?)ButtonSize.Small);
                    alert.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPost));
                    alert.CloseComponent();
                }
                alert.CloseElement();
                alert.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "row mb-2");
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "col-md");

        builder.OpenComponent<HxCard>(50);
        builder.AddComponentParameter(51, "style", "margin-top: 20px;");
        builder.AddAttribute(52, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(53, "div");
            header.AddAttribute(54, "class", "d-flex w-100 justify-content-between");
            header.OpenElement(55, "span");
            header.AddAttribute(56, "class", "small text-muted");
            header.AddContent(57, _model.CreatedByName);
            header.CloseElement();
            header.AddMarkupContent(58, " ");
            header.OpenElement(59, "span");
            header.AddAttribute(60, "class", "small text-muted");
            // The stored creation time is UTC and is shown in the browser's local time. .Value
            // requires the loaded model to have a creation date.
            var created = _model.DateCreatedUtc.Value.ToLocalTime();
            header.AddContent(61, created.ToShortDateString() + " - " + created.ToShortTimeString());
            header.CloseElement();
            header.CloseElement();
        }));
        // The body and footer are method groups cast to RenderFragment, so each re-render calls
        // RenderTabs and RenderPostFooter against the current model.
        builder.AddAttribute(62, "BodyTemplate", (RenderFragment)RenderTabs);
        builder.AddAttribute(428, "FooterTemplate", (RenderFragment)RenderPostFooter);
        builder.CloseComponent();

        builder.AddMarkupContent(457, " ");

        builder.OpenComponent<HxCard>(458);
        builder.AddAttribute(459, "HeaderTemplate", (RenderFragment)RenderRepliesHeader);
        // authContext comes from the AuthorizeView. RenderReply uses it to decide who may edit or
        // delete each reply.
        builder.AddAttribute(479, "BodyTemplate", (RenderFragment)(body => RenderReplies(body, authContext)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(555, " ");
        builder.OpenComponent<PostReplyEditOffcanvas>(556);
        // After the reply panel saves, only the replies list is reloaded, for the current post id.
        builder.AddComponentParameter(557, "OnSave", EventCallback.Factory.Create(this, () => LoadReplies(_model.Id)));
        // The reference capture fills _replyEditOffcanvas, which the Add Reply and edit icons then
        // use to open the panel.
        builder.AddComponentReferenceCapture(558, value => _replyEditOffcanvas = (PostReplyEditOffcanvas)value);
        builder.CloseComponent();
        builder.AddMarkupContent(559, " ");
        builder.OpenComponent<StoryboardStoryEditOffcanvas>(560);
        // Both the saved and deleted callbacks rebind the Stories grid, so the linked list and the
        // tab count stay current.
        builder.AddComponentParameter(561, "StorySaved", EventCallback.Factory.Create<ProjectStoryEditModel>(this, LoadStories));
        builder.AddComponentParameter(562, "StoryDeleted", EventCallback.Factory.Create<string>(this, LoadStories));
        builder.AddComponentReferenceCapture(563, value => _storyEditOffcanvas = (StoryboardStoryEditOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Details is the initial tab. The Files, History and Stories tabs are disabled until the post
    /// has an Id, because their data is keyed by that Id.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxTabPanel>(63);
        builder.AddComponentParameter(64, "InitialActiveTabId", "details");
        builder.AddComponentParameter(65, "NavVariant", NavVariant.Underline);
        builder.AddComponentParameter(66, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, ActiveTabChanged));
        builder.AddAttribute(67, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<HxTab>(68);
            tabs.AddComponentParameter(69, "Title", "Details");
            tabs.AddComponentParameter(70, "Id", "details");
            tabs.AddAttribute(71, "Content", (RenderFragment)RenderDetailsTab);
            tabs.CloseComponent();
            tabs.AddMarkupContent(226, " ");

            tabs.OpenComponent<HxTab>(227);
            // Example: three files give "Files (3)", while a null or empty list gives "Files (0)".
            tabs.AddComponentParameter(228, "Title", _files != null && _files.Count > 0 ? $"Files ({_files.Count})" : "Files (0)");
            tabs.AddComponentParameter(229, "Id", "files");
            tabs.AddComponentParameter(230, "Enabled", (bool?)(_model.Id != null));
            tabs.AddAttribute(231, "Content", (RenderFragment)RenderFilesTab);
            tabs.CloseComponent();
            tabs.AddMarkupContent(317, " ");

            tabs.OpenComponent<HxTab>(318);
            tabs.AddComponentParameter(319, "Title", "History");
            tabs.AddComponentParameter(320, "Id", "history");
            tabs.AddComponentParameter(321, "Enabled", (bool?)(_model.Id != null));
            tabs.AddAttribute(322, "Content", (RenderFragment)RenderHistoryTab);
            tabs.CloseComponent();
            tabs.AddMarkupContent(341, " ");

            tabs.OpenComponent<HxTab>(342);
            tabs.AddComponentParameter(343, "Title", _storiesTabTitle);
            tabs.AddComponentParameter(344, "Id", "stories");
            tabs.AddComponentParameter(345, "Enabled", (bool?)(_model.Id != null));
            tabs.AddAttribute(346, "Content", (RenderFragment)RenderStoriesTab);
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The form's id "edit-form" is what the footer's HxSubmit targets through FormId, since the
    /// submit button is rendered outside this form. A valid submit calls SavePost.
    /// </summary>
    private void RenderDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "style", "margin-top: 20px; height: 540px;");
        builder.OpenComponent<EditForm>(74);
        builder.AddComponentParameter(75, "Model", _model);
        builder.AddComponentParameter(76, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SavePost));
        builder.AddComponentParameter(77, "id", "edit-form");
        // The EditContext argument is not used, and the form body is always RenderDetailsForm.
        builder.AddAttribute(78, "ChildContent", (RenderFragment<EditContext>)(context => RenderDetailsForm));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out a wide column holding the title and body, and a narrow column holding the client,
    /// project, assigned users and notification switches. Every input is bound through the Value,
    /// ValueChanged and ValueExpression trio, and the expression tells the form's validation which
    /// model field the input represents.
    /// </summary>
    private void RenderDetailsForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "row mb-2");

        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "col-md-8");
        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "row mb-3");
        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "col-md");
        builder.OpenComponent<HxInputText>(87);
        builder.AddComponentParameter(88, "Label", "Title");
        builder.AddComponentParameter(89, "LabelCssClass", "small text-muted");
        builder.AddComponentParameter(90, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(91, "Value", _model.Title);
        builder.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Title = value));
        builder.AddComponentParameter(93, "ValueExpression", (Expression<Func<string>>)(() => _model.Title));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(94, " ");
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "row mb-3");
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "col-md");
        builder.AddMarkupContent(99, "<label class=\"small text-muted\">Body</label>");
        // Users who can edit get a rich text editor. Everyone else sees the stored body inserted
        // as raw markup in a scrolling card of the same height.
        if (_canEdit)
        {
            builder.OpenComponent<TelerikEditor>(100);
            builder.AddComponentParameter(101, "Enabled", _canEdit);
            builder.AddComponentParameter(102, "EditMode", EditorEditMode.Div);
            builder.AddComponentParameter(103, "Height", "400px");
            builder.AddComponentParameter(104, "Value", _model.Body);
            builder.AddComponentParameter(105, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Body = value));
            builder.AddComponentParameter(106, "ValueExpression", (Expression<Func<string>>)(() => _model.Body));
            // Paste settings that convert Office lists, drop Office classes, styles and HTML
            // comments, and remove every attribute from pasted content.
            builder.AddAttribute(107, "EditorSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<EditorPasteSettings>(108);
                settings.AddComponentParameter(109, "ConvertMsLists", true);
                settings.AddComponentParameter(110, "RemoveMsClasses", true);
                settings.AddComponentParameter(111, "RemoveMsStyles", true);
                settings.AddComponentParameter(112, "RemoveHtmlComments", true);
                settings.AddComponentParameter(113, "RemoveAllAttributes", true);
                settings.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxCard>(114);
            builder.AddAttribute(115, "BodyTemplate", (RenderFragment)(card =>
            {
                card.OpenElement(116, "div");
                card.AddAttribute(117, "style", "height: 400px; overflow-y: auto;");
                card.AddContent(118, (MarkupString)_model.Body);
                card.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(119, " ");

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "col-md-4");

        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "row mb-3");
        builder.OpenElement(124, "div");
        builder.AddAttribute(125, "class", "col-md");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(126);
        builder.AddComponentParameter(127, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(128, "Label", "Client");
        builder.AddComponentParameter(129, "Data", _clients);
        builder.AddComponentParameter(130, "AutoSort", false);
        builder.AddComponentParameter(131, "Value", _model.ClientId);
        builder.AddComponentParameter(132, "ValueExpression", (Expression<Func<string>>)(() => _model.ClientId));
        // ValueChanged goes through ClientSelected rather than a plain assignment, so choosing a
        // client also resets the project and client users and reloads their lists.
        builder.AddComponentParameter(133, "ValueChanged", EventCallback.Factory.Create<string>(this, ClientSelected));
        builder.AddComponentParameter(134, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(135, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(136, "Nullable", (bool?)true);
        builder.AddComponentParameter(137, "NullText", "Select...");
        builder.AddComponentParameter(138, "NullDataText", "Loading...");
        builder.AddComponentParameter(139, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(140, " ");

        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "row mb-3");
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "col-md");
        builder.OpenComponent<HxSelect<string, DropdownItem>>(145);
        builder.AddComponentParameter(146, "Label", "Project");
        builder.AddComponentParameter(147, "Data", _projects);
        builder.AddComponentParameter(148, "AutoSort", false);
        builder.AddComponentParameter(149, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(150, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(151, "Nullable", (bool?)true);
        // Until a client is chosen, the empty option points the user to the Client select, and the
        // select stays disabled.
        builder.AddComponentParameter(152, "NullText", _model.ClientId == null ? "<-- Select a client" : "Select...");
        builder.AddComponentParameter(153, "NullDataText", "Loading...");
        builder.AddComponentParameter(154, "LabelCssClass", "small text-muted");
        builder.AddComponentParameter(155, "Enabled", (bool?)(_canEdit && _model.ClientId != null));
        builder.AddComponentParameter(156, "Value", _model.ProjectId);
        builder.AddComponentParameter(157, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.ProjectId = value));
        builder.AddComponentParameter(158, "ValueExpression", (Expression<Func<string>>)(() => _model.ProjectId));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(159, " ");

        builder.OpenElement(160, "div");
        builder.AddAttribute(161, "class", "row mb-3");
        builder.OpenElement(162, "div");
        builder.AddAttribute(163, "class", "col-md");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(164);
        builder.AddComponentParameter(165, "Data", _clientUsers);
        builder.AddComponentParameter(166, "AutoSort", false);
        builder.AddComponentParameter(167, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(168, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(169, "EmptyText", "Select users...");
        // Client users depend on the chosen client, so this list stays disabled until ClientId is
        // set, just like Project.
        builder.AddComponentParameter(170, "Enabled", (bool?)(_canEdit && _model.ClientId != null));
        builder.AddComponentParameter(171, "NullDataText", "Select a client...");
        builder.AddComponentParameter(172, "Label", "Assigned Client Users");
        builder.AddComponentParameter(173, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(174, "Value", _model.AssignedClientUserIds);
        builder.AddComponentParameter(175, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.AssignedClientUserIds = value));
        builder.AddComponentParameter(176, "ValueExpression", (Expression<Func<List<string>>>)(() => _model.AssignedClientUserIds));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(177, " ");

        builder.OpenElement(178, "div");
        builder.AddAttribute(179, "class", "row mb-3");
        builder.OpenElement(180, "div");
        builder.AddAttribute(181, "class", "col-md");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(182);
        builder.AddComponentParameter(183, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(184, "Data", _companyUsers);
        builder.AddComponentParameter(185, "AutoSort", false);
        builder.AddComponentParameter(186, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(187, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(188, "EmptyText", "Select users...");
        builder.AddComponentParameter(189, "NullDataText", "Select...");
        builder.AddComponentParameter(190, "Label", "Assigned Company Users");
        builder.AddComponentParameter(191, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(192, "Value", _model.AssignedCompanyUserIds);
        builder.AddComponentParameter(193, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.AssignedCompanyUserIds = value));
        builder.AddComponentParameter(194, "ValueExpression", (Expression<Func<List<string>>>)(() => _model.AssignedCompanyUserIds));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(195, " ");

        builder.OpenElement(196, "div");
        builder.AddAttribute(197, "class", "row mb-3");
        builder.OpenElement(198, "div");
        builder.AddAttribute(199, "class", "col-md");

        builder.OpenElement(200, "div");
        // The three switches write straight to boolean flags on the model, and those values are
        // sent on the next Save.
        builder.OpenComponent<HxSwitch>(201);
        builder.AddComponentParameter(202, "Text", "Internal Post");
        builder.AddComponentParameter(203, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(204, "TextCssClass", "small text-muted");
        builder.AddComponentParameter(205, "Value", _model.IsInternal);
        builder.AddComponentParameter(206, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.IsInternal = value));
        builder.AddComponentParameter(207, "ValueExpression", (Expression<Func<bool>>)(() => _model.IsInternal));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(208, " ");

        builder.OpenElement(209, "div");
        builder.OpenComponent<HxSwitch>(210);
        builder.AddComponentParameter(211, "Text", "Slack Company Users");
        builder.AddComponentParameter(212, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(213, "TextCssClass", "small text-muted");
        builder.AddComponentParameter(214, "Value", _model.SlackCompanyUsers);
        builder.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.SlackCompanyUsers = value));
        builder.AddComponentParameter(216, "ValueExpression", (Expression<Func<bool>>)(() => _model.SlackCompanyUsers));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(217, " ");

        builder.OpenElement(218, "div");
        builder.OpenComponent<HxSwitch>(219);
        builder.AddComponentParameter(220, "Text", "Email Client Users");
        builder.AddComponentParameter(221, "Enabled", (bool?)_canEdit);
        builder.AddComponentParameter(222, "TextCssClass", "small text-muted");
        builder.AddComponentParameter(223, "Value", _model.EmailClientUsers);
        builder.AddComponentParameter(224, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.EmailClientUsers = value));
        builder.AddComponentParameter(225, "ValueExpression", (Expression<Func<bool>>)(() => _model.EmailClientUsers));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows a loader overlay while an upload runs, a button that opens the hidden upload picker,
    /// and a table of attached files. The hidden TelerikUpload drives the upload callbacks.
    /// </summary>
    private void RenderFilesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLoaderContainer>(232);
        builder.AddComponentParameter(233, "Visible", _isUploading);
        builder.AddAttribute(234, "Template", (RenderFragment)(loader =>
        {
            loader.OpenComponent<TelerikLoader>(235);
            loader.CloseComponent();
            loader.AddMarkupContent(236, " ");
            loader.OpenElement(237, "div");
            loader.AddMarkupContent(238, "<span>Uploading file...</span> ");
            loader.OpenComponent<TelerikProgressBar>(239);
            loader.AddComponentParameter(240, "Value", (double)_fileUploadProgressValue);
            loader.AddComponentParameter(241, "Max", 100d);
            loader.AddComponentParameter(242, "AriaLabel", "Upload Progress");
            loader.CloseComponent();
            loader.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(243, " ");

        builder.OpenElement(244, "div");
        builder.AddAttribute(245, "style", "margin-top: 20px; height: 540px;");
        builder.OpenElement(246, "div");
        builder.AddAttribute(247, "style", "text-align: right;");
        builder.OpenComponent<HxButton>(248);
        builder.AddComponentParameter(249, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddComponentParameter(250, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddComponentParameter(251, "Text", "Upload File");
        builder.AddComponentParameter(252, "Icon", (IconBase)BootstrapIcon.CloudUpload);
        builder.AddComponentParameter(253, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenFileUpload));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(254, " ");

        builder.OpenElement(255, "div");
        builder.AddAttribute(256, "class", "row mb-2");
        builder.AddAttribute(257, "style", "margin-top: 10px;");
        builder.OpenElement(258, "div");
        builder.AddAttribute(259, "class", "col-md");
        // A null or empty list shows the "No Files Attached" placeholder instead of an empty
        // table.
        if (_files == null || _files.Count == 0)
        {
            builder.AddMarkupContent(260, "<div class=\"w-100\" style=\"text-align: center;\"><h1 class=\"display-3 text-muted\">No Files Attached</h1></div>");
        }
        else
        {
            builder.OpenElement(261, "table");
            builder.AddAttribute(262, "class", "table table-striped");
            builder.AddMarkupContent(263, "<thead><tr><th>File Name</th><th>Size</th><th>Uploaded By</th><th>Uploaded On</th><th></th></tr></thead>");
            builder.OpenElement(264, "tbody");
            foreach (var file in _files)
            {
                builder.OpenElement(265, "tr");
                builder.OpenElement(266, "td");
                builder.OpenElement(267, "div");
                builder.AddAttribute(268, "class", "hover-link");
                builder.AddAttribute(269, "style", "cursor: pointer;");
                // Each foreach iteration has its own file variable, so every row's click handler
                // downloads that row's file.
                builder.AddAttribute(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(file.Id)));
                builder.AddContent(271, file.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(272, " ");
                builder.OpenElement(273, "td");
                // FileSize.Value and CreatedDate.Value below expect every file record to carry
                // both values.
                builder.AddContent(274, FileHelper.FormatFileSize(file.FileSize.Value));
                builder.CloseElement();
                builder.AddMarkupContent(275, " ");
                builder.OpenElement(276, "td");
                builder.AddContent(277, file.AddedByName);
                builder.CloseElement();
                builder.AddMarkupContent(278, " ");
                builder.OpenElement(279, "td");
                var uploaded = file.CreatedDate.Value.ToLocalTime();
                builder.AddContent(280, uploaded.ToShortDateString());
                builder.AddContent(281, " - ");
                builder.AddContent(282, uploaded.ToShortTimeString());
                builder.CloseElement();
                builder.AddMarkupContent(283, " ");
                builder.OpenElement(284, "td");
                builder.OpenComponent<HxTooltip>(285);
                builder.AddComponentParameter(286, "Text", "View / Download this file");
                builder.AddAttribute(287, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxIcon>(288);
                    tooltip.AddComponentParameter(289, "Icon", (IconBase)BootstrapIcon.CloudDownload);
                    tooltip.AddComponentParameter(290, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(file.Id)));
                    tooltip.AddComponentParameter(291, "style", "margin-left: 8px; cursor: pointer;");
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
                // The delete icon appears only for users who can edit the post. Viewing and
                // downloading are open to everyone who can see the tab.
                if (_canEdit)
                {
                    builder.OpenComponent<HxTooltip>(292);
                    builder.AddComponentParameter(293, "Text", "Delete this file");
                    builder.AddAttribute(294, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(295);
                        tooltip.AddComponentParameter(296, "Icon", (IconBase)BootstrapIcon.Trash);
                        tooltip.AddComponentParameter(297, "CssClass", "text-danger");
                        tooltip.AddComponentParameter(298, "style", "margin-left: 8px; cursor: pointer;");
                        tooltip.AddComponentParameter(299, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePostFile(file.Id)));
                        tooltip.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(300, " ");

        // The upload component is kept in a hidden div. It is opened only through OpenFileUpload
        // and reports back through the five callbacks below.
        builder.OpenElement(301, "div");
        builder.AddAttribute(302, "style", "display: none;");
        builder.OpenComponent<TelerikUpload>(303);
        builder.AddComponentParameter(304, "SaveUrl", "/api/file/UploadSecureFile");
        builder.AddComponentParameter(305, "RemoveUrl", "/api/Offers/RemoveUpc");
        builder.AddComponentParameter(306, "SaveField", "file");
        builder.AddComponentParameter(307, "RemoveField", "fileToRemove");
        // The limit is 1,024,000,000 bytes, roughly 0.95 GiB per file. Multiple is false, so each
        // selection takes one file.
        builder.AddComponentParameter(308, "MaxFileSize", (long?)1024000000L);
        builder.AddComponentParameter(309, "Multiple", false);
        builder.AddComponentParameter(310, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
        builder.AddComponentParameter(311, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
        builder.AddComponentParameter(312, "OnProgress", EventCallback.Factory.Create<UploadProgressEventArgs>(this, UploadOnProgress));
        builder.AddComponentParameter(313, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
        builder.AddComponentParameter(314, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
        builder.AddComponentParameter(315, "Class", "");
        // Fills _upload, which OpenFileUpload needs before it can open the picker.
        builder.AddComponentReferenceCapture(316, value => _upload = (TelerikUpload)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists post events as date, time, action and user, in the order the service returned them. A
    /// null list leaves the container empty.
    /// </summary>
    private void RenderHistoryTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(323, "div");
        builder.AddAttribute(324, "style", "margin-top: 20px; height: 540px; overflow-y: auto;");
        if (_events != null)
        {
            builder.OpenElement(325, "table");
            builder.AddAttribute(326, "class", "table table-striped");
            builder.AddMarkupContent(327, "<thead><tr><th>Date</th><th>Time</th><th>Action</th><th>By</th></tr></thead>");
            builder.OpenElement(328, "tbody");
            foreach (var postEvent in _events)
            {
                // DateCreatedUtc is converted to browser local time once, and the result is used
                // for both the date cell and the time cell.
                var occurred = postEvent.DateCreatedUtc.ToLocalTime();
                builder.OpenElement(329, "tr");
                builder.OpenElement(330, "td");
                builder.AddContent(331, occurred.ToShortDateString());
                builder.CloseElement();
                builder.AddMarkupContent(332, " ");
                builder.OpenElement(333, "td");
                builder.AddContent(334, occurred.ToShortTimeString());
                builder.CloseElement();
                builder.AddMarkupContent(335, " ");
                builder.OpenElement(336, "td");
                builder.AddContent(337, postEvent.EventType);
                builder.CloseElement();
                builder.AddMarkupContent(338, " ");
                builder.OpenElement(339, "td");
                builder.AddContent(340, postEvent.SourceUserName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Offers a Create Story button and a grid of the stories linked to this post. The grid gets
    /// its rows through OnRead, so its contents change only when ReadStories runs, on first load
    /// and on each Rebind.
    /// </summary>
    private void RenderStoriesTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(347, "div");
        builder.AddAttribute(348, "style", "text-align: right;");
        builder.OpenComponent<HxButton>(349);
        builder.AddComponentParameter(350, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddComponentParameter(351, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddComponentParameter(352, "Text", " Create Story");
        builder.AddComponentParameter(353, "Icon", (IconBase)BootstrapIcon.Book);
        // The story panel takes positional arguments. For a new story it is given the post's
        // project, its numbered title, its body and its id, so the story starts out linked to this
        // post.
        builder.AddComponentParameter(354, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
            () => _storyEditOffcanvas.AddEditAsync(null, null, null, null, null, null, null, _model.ProjectId, _model.TitleWithPostNumber, _model.Body, _model.Id)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(355, " ");

        builder.OpenElement(356, "div");
        builder.AddAttribute(357, "style", "margin-top: 10px; height: 540px; overflow-y: auto;");
        builder.OpenComponent<TelerikGrid<ProjectPowerTableGridViewModel>>(358);
        builder.AddComponentParameter(359, "Class", "grid-selectable");
        builder.AddComponentParameter(360, "Sortable", false);
        builder.AddComponentParameter(361, "Pageable", false);
        builder.AddComponentParameter(362, "Groupable", false);
        builder.AddComponentParameter(363, "PageSize", 25);
        builder.AddComponentParameter(364, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadStories));
        builder.AddComponentParameter(365, "Reorderable", false);
        builder.AddComponentParameter(366, "SelectionMode", GridSelectionMode.Single);
        builder.AddComponentParameter(367, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, async args =>
        {
            // Clicking a row opens the existing story, found by StoryId, for editing. The post id
            // is passed along as well.
            await _storyEditOffcanvas.AddEditAsync(null, ((ProjectPowerTableGridViewModel)args.Item).StoryId, null, null, null, null, null, null, null, null, _model.Id);
        }));
        builder.AddComponentParameter(368, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(369, "GridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(370);
            columns.AddComponentParameter(371, "Title", "Title");
            columns.AddAttribute(372, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(373, "div");
                cell.AddAttribute(374, "class", "custom-ellipsis");
                cell.AddContent(375, (context as ProjectPowerTableGridViewModel)?.StoryName);
                cell.CloseElement();
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(376, " ");

            columns.OpenComponent<GridColumn>(377);
            columns.AddComponentParameter(378, "Title", "Status");
            columns.AddComponentParameter(379, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
            columns.AddComponentParameter(380, "Width", "140px");
            columns.AddComponentParameter(381, "HeaderClass", "sc-head-center");
            columns.AddAttribute(382, "Template", (RenderFragment<object>)(context => cell => RenderStoryStatus(cell, context as ProjectPowerTableGridViewModel)));
            columns.CloseComponent();
            columns.AddMarkupContent(414, " ");

            columns.OpenComponent<GridColumn>(415);
            columns.AddComponentParameter(416, "Width", "50px");
            columns.AddAttribute(417, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenComponent<HxTooltip>(418);
                cell.AddComponentParameter(419, "Text", "Remove Link");
                cell.AddAttribute(420, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenElement(421, "div");
                    // Stopping propagation here keeps a click on the remove icon from also
                    // triggering the row click, which would open the story editor.
                    tooltip.AddEventStopPropagationAttribute(422, "onclick", true);
                    tooltip.OpenComponent<HxIcon>(423);
                    tooltip.AddComponentParameter(424, "Icon", (IconBase)BootstrapIcon.XLg);
                    tooltip.AddComponentParameter(425, "style", "cursor: pointer");
                    // Removes the link through RemoveAttachedStory, which saves the story without
                    // a post and rebinds the grid.
                    tooltip.AddComponentParameter(426, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        _ => RemoveAttachedStory((context as ProjectPowerTableGridViewModel).StoryId)));
                    tooltip.CloseComponent();
                    tooltip.CloseElement();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(427, value => _storiesGrid = (TelerikGrid<ProjectPowerTableGridViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Five fixed status ids each map to a theme color and are drawn as a full-width pill badge.
    /// Any other id, or a null story, falls back to the plain status name.
    /// </summary>
    private static void RenderStoryStatus(RenderTreeBuilder builder, ProjectPowerTableGridViewModel story)
    {
        ThemeColor? color = story?.StatusId switch
        {
            "71bebeca-09d4-4743-aa7c-ed87447049d0" => ThemeColor.Success,
            "82aa2c4f-c759-4716-9c67-937c77626095" => ThemeColor.Danger,
            "be850e74-3993-4922-b0cc-818481aa80f8" => ThemeColor.Primary,
            "29a4be04-c982-4017-a2c5-88c7bb6bd039" => ThemeColor.Secondary,
            "47502339-cbfb-48e3-8aa5-7fb7a6957799" => ThemeColor.Warning,
            _ => null
        };

        // An unknown status gets no badge, just the status name as text.
        if (color == null)
        {
            builder.AddContent(413, story?.StatusName);
            return;
        }

        builder.OpenComponent<HxBadge>(383);
        builder.AddComponentParameter(384, "Type", (BadgeType?)BadgeType.RoundedPill);
        builder.AddComponentParameter(385, "CssClass", "w-100");
        builder.AddComponentParameter(386, "Color", color);
        builder.AddAttribute(387, "ChildContent", (RenderFragment)(badge => badge.AddContent(388, story?.StatusName)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The footer's buttons depend on state. Mark As Closed appears on a saved, open post for users
    /// with _canClose. Save appears only for users with _canEdit, and on a closed post it is shown
    /// disabled with a tooltip explaining why.
    /// </summary>
    private void RenderPostFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(429, "div");
        builder.AddAttribute(430, "style", "text-align: right;");
        builder.OpenElement(431, "div");
        // An unsaved post has no Id to close, so the button is hidden until the first save.
        if (_model.Id != null && _model.Status != ProjectPostStatus.Closed && _canClose)
        {
            builder.OpenComponent<HxButton>(432);
            builder.AddComponentParameter(433, "Color", (ThemeColor?)ThemeColor.Danger);
            builder.AddComponentParameter(434, "Icon", (IconBase)BootstrapIcon.DoorClosed);
            builder.AddComponentParameter(435, "Text", " Mark As Closed");
            builder.AddComponentParameter(436, "style", "margin-left: 8px;");
            builder.AddComponentParameter(437, "Size", (ButtonSize?)ButtonSize.Small);
            builder.AddComponentParameter(438, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePost));
            builder.CloseComponent();
        }
        if (_canEdit)
        {
            if (_model.Status != ProjectPostStatus.Closed)
            {
                builder.OpenComponent<HxSubmit>(439);
                builder.AddComponentParameter(440, "Color", (ThemeColor?)ThemeColor.Primary);
                builder.AddComponentParameter(441, "Icon", (IconBase)BootstrapIcon.Floppy);
                builder.AddComponentParameter(442, "Text", " Save");
                builder.AddComponentParameter(443, "style", "margin-left: 8px;");
                builder.AddComponentParameter(444, "Size", (ButtonSize?)ButtonSize.Small);
                // Save also depends on the active tab through _saveEnabled, so it is disabled
                // while the Files, History or Stories tab is showing.
                builder.AddComponentParameter(445, "Enabled", (bool?)_saveEnabled);
                // This submit sits outside the EditForm, and FormId ties it to the form with id
                // "edit-form". Clicking it runs validation and then SavePost.
                builder.AddComponentParameter(446, "FormId", "edit-form");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<HxTooltip>(447);
                builder.AddComponentParameter(448, "Text", "Closed posts cannot be saved");
                builder.AddAttribute(449, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<HxSubmit>(450);
                    tooltip.AddComponentParameter(451, "Color", (ThemeColor?)ThemeColor.Primary);
                    tooltip.AddComponentParameter(452, "Icon", (IconBase)BootstrapIcon.Floppy);
                    tooltip.AddComponentParameter(453, "Text", " Save");
                    tooltip.AddComponentParameter(454, "style", "margin-left: 8px;");
                    tooltip.AddComponentParameter(455, "Size", (ButtonSize?)ButtonSize.Small);
                    tooltip.AddComponentParameter(456, "Enabled", (bool?)false);
                    tooltip.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the reply count and an Add Reply button. The button opens the reply panel with no
    /// reply id and this post's id, which starts a new reply. On a closed post the button is drawn
    /// disabled inside an explanatory tooltip instead.
    /// </summary>
    private void RenderRepliesHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(460, "div");
        builder.AddAttribute(461, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(462, "span");
        builder.AddContent(463, $"Replies ({_replies.Count})");
        builder.CloseElement();
        builder.AddMarkupContent(464, " ");
        builder.OpenElement(465, "div");
        if (_model.Status != ProjectPostStatus.Closed)
        {
            builder.OpenComponent<HxButton>(466);
            builder.AddComponentParameter(467, "Size", (ButtonSize?)ButtonSize.Small);
            builder.AddComponentParameter(468, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddComponentParameter(469, "Text", "Add Reply");
            builder.AddComponentParameter(470, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _replyEditOffcanvas.Show(null, _model.Id)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(471);
            builder.AddComponentParameter(472, "Text", "You cannot reply to a closed post");
            builder.AddAttribute(473, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxButton>(474);
                tooltip.AddComponentParameter(475, "Size", (ButtonSize?)ButtonSize.Small);
                tooltip.AddComponentParameter(476, "Color", (ThemeColor?)ThemeColor.Primary);
                tooltip.AddComponentParameter(477, "Text", "Add Reply");
                tooltip.AddComponentParameter(478, "Enabled", (bool?)false);
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A post with no replies shows a single info alert. Otherwise each reply gets its own card,
    /// drawn by RenderReply with the same authentication state.
    /// </summary>
    private void RenderReplies(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        if (_replies.Count == 0)
        {
            builder.OpenComponent<HxAlert>(480);
            builder.AddComponentParameter(481, "Color", ThemeColor.Info);
            builder.AddAttribute(482, "ChildContent", (RenderFragment)(alert => alert.AddContent(483, "No Replies Yet")));
            builder.CloseComponent();
            return;
        }

        foreach (var reply in _replies)
        {
            builder.OpenComponent<HxCard>(484);
            builder.AddAttribute(485, "BodyTemplate", (RenderFragment)(card => RenderReply(card, reply, authContext)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Draws the author, the local creation time and the body as raw markup. When the reply has
    /// files, a toggle opens a collapsible table of them, and the reply's own author gets delete
    /// and edit icons while the post is open.
    /// </summary>
    private void RenderReply(RenderTreeBuilder builder, ProjectPostReplyViewModel reply, AuthenticationState authContext)
    {
        builder.OpenElement(486, "div");
        builder.OpenElement(487, "div");
        builder.AddAttribute(488, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(489, "span");
        builder.AddAttribute(490, "class", "small text-muted");
        builder.AddContent(491, reply.CreatedByName);
        builder.CloseElement();
        builder.AddMarkupContent(492, " ");
        builder.OpenElement(493, "span");
        builder.AddAttribute(494, "class", "small text-muted");
        var created = reply.DateCreatedUtc.ToLocalTime();
        builder.AddContent(495, created.ToShortDateString() + " - " + created.ToShortTimeString());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(496, " ");
        builder.OpenElement(497, "div");
        builder.AddContent(498, (MarkupString)reply.Body);
        builder.CloseElement();

        // The null-conditional comparison is false when Files is null, so a reply without a file
        // list shows no toggle.
        if (reply.Files?.Count > 0)
        {
            builder.OpenComponent<HxCollapseToggleElement>(499);
            builder.AddComponentParameter(500, "ElementName", "div");
            // The toggle and the collapse panel are paired by the id "filesCollapse-" plus the
            // reply id, which keeps each reply's file list separate.
            builder.AddComponentParameter(501, "CollapseTarget", "#filesCollapse-" + reply.Id);
            builder.AddComponentParameter(502, "role", "button");
            builder.AddAttribute(503, "ChildContent", (RenderFragment)(toggle =>
            {
                toggle.OpenElement(504, "div");
                toggle.OpenComponent<HxIcon>(505);
                toggle.AddComponentParameter(506, "Icon", (IconBase)BootstrapIcon.Paperclip);
                toggle.CloseComponent();
                toggle.AddMarkupContent(507, " ");
                toggle.OpenElement(508, "span");
                toggle.AddAttribute(509, "style", "text-decoration: underline; cursor: pointer;");
                toggle.AddAttribute(510, "class", "small text-muted");
                toggle.AddContent(511, $"View {reply.Files.Count} Attached Files");
                toggle.CloseElement();
                toggle.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(512, " ");
            builder.OpenComponent<HxCollapse>(513);
            builder.AddComponentParameter(514, "Id", "filesCollapse-" + reply.Id);
            builder.AddAttribute(515, "ChildContent", (RenderFragment)(collapse =>
            {
                collapse.OpenElement(516, "div");
                collapse.AddAttribute(517, "style", "border-left: 3px solid #fcba03; margin-left: 12px; margin-top: 10px; max-width: 600px;");
                collapse.OpenElement(518, "table");
                collapse.AddAttribute(519, "class", "table small");
                collapse.AddMarkupContent(520, "<thead><tr><th>File Name</th><th>Size</th><th></th></tr></thead>");
                collapse.OpenElement(521, "tbody");
                // Each download icon captures its own file from the loop, and DownloadReplyFile
                // looks that id up among the reply files.
                foreach (var file in reply.Files)
                {
                    collapse.OpenElement(522, "tr");
                    collapse.OpenElement(523, "td");
                    collapse.AddContent(524, file.Name);
                    collapse.CloseElement();
                    collapse.AddMarkupContent(525, " ");
                    collapse.OpenElement(526, "td");
                    collapse.AddContent(527, FileHelper.FormatFileSize(file.FileSize.Value));
                    collapse.CloseElement();
                    collapse.AddMarkupContent(528, " ");
                    collapse.OpenElement(529, "td");
                    collapse.OpenComponent<HxTooltip>(530);
                    collapse.AddComponentParameter(531, "Text", "View / Download this file");
                    collapse.AddAttribute(532, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<HxIcon>(533);
                        tooltip.AddComponentParameter(534, "Icon", (IconBase)BootstrapIcon.CloudDownload);
                        tooltip.AddComponentParameter(535, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadReplyFile(file.Id)));
                        tooltip.AddComponentParameter(536, "style", "margin-left: 8px; cursor: pointer;");
                        tooltip.CloseComponent();
                    }));
                    collapse.CloseComponent();
                    collapse.CloseElement();
                    collapse.CloseElement();
                }
                collapse.CloseElement();
                collapse.CloseElement();
                collapse.CloseElement();
            }));
            builder.CloseComponent();
        }

        // Only the author of a reply can edit or delete it here, and only while the post is open.
        // No edit or delete permission is checked for replies.
        if (authContext.User.GetId() == reply.CreatedById && _model.Status != ProjectPostStatus.Closed)
        {
            builder.OpenElement(537, "div");
            builder.AddAttribute(538, "style", "text-align: right;");
            builder.OpenComponent<HxTooltip>(539);
            builder.AddComponentParameter(540, "Text", "Delete this reply");
            builder.AddAttribute(541, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxIcon>(542);
                tooltip.AddComponentParameter(543, "Icon", (IconBase)BootstrapIcon.Trash);
                tooltip.AddComponentParameter(544, "CssClass", "text-danger");
                tooltip.AddComponentParameter(545, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteReply(reply.Id)));
                tooltip.AddComponentParameter(546, "style", "margin-left: 8px; cursor: pointer;");
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(547, " ");
            builder.OpenComponent<HxTooltip>(548);
            builder.AddComponentParameter(549, "Text", "Edit this reply");
            builder.AddAttribute(550, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<HxIcon>(551);
                tooltip.AddComponentParameter(552, "Icon", (IconBase)BootstrapIcon.Pencil);
                tooltip.AddComponentParameter(553, "style", "margin-left: 8px; cursor: pointer;");
                // Passing the reply id with no post id opens the panel on that existing reply for
                // editing.
                tooltip.AddComponentParameter(554, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _replyEditOffcanvas.Show(reply.Id, null)));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
    #endregion

    /// <summary>
    /// Supplies this page's render mode. The false argument turns off prerendering, so the
    /// component first renders in the browser after WebAssembly starts, and a new mode instance is
    /// returned on each read.
    /// </summary>
    private sealed class InteractiveWebAssemblyModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
