/*
 * Shows one discussion post to a customer user, lets its author or a user with the edit-any-post
 * permission change its fields and attach files, and lists its replies with their files.
 * OnInitializedAsync loads the dropdown data, then the post, which in turn loads the replies and
 * files and sets _canEdit. It then opens a SignalR connection that joins the post's group. A
 * "PostUpdated" message from another user shows a notice, reruns LoadPost and re-renders. The
 * markup is built by hand in BuildRenderTree and its helper builders, which read the shared fields
 * (_model, _replies, _files and the flags), so each loader only has to replace a field to change
 * the next render. Uploads go through a hidden TelerikUpload whose callbacks drive the progress
 * state and then register the file against the post.
 */
using Agilx.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Mindscape.Raygun4Net;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using QuareVex.Client.Extensions;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Customers.Projects;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Projects;
using System.Linq.Expressions;
using System.Security.Claims;
using QuareVex.Shared.Entities;
using System.Text.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using ButtonSize = Havit.Blazor.Components.Web.Bootstrap.ButtonSize;
using ThemeColor = Havit.Blazor.Components.Web.Bootstrap.ThemeColor;

namespace QuareVex.Client.Pages.Customer.Projects;

/// <summary>
/// The {postId} segment binds to the PostId parameter, because Blazor matches route values to
/// parameters by name without regard to case.
/// </summary>
[Route("/customer/projects/postdetails/{postId}")]
[Layout(typeof(Client.Layouts.MainLayout))]
[PostDetails.NoPrerenderWebAssemblyRenderMode]
public class PostDetails : ComponentBase, IAsyncDisposable
{

    #region Properties & Declarations

    /// <summary>
    /// Null until LoadPost gets a model back, and BuildPostContent renders nothing while it is
    /// null. A model whose Id is null is treated as a new post: SavePost creates it instead of
    /// updating it, and the Files tab stays disabled.
    /// </summary>
    private CustomerProjectPostEditModel _model;

    private IEnumerable<DropdownItem> _clients;
    /// <summary>
    /// Filled by LoadSelectors and filled again on every LoadPost. It feeds the Project select.
    /// </summary>
    private IEnumerable<DropdownItem> _projects;
    /// <summary>
    /// Loaded once by LoadSelectors. It feeds the Assigned Client Users multi-select, which shows
    /// its NullDataText while this is still null.
    /// </summary>
    private IEnumerable<DropdownItem> _clientUsers;
    private IEnumerable<DropdownItem> _companyUsers;

    /// <summary>
    /// Stays false until LoadPost computes it. It gates the input fields, editor versus read-only
    /// body, the upload button, file delete icons and the Save footer, so everything renders
    /// read-only until the post has loaded.
    /// </summary>
    private bool _canEdit = false;

    /// <summary>
    /// Starts empty rather than null so that the "Replies (n)" header and BuildReplies can render
    /// before the first load. LoadReplies replaces the whole list each time.
    /// </summary>
    private List<ProjectPostReplyViewModel> _replies = [];
    /// <summary>
    /// Set by the component reference capture in BuildPostContent. It is null until that component
    /// has rendered, so Show is only called from click handlers that exist after rendering.
    /// </summary>
    private CustomerPostReplyEditOffcanvas _replyEditOffcanvas;

    /// <summary>
    /// Created only in SetupSignalR, and only when PostId is set and the page is not disposed, so
    /// IsConnected and DisposeAsync both allow for null.
    /// </summary>
    private HubConnection _hubConnection;
    /// <summary>
    /// Set by DisposeAsync and checked at the top of SetupSignalR, so a connection is not built for
    /// a page that has already been torn down.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Replaced wholesale by LoadPostFiles. It drives the Files tab title count and the file table
    /// rows.
    /// </summary>
    private List<ProjectPostFileViewModel> _files = [];

    /// <summary>
    /// True from UploadOnUpload until UploadOnSuccess or UploadOnError resets it. It controls
    /// whether the loader overlay in the Files tab is visible.
    /// </summary>
    private bool _isUploading = false;
    /// <summary>
    /// The latest percentage from UploadOnProgress, drawn against a Max of 100, and reset to 0 when
    /// an upload ends.
    /// </summary>
    private int _fileUploadProgressValue = 0;
    /// <summary>
    /// Starts true to match the tab panel's InitialActiveTabId of "details". ActiveTabChanged then
    /// keeps it true only while that tab is active.
    /// </summary>
    private bool _saveEnabled = true;

    /// <summary>
    /// Captured reference to the hidden upload control in the Files tab. OpenFileUpload needs it to
    /// be set, which happens once that tab has rendered.
    /// </summary>
    private TelerikUpload _upload;

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; }

    [Inject]
    private ClientService ClientService { get; set; }

    [Inject]
    private CustomerProjectService CustomerProjectService { get; set; }
    [Inject]
    private IHxMessageBoxService MessageBoxService { get; set; }
    [Inject]
    private IHxMessengerService MessengerService { get; set; }
    [Inject]
    private StateContainer StateContainer { get; set; }

    /// <summary>
    /// Read through .Result in LoadPost and in the hub handler to get the current user for
    /// ownership checks.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }
    [Inject]
    private IAuthorizationService AuthService { get; set; }
    /// <summary>
    /// Comes from the route. LoadPost and SetupSignalR both do nothing while it is null.
    /// </summary>
    [Parameter]
    public string? PostId { get; set; }

    /// <summary>
    /// Because of the null-conditional, this is false both before SetupSignalR creates the
    /// connection and while the connection is not in the Connected state.
    /// </summary>
    public bool IsConnected =>
        _hubConnection?.State == HubConnectionState.Connected;

    #endregion

    #region Base Methods

    /// <summary>
    /// Called when the component is first initialized, load the data for the post
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // Each step is awaited in turn. Blazor renders once when the first await yields, so at
        // least one render happens with _model still null, which BuildPostContent handles by
        // rendering nothing.
        await LoadSelectors();
        // Needs PostId and fills _model, _canEdit, _replies and _files before the hub starts, so
        // later hub reloads always replace data that already exists.
        await LoadPost();

        // Runs last, after the post has loaded.
        await SetupSignalR();
    }

    /// <summary>
    /// Sets up the SignalR connection
    /// </summary>
    /// <returns></returns>
    private async Task SetupSignalR()
    {
        // With no post there is no group to join. After disposal a new connection would never be
        // disposed, because DisposeAsync has already run.
        if (PostId == null || _disposed) return;

        // The hub URL is resolved against the app's base address, so the relative "/discussionhub"
        // path works wherever the app is hosted.
        _hubConnection = new HubConnectionBuilder()
        .WithUrl(NavigationManager.ToAbsoluteUri("/discussionhub"), options =>
        {
            // Every HTTP request the connection makes passes through
            // IncludeRequestCredentialsMessageHandler, with the default handler kept as its inner
            // handler.
            options.HttpMessageHandlerFactory = innerHandler => new IncludeRequestCredentialsMessageHandler
            {
                InnerHandler = innerHandler
            };
        })
        .WithAutomaticReconnect()
        .Build();


        // The handler runs outside Blazor's synchronization context. That is why the closing
        // StateHasChanged goes through InvokeAsync and not a direct call.
        _hubConnection.On<ProjectPostSignalRModel>("PostUpdated", actionModel =>
        {
            // Checking to see if the user ID matches the user ID of the action, if so, we don't need to do anything
            if(AuthState.Result.User.GetUserId() == actionModel.UserId) return;

            // And now just give us a private thread to work on so we don't block the UI thread
            Task.Run(async () =>
            {
                // Deletions are shown as errors and the rest as information. An action not listed
                // shows no notice, but it still falls through to the reload below.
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

                // Run the reload data code here
                await LoadPost();

                // Let it be known that we are done with the model
                await InvokeAsync(StateHasChanged);
            });
        });

        // StartAsync must complete before any SendAsync. If it fails, the exception propagates out
        // of OnInitializedAsync.
        await _hubConnection.StartAsync();

        // Join that SignalR group for the post, so we can recieve updates
        if (_hubConnection is not null)
        {
            // Calls the hub's "AddToGroup" method with the post id, so this connection receives
            // "PostUpdated" messages sent to that post's group.
            await _hubConnection.SendAsync("AddToGroup", PostId);
        }
    }

    /// <summary>
    /// Called when the tab is changed, only allows saving while the Details
    /// tab is active
    /// </summary>
    /// <param name="tabId"></param>
    /// <returns></returns>
    private async Task ActiveTabChanged(string tabId)
    {
        // Only the id "details", which matches the Details tab's Id in BuildPostTabs, enables
        // Save. For example, switching to "files" sets this to false and disables the footer's
        // submit button.
        _saveEnabled = (tabId == "details");
    }

    #endregion

    #region Data Methods

    /// <summary>
    /// Loads the post data
    /// </summary>
    private async Task LoadPost()
    {
        // With no PostId the current fields are left as they are and nothing is fetched.
        if(PostId != null)
        {
            // Fetches the model by the route id. If the result is null, replies, files and
            // _canEdit keep their previous values and the page renders nothing.
            _model = await CustomerProjectService.GetProjectPostEditModelById(PostId);

            if (_model is not null)
            {
                // Refreshes the project list on every reload, including the reloads triggered by
                // the hub.
                _projects = await CustomerProjectService.GetClientProjectsDropdowns();

                var user = AuthState.Result.User;

                var userId = user.GetId();

                // Example: the signed-in user's id equals _model.CreatedById, so the result is
                // true. Any other user gets edit rights only when HasPermission reports
                // "Permissions.Discussion.EditAnyPost".
                _canEdit = (userId == _model.CreatedById || user.HasPermission("Permissions.Discussion.EditAnyPost"));

                // Replies and files are loaded only after the null check, because both rely on the
                // model's Id. LoadPostFiles reads _model.Id directly.
                await LoadReplies(_model.Id);
                await LoadPostFiles();
            }
        }
    }

    /// <summary>
    /// Loads the replies for the post
    /// </summary>
    /// <param name="postId"></param>
    /// <returns></returns>
    private async Task LoadReplies(string postId)
    {
        // Overwrites the list, so BuildReplies and the header count reflect only what the service
        // returned on this call.
        _replies = await CustomerProjectService.GetProjectPostReplyModels(postId);
    }

    /// <summary>
    /// Loads the models for the selectors
    /// </summary>
    /// <returns></returns>
    private async Task LoadSelectors()
    {
        // Also fetched by LoadPost. This first call fills the select before the post arrives.
        _projects = await CustomerProjectService.GetClientProjectsDropdowns();

        // The only place the client user list is loaded. It is not refreshed by LoadPost or by hub
        // updates.
        _clientUsers = await ClientService.GetClientUserSelector();
    }

    #endregion

    #region Action Methods

    /// <summary>
    /// Saves the post
    /// </summary>
    /// <returns></returns>
    private async Task SavePost()
    {
        // Wired to EditForm.OnValidSubmit, so it runs only after validation passes. The null check
        // covers a model that has not loaded.
        if (_model == null) return;

        HttpResponseMessage response;

        // A null Id means the post has never been stored, so it is created. Otherwise the existing
        // post is updated.
        if (_model.Id == null)
        {
            response = await CustomerProjectService.CreateProjectPost(_model);
        }
        else
        {
            response = await CustomerProjectService.UpdateProjectPost(_model);
        }

        // Only a status of exactly 200 counts as success. Any other code, 201 and 204 included,
        // takes the failure branch.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Discussion Post Saved Successfully");
            // Reloads everything through PostId, so the form, replies and files show what the
            // server now holds.
            await LoadPost();
        }
        else
        {
            MessengerService.AddError("Failed to save Discussion Post");
        }
    }

    /// <summary>
    /// Deletes the reply
    /// </summary>
    /// <param name="replyId"></param>
    /// <returns></returns>
    private async Task DeleteReply(string replyId)
    {
        // Replies belong to a stored post, so there is nothing to delete without a post Id.
        if (_model.Id == null) return;

        // If the user declines, nothing is sent and nothing is reloaded.
        var confirmation = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this reply?");

        if (confirmation)
        {
            var response = await CustomerProjectService.DeleteProjectPostReply(replyId);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("Discussion Post Reply Deleted Successfully");
                // Reloads only the replies. The post fields and files are not affected by deleting
                // a reply.
                await LoadReplies(_model.Id);
            }
            else
            {
                MessengerService.AddError("Failed to delete Discussion Post Reply");
            }
        }
    }

    #endregion

    #region File Methods
    /// <summary>
    /// Opens the browser's file picker through the hidden TelerikUpload. The rest of the upload
    /// flow continues in the OnUpload, OnProgress, OnSuccess and OnError handlers.
    /// </summary>
    public async Task OpenFileUpload()
    {
        await _upload.OpenFileSelectAsync();
    }

    /// <summary>
    /// Loads the post files - grabs basic data so it can display file names without
    /// having to grab the entire file
    /// </summary>
    /// <returns></returns>
    private async Task LoadPostFiles()
    {
        // Fetches only the file metadata shown in the table. DownloadFile fetches the full record
        // when one is clicked.
        _files = await CustomerProjectService.GetProjectPostFileViewModels(_model.Id);
    }

    #region Files (Uploads)

    /// <summary>
    /// Telerik raises OnSuccess for both upload and remove operations, so only Upload is handled
    /// here. The progress state is reset at the end whatever the operation was.
    /// </summary>
    public async Task UploadOnSuccess(UploadSuccessEventArgs e)
    {
        if (e.Operation == UploadOperationType.Upload)
        {
            // Case-insensitive matching lets camelCase JSON from the upload endpoint fill the
            // PascalCase properties of UploadedFile. Malformed text makes Deserialize throw a
            // JsonException, and a JSON null yields null.
            var uploadResults = JsonSerializer.Deserialize<UploadedFile>(e.Request.ResponseText, new JsonSerializerOptions
            {
                //convert Json to C#
                PropertyNameCaseInsensitive = true
            });

            if (uploadResults is not null)
            {
                // Links the uploaded blob to this post. The upload result's Id goes into
                // AzureFileId, while the post link comes from _model.Id.
                var newFile = new ProjectPostFile
                {
                    FileName = uploadResults.FileName,
                    ContentType = uploadResults.ContentType,
                    FileSizeInBytes = uploadResults.FileSizeInBytes,
                    OriginalFileName = uploadResults.OriginalFileName,
                    OriginalFolderName = uploadResults.OriginalFolderName,
                    Url = uploadResults.Url,
                    ProjectPostId = _model.Id,
                    AzureFileId = uploadResults.Id
                };

                // The upload endpoint has already stored the file. This call records it against
                // the post, and its status decides which message is shown.
                var response = await CustomerProjectService.CreateProjectPostFile(newFile);

                // check response code
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    MessengerService.AddInformation("File uploaded successfully");
                }
                else
                {
                    MessengerService.AddError("Failed to upload file");
                }

                // Runs whether or not the record was created, so the list always mirrors the
                // server.
                await LoadPostFiles();
            }
        }

        // Hides the loader and zeroes the bar so the next upload starts from an empty progress
        // state.
        _isUploading = false;
        _fileUploadProgressValue = 0;
    }

    private async Task UploadOnSelect(UploadSelectEventArgs e)
    {
    }

    public async Task UploadOnUpload(UploadEventArgs e)
    {
        string token = null;

        e.RequestHeaders.Add("Authorization", "Bearer " + token);

        // Makes the TelerikLoaderContainer in the Files tab visible until UploadOnSuccess or
        // UploadOnError clears it.
        _isUploading = true;
    }

    public async Task UploadOnProgress(UploadProgressEventArgs e)
    {
        // Stores the percentage Telerik reports. For example, 45 draws the bar 45% full against
        // its Max of 100.
        _fileUploadProgressValue = e.Progress;
    }

    public async Task UploadOnError(UploadErrorEventArgs e)
    {
        // On failure there is no server record to create, so only the progress state is reset and
        // the file list is left as it was.
        _fileUploadProgressValue = 0;
        _isUploading = false;
    }

    /// <summary>
    /// Initiates the download for the file, sets off the JS function to do this.
    /// </summary>
    /// <param name="fileId"></param>
    /// <returns></returns>
    private async Task DownloadFile(string fileId)
    {
        // Fetches the full file record. A null result ends the method quietly with no message.
        var file = await CustomerProjectService.GetProjectPostFile(fileId);

        if (file is null) return;

        // Hands the original file name and URL to the page's "DownloadFile" JavaScript function,
        // which starts the browser download.
        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }

    private async Task DownloadReplyFile(string fileId)
    {
        // Same flow as DownloadFile, but it reads from the reply-file service call, because reply
        // files are stored separately from post files.
        var file = await CustomerProjectService.GetProjectPostReplyFile(fileId);

        if (file is null) return;

        await JS.InvokeAsync<object>("DownloadFile", file.OriginalFileName, file.Url);
    }

    /// <summary>
    /// Deletes a project post file
    /// </summary>
    /// <param name="fileId"></param>
    /// <returns></returns>
    private async Task DeletePostFile(string fileId)
    {
        // Declining the prompt leaves the file in place and sends no request.
        var confirmation = await MessageBoxService.ConfirmAsync("Are you sure you want to delete this file?");

        if (confirmation)
        {
            var response = await CustomerProjectService.DeleteProjectPostFile(fileId);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                MessengerService.AddInformation("File Deleted Successfully");
                // Only the file list is reloaded, which also updates the "Files (n)" tab title.
                await LoadPostFiles();
            }
            else
            {
                MessengerService.AddError("Failed to delete file");
            }
        }
    }
    #endregion
    #endregion

    #region Render Methods

    /// <summary>
    /// Builds the page, only shown to customer users
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers restart at 0 inside each RenderFragment lambda, because each fragment
        // is diffed as its own frame range. The same number at the same source position keeps the
        // diff stable between renders.
        builder.OpenComponent<Client.Layouts.TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(0);
            // Users who do not satisfy the "Customer User" policy get the NotAuthorized fragment
            // instead of the page.
            layoutBuilder.AddAttribute(1, "Policy", "Customer User");
            // Passes the AuthorizeView's authentication state through, so BuildReply can compare
            // the signed-in user with each reply's author.
            layoutBuilder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder => BuildPostContent(authorizedBuilder, authContext)));
            layoutBuilder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
            {
                // Rendering RedirectToLogin is the only output for users who are not authorized.
                notAuthorizedBuilder.OpenComponent<RedirectToLogin>(0);
                notAuthorizedBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the breadcrumb, the post card, the replies card and the reply editor
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="authContext"></param>
    private void BuildPostContent(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        // Skips all markup until LoadPost has produced a model. This also protects the builders
        // below, which read _model without a null check.
        if (_model is null) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md");
        // The crumb trail links back to the customer discussion list and ends at this post.
        builder.OpenComponent<HxBreadcrumb>(4);
        builder.AddAttribute(5, "Divider", ">");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(breadcrumbBuilder =>
        {
            breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(0);
            breadcrumbBuilder.AddAttribute(1, "Href", "/customer/discussion");
            breadcrumbBuilder.AddAttribute(2, "Text", "Discussion");
            breadcrumbBuilder.CloseComponent();
            breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(3);
            // Example: PostNumber 12 and Title "Kickoff" give "#12 - Kickoff".
            breadcrumbBuilder.AddAttribute(4, "Text", $"#{_model.PostNumber} - {_model.Title}");
            breadcrumbBuilder.AddAttribute(5, "Active", true);
            breadcrumbBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row mb-2");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "col-md");

        // The post card takes its header, its tabs and its Save footer from three methods used as
        // templates, each reading _model on every render.
        builder.OpenComponent<HxCard>(11);
        builder.AddAttribute(12, "style", "margin-top: 20px;");
        builder.AddAttribute(13, "HeaderTemplate", (RenderFragment)BuildPostHeader);
        builder.AddAttribute(14, "BodyTemplate", (RenderFragment)BuildPostTabs);
        builder.AddAttribute(15, "FooterTemplate", (RenderFragment)BuildPostFooter);
        builder.CloseComponent();

        // A lambda is used because BuildReplies needs the authentication state, and a
        // RenderFragment takes only the builder.
        builder.OpenComponent<HxCard>(16);
        builder.AddAttribute(17, "HeaderTemplate", (RenderFragment)BuildRepliesHeader);
        builder.AddAttribute(18, "BodyTemplate", (RenderFragment)(repliesBuilder => BuildReplies(repliesBuilder, authContext)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        // Rendered once, outside both cards, and shared by Add Reply and every reply's Edit icon.
        builder.OpenComponent<CustomerPostReplyEditOffcanvas>(19);
        // The lambda reads _model.Id when the callback fires, so a saved reply reloads the replies
        // of the post currently shown.
        builder.AddAttribute(20, "OnSave", EventCallback.Factory.Create(this, () => LoadReplies(_model.Id)));
        // Fills _replyEditOffcanvas once the component exists, which is why the Show calls work
        // only after this render.
        builder.AddComponentReferenceCapture(21, value => _replyEditOffcanvas = (CustomerPostReplyEditOffcanvas)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows who created the post and when
    /// </summary>
    /// <param name="builder"></param>
    private void BuildPostHeader(RenderTreeBuilder builder)
    {
        // Converts the stored UTC creation time to local time before display.
        var created = _model.DateCreatedUtc.Value.ToLocalTime();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "small text-muted");
        builder.AddContent(4, _model.CreatedByName);
        builder.CloseElement();
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "small text-muted");
        // Both parts follow the current culture's short date and short time patterns.
        builder.AddContent(7, created.ToShortDateString() + " - " + created.ToShortTimeString());
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the Details and Files tabs
    /// </summary>
    /// <param name="builder"></param>
    private void BuildPostTabs(RenderTreeBuilder builder)
    {
        // InitialActiveTabId "details" matches the initial _saveEnabled value of true, so Save
        // works before any tab change.
        builder.OpenComponent<HxTabPanel>(0);
        builder.AddAttribute(1, "InitialActiveTabId", "details");
        builder.AddAttribute(2, "NavVariant", NavVariant.Underline);
        // Every tab switch goes to ActiveTabChanged, which turns Save on or off.
        builder.AddAttribute(3, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, ActiveTabChanged));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(tabsBuilder =>
        {
            tabsBuilder.OpenComponent<HxTab>(0);
            tabsBuilder.AddAttribute(1, "Title", "Details");
            tabsBuilder.AddAttribute(2, "Id", "details");
            tabsBuilder.AddAttribute(3, "Content", (RenderFragment)BuildDetailsTab);
            tabsBuilder.CloseComponent();

            tabsBuilder.OpenComponent<HxTab>(4);
            // Example: three files give "Files (3)". An empty or null list gives "Files (0)".
            tabsBuilder.AddAttribute(5, "Title", _files?.Count > 0 ? $"Files ({_files.Count})" : "Files (0)");
            tabsBuilder.AddAttribute(6, "Id", "files");
            // The tab is enabled only for a stored post, because uploads and the file list use
            // _model.Id.
            tabsBuilder.AddAttribute(7, "Enabled", (bool?)(_model.Id != null));
            tabsBuilder.AddAttribute(8, "Content", (RenderFragment)BuildFilesTab);
            tabsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the edit form for the post
    /// </summary>
    /// <param name="builder"></param>
    private void BuildDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "margin-top: 20px; height: 540px;");
        // The form carries id "edit-form" so the HxSubmit in the card footer, which sits outside
        // this form, can submit it through FormId.
        builder.OpenComponent<EditForm>(2);
        builder.AddAttribute(3, "Model", _model);
        // Validation runs first, and SavePost is called only when the model is valid.
        builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SavePost));
        builder.AddAttribute(5, "id", "edit-form");
        // The EditContext argument is not used. The form body is always the same BuildDetailsForm
        // fragment.
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => BuildDetailsForm));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the title, body, project and assigned users fields
    /// </summary>
    /// <param name="builder"></param>
    private void BuildDetailsForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row mb-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-8");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row mb-3");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col-md");
        builder.OpenComponent<HxInputText>(8);
        builder.AddAttribute(9, "Label", "Title");
        builder.AddAttribute(10, "LabelCssClass", "small text-muted");
        builder.AddAttribute(11, "Enabled", (bool?)_canEdit);
        builder.AddAttribute(12, "Value", _model.Title);
        builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Title = value));
        // Blazor input components need ValueExpression to build their FieldIdentifier for
        // validation messages. The same pattern repeats for each bound field below.
        builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => _model.Title));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "row mb-3");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "col-md");
        builder.AddMarkupContent(19, "<label class=\"small text-muted\">Body</label>");
        // Editors get the rich-text editor. Everyone else sees the stored body in a fixed-height
        // card that scrolls.
        if (_canEdit)
        {
            builder.OpenComponent<TelerikEditor>(20);
            builder.AddAttribute(21, "Enabled", _canEdit);
            builder.AddAttribute(22, "EditMode", EditorEditMode.Div);
            builder.AddAttribute(23, "Height", "400px");
            builder.AddAttribute(24, "Value", _model.Body);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Body = value));
            builder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => _model.Body));
            // Pasted content is cleaned up: lists are converted, and classes, styles, HTML
            // comments and all attributes are removed before they reach _model.Body.
            builder.AddAttribute(27, "EditorSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<EditorPasteSettings>(0);
                settingsBuilder.AddAttribute(1, "ConvertMsLists", true);
                settingsBuilder.AddAttribute(2, "RemoveMsClasses", true);
                settingsBuilder.AddAttribute(3, "RemoveMsStyles", true);
                settingsBuilder.AddAttribute(4, "RemoveHtmlComments", true);
                settingsBuilder.AddAttribute(5, "RemoveAllAttributes", true);
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxCard>(28);
            builder.AddAttribute(29, "BodyTemplate", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenElement(0, "div");
                cardBuilder.AddAttribute(1, "style", "height: 400px; overflow-y: auto;");
                // Casting to MarkupString renders the stored body as HTML markup instead of
                // escaped text.
                cardBuilder.AddContent(2, (MarkupString)_model.Body);
                cardBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col-md-4");

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "row mb-3");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "col-md");
        // NullDataText "Loading..." shows while _projects is null. Once data arrives, NullText
        // "Select..." stands for no project, and AutoSort false keeps the service's order.
        builder.OpenComponent<HxSelect<string, DropdownItem>>(36);
        builder.AddAttribute(37, "Label", "Project");
        builder.AddAttribute(38, "Data", _projects);
        builder.AddAttribute(39, "AutoSort", false);
        builder.AddAttribute(40, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(41, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddAttribute(42, "Nullable", (bool?)true);
        builder.AddAttribute(43, "NullText", "Select...");
        builder.AddAttribute(44, "NullDataText", "Loading...");
        builder.AddAttribute(45, "LabelCssClass", "small text-muted");
        builder.AddAttribute(46, "Enabled", (bool?)_canEdit);
        builder.AddAttribute(47, "Value", _model.ProjectId);
        builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.ProjectId = value));
        builder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => _model.ProjectId));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "row mb-3");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "col-md");
        // Binds a List<string> of user ids. ValueChanged swaps in the whole new list rather than
        // changing the old one.
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(54);
        builder.AddAttribute(55, "Data", _clientUsers);
        builder.AddAttribute(56, "AutoSort", false);
        builder.AddAttribute(57, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddAttribute(58, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddAttribute(59, "EmptyText", "Select users...");
        builder.AddAttribute(60, "Enabled", (bool?)_canEdit);
        builder.AddAttribute(61, "NullDataText", "Select a client...");
        builder.AddAttribute(62, "Label", "Assigned Client Users");
        builder.AddAttribute(63, "LabelCssClass", "text-muted small");
        builder.AddAttribute(64, "Value", _model.AssignedClientUserIds);
        builder.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => _model.AssignedClientUserIds = value));
        builder.AddAttribute(66, "ValueExpression", (Expression<Func<List<string>>>)(() => _model.AssignedClientUserIds));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the upload progress, the file list and the hidden upload control
    /// </summary>
    /// <param name="builder"></param>
    private void BuildFilesTab(RenderTreeBuilder builder)
    {
        // Covers the tab while _isUploading is true and shows the current percentage in a progress
        // bar.
        builder.OpenComponent<TelerikLoaderContainer>(0);
        builder.AddAttribute(1, "Visible", _isUploading);
        builder.AddAttribute(2, "Template", (RenderFragment)(loaderBuilder =>
        {
            loaderBuilder.OpenComponent<TelerikLoader>(0);
            loaderBuilder.CloseComponent();
            loaderBuilder.OpenElement(1, "div");
            loaderBuilder.OpenElement(2, "span");
            loaderBuilder.OpenComponent<TelerikSvgIcon>(3);
            loaderBuilder.AddAttribute(4, "Icon", SvgIcon.InfoCircle);
            loaderBuilder.CloseComponent();
            loaderBuilder.CloseElement();
            loaderBuilder.AddMarkupContent(5, " <span>Uploading file...</span> ");
            loaderBuilder.OpenComponent<TelerikProgressBar>(6);
            // The bar expects a double, so the int percentage is cast. A value of 0 shows an empty
            // bar.
            loaderBuilder.AddAttribute(7, "Value", (double)_fileUploadProgressValue);
            loaderBuilder.AddAttribute(8, "Max", 100d);
            loaderBuilder.AddAttribute(9, "AriaLabel", "Upload Progress");
            loaderBuilder.CloseComponent();
            loaderBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "margin-top: 20px; height: 540px;");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "w-100");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "float: right;");
        // Editors get a working Upload File button. Others see the same button disabled, wrapped
        // in an explanatory tooltip.
        if (_canEdit)
        {
            builder.OpenComponent<HxButton>(9);
            builder.AddAttribute(10, "Size", (ButtonSize?)ButtonSize.Small);
            builder.AddAttribute(11, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(12, "Text", "Upload File");
            builder.AddAttribute(13, "Icon", BootstrapIcon.CloudUpload);
            builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenFileUpload));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(15);
            builder.AddAttribute(16, "Text", "Only the original poster can add files to the base post");
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxButton>(0);
                tooltipBuilder.AddAttribute(1, "Size", (ButtonSize?)ButtonSize.Small);
                tooltipBuilder.AddAttribute(2, "Color", (ThemeColor?)ThemeColor.Primary);
                tooltipBuilder.AddAttribute(3, "Text", "Upload File");
                tooltipBuilder.AddAttribute(4, "Icon", BootstrapIcon.CloudUpload);
                tooltipBuilder.AddAttribute(5, "Enabled", (bool?)false);
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "style", "margin-top: 10px;");
        builder.OpenElement(20, "table");
        builder.AddAttribute(21, "class", "table table-striped");
        builder.AddMarkupContent(22, "<thead><tr><th>File Name</th><th>Size</th><th>Uploaded By</th><th>Uploaded On</th><th></th></tr></thead>");
        builder.OpenElement(23, "tbody");
        // Each iteration reuses the same sequence numbers. The foreach variable is a new variable
        // on every pass, so each row's click lambdas capture their own file.
        foreach (var file in _files)
        {
            // CreatedDate is nullable, and .Value is read directly for each row before converting
            // it to local time.
            var uploaded = file.CreatedDate.Value.ToLocalTime();

            builder.OpenElement(24, "tr");

            builder.OpenElement(25, "td");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "hover-link");
            builder.AddAttribute(28, "style", "cursor: pointer;");
            // Clicking the file name downloads it, the same as the download icon in the last
            // column.
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(file.Id)));
            builder.AddContent(30, file.Name);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(31, "td");
            // The displayed size is FileSize formatted by FileHelper.FormatFileSize.
            builder.AddContent(32, FileHelper.FormatFileSize(file.FileSize.Value));
            builder.CloseElement();

            builder.OpenElement(33, "td");
            builder.AddContent(34, file.AddedByName);
            builder.CloseElement();

            builder.OpenElement(35, "td");
            builder.AddContent(36, uploaded.ToShortDateString());
            builder.AddContent(37, " - ");
            builder.AddContent(38, uploaded.ToShortTimeString());
            builder.CloseElement();

            builder.OpenElement(39, "td");
            builder.OpenComponent<HxTooltip>(40);
            builder.AddAttribute(41, "Text", "View / Download this file");
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxIcon>(0);
                tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.CloudDownload);
                tooltipBuilder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(file.Id)));
                tooltipBuilder.AddAttribute(3, "style", "margin-left: 8px; cursor: pointer;");
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // The delete icon is added only for users who can edit the post. Download stays
            // available to everyone.
            if (_canEdit)
            {
                builder.OpenComponent<HxTooltip>(43);
                builder.AddAttribute(44, "Text", "Delete this file");
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(0);
                    tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.Trash);
                    tooltipBuilder.AddAttribute(2, "CssClass", "text-danger");
                    tooltipBuilder.AddAttribute(3, "style", "margin-left: 8px; cursor: pointer;");
                    tooltipBuilder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePostFile(file.Id)));
                    tooltipBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "style", "display: none;");
        // Kept inside a hidden div so only the Upload File button is visible. It posts the chosen
        // file under the form field "file" to SaveUrl, one file at a time.
        builder.OpenComponent<TelerikUpload>(48);
        builder.AddAttribute(49, "SaveUrl", "/api/file/UploadSecureFile");
        builder.AddAttribute(50, "RemoveUrl", "/api/Offers/RemoveUpc");
        builder.AddAttribute(51, "SaveField", "file");
        builder.AddAttribute(52, "RemoveField", "fileToRemove");
        // Telerik rejects files larger than 1,024,000,000 bytes before they are sent.
        builder.AddAttribute(53, "MaxFileSize", (long?)1024000000L);
        builder.AddAttribute(54, "Multiple", false);
        builder.AddAttribute(55, "OnSuccess", EventCallback.Factory.Create<UploadSuccessEventArgs>(this, UploadOnSuccess));
        builder.AddAttribute(56, "OnSelect", EventCallback.Factory.Create<UploadSelectEventArgs>(this, UploadOnSelect));
        builder.AddAttribute(57, "OnProgress", EventCallback.Factory.Create<UploadProgressEventArgs>(this, UploadOnProgress));
        builder.AddAttribute(58, "OnUpload", EventCallback.Factory.Create<UploadEventArgs>(this, UploadOnUpload));
        builder.AddAttribute(59, "OnError", EventCallback.Factory.Create<UploadErrorEventArgs>(this, UploadOnError));
        builder.AddAttribute(60, "Class", "");
        // Fills _upload, which OpenFileUpload uses to open the file picker.
        builder.AddComponentReferenceCapture(61, value => _upload = (TelerikUpload)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the save button for those who can edit the post
    /// </summary>
    /// <param name="builder"></param>
    private void BuildPostFooter(RenderTreeBuilder builder)
    {
        // Users who cannot edit get no footer content at all.
        if (_canEdit)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "text-align: right;");
            builder.OpenElement(2, "div");
            builder.OpenComponent<HxSubmit>(3);
            builder.AddAttribute(4, "Color", (ThemeColor?)ThemeColor.Primary);
            builder.AddAttribute(5, "Icon", BootstrapIcon.Floppy);
            builder.AddAttribute(6, "Text", " Save");
            builder.AddAttribute(7, "Size", (ButtonSize?)ButtonSize.Small);
            // Follows _saveEnabled, so Save can be clicked only while the Details tab is shown.
            builder.AddAttribute(8, "Enabled", (bool?)_saveEnabled);
            builder.AddAttribute(9, "FormId", "edit-form");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Shows the reply count and the button to add a reply
    /// </summary>
    /// <param name="builder"></param>
    private void BuildRepliesHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(2, "span");
        // _replies always holds a list, so the count is safe before loading and shows "Replies
        // (0)".
        builder.AddContent(3, $"Replies ({_replies.Count})");
        builder.CloseElement();
        builder.OpenComponent<HxButton>(4);
        builder.AddAttribute(5, "Size", (ButtonSize?)ButtonSize.Small);
        builder.AddAttribute(6, "Color", (ThemeColor?)ThemeColor.Primary);
        builder.AddAttribute(7, "Text", "Add Reply");
        // Passes no reply id and the post id. The Edit icon in BuildReply does the reverse,
        // passing the reply id and null.
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _replyEditOffcanvas.Show(null, _model.Id)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists the replies to the post
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="authContext"></param>
    private void BuildReplies(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        // When there are no replies, an info alert is shown and the method returns before the
        // loop.
        if (_replies.Count == 0)
        {
            builder.OpenComponent<HxAlert>(0);
            builder.AddAttribute(1, "Color", ThemeColor.Info);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.AddContent(0, "No Replies Yet");
            }));
            builder.CloseComponent();
            return;
        }

        // Each reply gets its own card. Its body is built by BuildReply with the same
        // authentication state.
        foreach (var reply in _replies)
        {
            builder.OpenComponent<HxCard>(3);
            builder.AddAttribute(4, "BodyTemplate", (RenderFragment)(replyBuilder => BuildReply(replyBuilder, reply, authContext)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds a single reply with its files, and the edit and delete actions for its author
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="reply"></param>
    /// <param name="authContext"></param>
    private void BuildReply(RenderTreeBuilder builder, ProjectPostReplyViewModel reply, AuthenticationState authContext)
    {
        // Unlike the post's date, the reply's DateCreatedUtc is used without .Value before
        // converting it to local time.
        var created = reply.DateCreatedUtc.ToLocalTime();

        builder.OpenElement(0, "div");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex w-100 justify-content-between");
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "small text-muted");
        builder.AddContent(5, reply.CreatedByName);
        builder.CloseElement();
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "small text-muted");
        builder.AddContent(8, created.ToShortDateString() + " - " + created.ToShortTimeString());
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        // Reply bodies, like the read-only post body, are cast to MarkupString so they render as
        // markup.
        builder.AddContent(10, (MarkupString)reply.Body);
        builder.CloseElement();

        // A null Files list makes the comparison false, so no file section is rendered for it.
        if (reply.Files?.Count > 0)
        {
            builder.OpenComponent<HxCollapseToggleElement>(11);
            builder.AddAttribute(12, "ElementName", "div");
            // The toggle's target and the collapse Id must agree. Example: reply Id "abc" gives
            // target "#filesCollapse-abc", which points at the element with id
            // "filesCollapse-abc".
            builder.AddAttribute(13, "CollapseTarget", "#filesCollapse-" + reply.Id);
            builder.AddAttribute(14, "role", "button");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(toggleBuilder =>
            {
                toggleBuilder.OpenElement(0, "div");
                toggleBuilder.OpenComponent<HxIcon>(1);
                toggleBuilder.AddAttribute(2, "Icon", BootstrapIcon.Paperclip);
                toggleBuilder.CloseComponent();
                toggleBuilder.OpenElement(3, "span");
                toggleBuilder.AddAttribute(4, "style", "text-decoration: underline; cursor: pointer;");
                toggleBuilder.AddAttribute(5, "class", "small text-muted");
                toggleBuilder.AddContent(6, $"View {reply.Files.Count} Attached Files");
                toggleBuilder.CloseElement();
                toggleBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<HxCollapse>(16);
            builder.AddAttribute(17, "Id", "filesCollapse-" + reply.Id);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(collapseBuilder => BuildReplyFiles(collapseBuilder, reply)));
            builder.CloseComponent();
        }

        // Edit and delete appear only when the signed-in user's id equals the reply's CreatedById.
        // Unlike the post, no permission gives another user these actions.
        if (authContext.User.GetId() == reply.CreatedById)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "text-align: right;");

            builder.OpenComponent<HxTooltip>(21);
            builder.AddAttribute(22, "Text", "Delete this reply");
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxIcon>(0);
                tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.Trash);
                tooltipBuilder.AddAttribute(2, "CssClass", "text-danger");
                tooltipBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteReply(reply.Id)));
                tooltipBuilder.AddAttribute(4, "style", "margin-left: 8px; cursor: pointer;");
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<HxTooltip>(24);
            builder.AddAttribute(25, "Text", "Edit this reply");
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxIcon>(0);
                tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.Pencil);
                tooltipBuilder.AddAttribute(2, "style", "margin-left: 8px; cursor: pointer;");
                // Opens the shared editor with this reply's id and no post id.
                tooltipBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _replyEditOffcanvas.Show(reply.Id, null)));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Lists the files attached to a reply
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="reply"></param>
    private void BuildReplyFiles(RenderTreeBuilder builder, ProjectPostReplyViewModel reply)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "border-left: 3px solid #fcba03; margin-left: 12px; margin-top: 10px; max-width: 600px;");
        builder.OpenElement(2, "table");
        builder.AddAttribute(3, "class", "table small");
        builder.AddMarkupContent(4, "<thead><tr><th>File Name</th><th>Size</th><th></th></tr></thead>");
        builder.OpenElement(5, "tbody");
        // Reply files show only name, size and a download icon. There is no delete action here.
        foreach (var file in reply.Files)
        {
            builder.OpenElement(6, "tr");

            builder.OpenElement(7, "td");
            builder.AddContent(8, file.Name);
            builder.CloseElement();

            builder.OpenElement(9, "td");
            // The size is formatted by the same helper as the post file table.
            builder.AddContent(10, FileHelper.FormatFileSize(file.FileSize.Value));
            builder.CloseElement();

            builder.OpenElement(11, "td");
            builder.OpenComponent<HxTooltip>(12);
            builder.AddAttribute(13, "Text", "View / Download this file");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxIcon>(0);
                tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.CloudDownload);
                // Uses DownloadReplyFile, which reads from the reply-file service call instead of
                // the post-file one.
                tooltipBuilder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadReplyFile(file.Id)));
                tooltipBuilder.AddAttribute(3, "style", "margin-left: 8px; cursor: pointer;");
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion

    #region Dispose Model
    /// <summary>
    /// Blazor calls this when the page is removed. Disposing the connection stops it from receiving
    /// "PostUpdated" messages.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Set before any await, so a SetupSignalR call that has not yet reached its guard returns
        // without building a connection.
        _disposed = true;
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
    #endregion

    #region Render Mode

    /// <summary>
    /// Renders the page interactively on WebAssembly without prerendering
    /// </summary>
    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns prerendering off, so the page is produced only by the
        /// WebAssembly runtime.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }

    #endregion
}
