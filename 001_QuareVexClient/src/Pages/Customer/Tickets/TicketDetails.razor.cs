/*
 * Shows one customer ticket with its comments and files, and keeps the comment list live through a
 * SignalR hub. On initialization it opens the hub connection and joins the group for the user's
 * client. It then loads the ticket details, and its comments and files only if a ticket came back;
 * after that it marks the ticket read and fetches the status list. After render, once the tile
 * layout exists, the saved layout is restored a single time, and reordering tiles writes the new
 * layout back to the user settings. Closing the ticket sends an edit with the "Closed" status and,
 * on success, returns to the ticket list.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Customer;
using QuareVex.Client.Services.Api.Users;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Customers.Tickets;
using QuareVex.Shared.Models.Tickets;
using System.Text.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Customer.Tickets;

[Authorize(Policy = "Customer User")]
[Layout(typeof(MainLayout))]
[Route("/customer/tickets/{TicketId}")]
public partial class TicketDetails : IAsyncDisposable
{
    [Inject]
    ProfileService ProfileService { get; set; }
    [Inject]
    UserSettingsService UserSettingsService { get; set; }
    [Inject]
    StateContainer StateContainer { get; set; }
    [Inject]
    NavigationManager NavigationManager { get; set; }
    [Inject]
    IHxMessengerService MessengerService { get; set; }
    [Inject]
    CustomerTicketService CustomerTicketService { get; set; }
    [Inject]
    IAuthorizationService AuthService { get; set; }
    [CascadingParameter]
    private Task<AuthenticationState> AuthState { get; set; }

    private TelerikTileLayout _tileLayout;
    private TicketCommentEditOffcanvas _commentEditOffcanvas;
    private TicketEditOffcanvas _editOffcanvas;
    private TicketCommentDeleteModal _commentDeleteModal;
    private List<TicketStatus> _ticketStatuses;
    private TicketFileDeleteModal _fileDeleteModal;
    private TicketFileUploadOffcanvas _fileUploadOffcanvas;
    private List<TicketFileViewModel>? _files;
    /// <summary>
    /// Starts as an empty list so the hub callback can add to it before any comments have loaded;
    /// LoadComments later replaces the whole list.
    /// </summary>
    private List<TicketCommentViewModel> _comments = new List<TicketCommentViewModel>();
    private ElementReference _commentArea;
    private HubConnection? _hubConnection;
    /// <summary>
    /// Makes sure the saved tile layout is applied only once, even though OnAfterRenderAsync runs
    /// after every render.
    /// </summary>
    private bool _layoutStateLoaded;

    [Inject]
    public IJSRuntime JS { get; set; }

    [Inject]
    protected IHxMessageBoxService MessageBox { get; set; }

    [Parameter]
    public string? TicketId { get; set; }

	private CustomerTicketDetailsModel? _ticketModel { get; set; }
    public bool IsConnected => this._hubConnection?.State == HubConnectionState.Connected;

    protected override async Task OnInitializedAsync()
    {
        // Waits for the cascaded authentication state to resolve before the hub connection is
        // built or any service is called.
        await AuthState;

        _hubConnection = new HubConnectionBuilder()
                .WithUrl(NavigationManager.ToAbsoluteUri("/tickethub"), options =>
                {
                    // Wraps each HTTP handler the hub client creates in
                    // IncludeRequestCredentialsMessageHandler, so the hub's transport requests go
                    // through it.
                    options.HttpMessageHandlerFactory = innerHandler =>
                    {
                        return new IncludeRequestCredentialsMessageHandler
                        {
                            InnerHandler = innerHandler
                        };
                    };
                })
                .WithAutomaticReconnect()
                .Build();

        _hubConnection.On<TicketCommentViewModel>("NewTicketCommentForClient", comment =>
        {
            // Drops comments for other tickets: if "B" arrives while ticket "A" is shown, it is
            // ignored. Before _ticketModel loads, every comment is accepted, but LoadComments then
            // overwrites the list.
            if (_ticketModel != null && _ticketModel.TicketId != comment.TicketId ) return;

            _comments?.Add(comment);
            // Trigger the UI refresh
            InvokeAsync(StateHasChanged);
        });

        await _hubConnection.StartAsync();

        if (_hubConnection != null)
        {
            var userEditModel = await ProfileService.GetAsync();
            // Joins the group keyed by the user's ClientId so the server can push this client's
            // new comments to the page.
            await _hubConnection.SendAsync("AddToGroup", userEditModel.ClientId);
        }

        if (TicketId == null)
            throw new ArgumentNullException(nameof(TicketId));

        await LoadTicketData();

        if (TicketId != null)
            await CustomerTicketService.MarkTicketAsRead(TicketId);

        _ticketStatuses = await CustomerTicketService.GetTicketStatuses();

        await base.OnInitializedAsync();
    }

    private async Task LoadTicketData()
    {
        await LoadTicketDetails();

        // Comments and files are requested only when the ticket details call returned a model.
        if (_ticketModel != null)
        {
            await LoadComments();
            await LoadFiles();
        }
    }

    private async Task AddEditAsync(string? ticketId = default)
    {
        if (_editOffcanvas == null)
            return;

        await _editOffcanvas.AddEditAsync(ticketId);
    }

    private async Task AddComment()
    {
        await _commentEditOffcanvas.AddEditAsync(_ticketModel?.TicketId);
    }

    private async Task EditComment(string commentId)
    {
        await _commentEditOffcanvas.AddEditAsync(_ticketModel?.TicketId, commentId);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // _tileLayout stays null until the layout component has rendered and its reference is set,
        // so the restore waits until that render has happened.
        if (_tileLayout == null || _layoutStateLoaded)
            return;

        _layoutStateLoaded = true;
        var userSetting = await UserSettingsService.GetUserSetting();
        if (userSetting?.TicketDetailsGridLayout != null)
        {
            // The stored value is JSON produced by ItemReorder, deserialized back into a
            // TileLayoutState.
            _tileLayout.SetState(JsonSerializer.Deserialize<TileLayoutState>(userSetting.TicketDetailsGridLayout));
        }
    }

    private async Task ItemReorder()
    {
        // Keeps the current layout in the shared StateContainer, then overwrites only the layout
        // field of the fetched user settings and saves them.
        StateContainer.TicketTileLayoutState = _tileLayout.GetState();
        var json = JsonSerializer.Serialize(StateContainer.TicketTileLayoutState);

        var userSetting = await UserSettingsService.GetUserSetting();
        userSetting.TicketDetailsGridLayout = json;
        await UserSettingsService.SaveUserSetting(userSetting);
    }

    private async Task LoadTicketDetails()
    {
        _ticketModel = await CustomerTicketService.GetCustomerTicketDetailsModel(this.TicketId);
    }

    private async Task LoadComments()
    {
        var model = await CustomerTicketService.GetTicketComments(_ticketModel?.TicketId);

        _comments = model;
        // Re-renders first so the loaded comments exist in the DOM before the scrollToEnd
        // JavaScript function scrolls _commentArea.
        StateHasChanged();

        await JS.InvokeVoidAsync("scrollToEnd", _commentArea);
    }

    private async Task LoadFiles()
    {
        var model = await CustomerTicketService.GetCustomerTicketFileViewModels(_ticketModel?.TicketId);

        _files = model;
    }

    private async Task DownloadFile(string fileId)
    {
        var file = await CustomerTicketService.GetTicketFile(fileId);
        if (file == null)
            return;

        // Passes the file's original name and URL to the page's DownloadFile JavaScript function.
        await JS.InvokeAsync<object>("DownloadFile", file?.OriginalFileName, file?.Url);
    }

    private async Task SetTicketStatusToClosed()
    {
        bool confirmed = await MessageBox.ConfirmAsync(title: "Close Ticket",
                                                   message: "Are you sure you want to close this ticket?");
        if (confirmed)
        {
            var ticketEditModel = await CustomerTicketService.GetTicketEditModelByTicketId(_ticketModel?.TicketId);
            // The status is found by its name; if no status is named "Closed", StatusId is set to
            // null.
            ticketEditModel.StatusId = _ticketStatuses.FirstOrDefault(x => x.Name == "Closed")?.Id;

            var result = await CustomerTicketService.UpdateFromEditModel(ticketEditModel);
            if (result.HttpResponseMessage.IsSuccessStatusCode)
            {
                MessengerService.AddInformation("Ticket updated successfully.");

                // Leaves the details page for the ticket list once the update has succeeded.
                NavigationManager.NavigateTo("/customer/tickets", false);
            }
            else
            {
                MessengerService.AddError("An error has occurred. Please try again.");
            }
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The connection may still be null if the page is disposed before initialization has
        // assigned it.
        if (_hubConnection is not null)
        {
            await _hubConnection.DisposeAsync();
        }
    }
}
