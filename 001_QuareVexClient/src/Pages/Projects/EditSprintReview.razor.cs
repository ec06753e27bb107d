/*
 * Code-behind for a Blazor page that loads one sprint review with its stories, tickets, tasks and
 * feedback items, marks which of them are selected and sorts them into their saved order. On init
 * it reads the authentication state, opens a SignalR hub connection and joins the group named by
 * the user's TenantId claim. It then loads status selectors and the review in parallel; sprint
 * selectors load after the review because they need its sprint id. Feedback items are refetched
 * through ReloadFeedbackItems both on hub messages and after a quick add, while a delete replaces
 * the list directly. The four computed selected-id lists feed the PDF preview, new-tab and email
 * actions alike.
 */
using System.Net;
using System.Net.Http.Json;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using QuareVex.Client.Pages.Tasks;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.SignalR;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.SprintReviews;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

public partial class EditSprintReview
{
    /// <summary>
    /// Id of the review to show; used for the initial details fetch and for every feedback refetch.
    /// </summary>
    [Parameter] public string SprintReviewId { get; set; } = "";
    [Inject] private AuthenticationStateProvider AuthState { get; set; } = default!;

    private SprintReviewDetailsModel _model = default!;
    /// <summary>
    /// Holds the PDF bytes from the last successful preview; a failed preview leaves the previous
    /// bytes in place.
    /// </summary>
    public byte[]? FileData { get; set; }
    public TelerikPdfViewer? PdfViewerRef { get; set; }
    private HxOffcanvas _pdfOffcanvas = default!;

    private ProjectStoryEditOffcanvas _storyEditOffcanvas = default!;
    private TicketEditOffcanvas _ticketEditOffcanvas = default!;
    private EmployeeTaskEditOffcanvas _taskEditOffcanvas = default!;

    private IEnumerable<DropdownItem> _sprints = default!;
    private IEnumerable<DropdownItem> _statuses = default!;

    private DeleteSprintReviewModal _deleteSprintReviewModal = default!;

    private SprintReviewFeedbackItem? _selectedFeedbackItem;
    private HxModal _deleteFeedbackItemModal = default!;
    /// <summary>
    /// Passed as the second argument of the delete call, next to the selected item's id.
    /// </summary>
    private bool _deleteFeedbackItemDeleteStoryAsWell = false;

    private SprintReviewFeedbackItemEditOffcanvas _feedbackItemEditOffcanvas = default!;

    /// <summary>
    /// Stays null until a review has loaded, so QuickAddFeedbackItem does nothing before then;
    /// replaced by a fresh model after each successful add.
    /// </summary>
    private SprintReviewFeedbackItemEditModel? _quickAddFeedbackItemModel;
    private EmailSprintReviewOffcanvas _emailSprintReviewOffcanvas = default!;


    /// <summary>
    /// Each selected-id list is rebuilt from the IsSelected flags on every read: null when the
    /// collection is null, empty when nothing is selected. For example, stories A (selected) and B
    /// (not) give ["A"]. Stories are keyed by EpicStoryId, the other three by Id.
    /// </summary>
    List<String>? _selectedStoryIds =>
        _model?.Stories is not null
            ? _model.Stories
                .Where(m => m.IsSelected)
                .Select(x => x.EpicStoryId!)
                .ToList()
            : null;

    List<String>? _selectedTicketIds =>
        _model?.Tickets is not null
            ? _model.Tickets
                .Where(m => m.IsSelected)
                .Select(x => x.Id)
                .ToList()
            : null;

    List<String>? _selectedTaskIds =>
        _model?.Tasks is not null
            ? _model.Tasks
                .Where(m => m.IsSelected)
                .Select(x => x.Id)
                .ToList()
            : null;

    List<String>? _selectedFeedbackItemIds =>
        _model?.FeedbackItems is not null
            ? _model.FeedbackItems
                .Where(m => m.IsSelected)
                .Select(x => x.Id)
                .ToList()
            : null;

    AuthenticationState _auth = default!;

    private HubConnection? _hubConnection;
    public bool IsConnected => _hubConnection?.State == HubConnectionState.Connected;

    protected override async Task OnInitializedAsync()
    {

        // Read first because the TenantId claim is needed when joining the hub group below.
        _auth = await AuthState.GetAuthenticationStateAsync();

        _hubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/sprintreviewhub"), options =>
            {
                // Every HTTP request the hub client makes goes through
                // IncludeRequestCredentialsMessageHandler wrapped around the default handler.
                options.HttpMessageHandlerFactory = innerHandler
                    => new IncludeRequestCredentialsMessageHandler { InnerHandler = innerHandler };
            })
            .WithAutomaticReconnect()
            .Build();

        // The payload is ignored and the whole feedback list is fetched again, keeping the
        // selection and order on screen (this page's own quick add is heard here too).
        // StateHasChanged is needed because the callback runs outside a Blazor UI event.
        _hubConnection.On<SprintReviewFeedbackItemEditModel>("FeedbackItemUpdate",
            async (SprintReviewFeedbackItemEditModel feedbackItem) =>
            {
                await ReloadFeedbackItems();
                StateHasChanged();
            });

        // The handler is registered before the connection starts, so messages arriving right after
        // start are already handled; if StartAsync throws, nothing below runs and no review is
        // loaded.
        await _hubConnection.StartAsync();

        if (_hubConnection is not null)
        {
            // Joins the hub group named by the TenantId claim value.
            await _hubConnection.SendAsync("AddToGroup", _auth.User.Claims.GetValue("TenantId"));
        }

        await base.OnInitializedAsync();
        // The two loads write different fields (_statuses versus _model and _sprints), so running
        // them concurrently does not race.
        await Task.WhenAll(
            LoadSelectors(),
            LoadSprintReview()
        );

        // Without a loaded review the quick-add model stays null.
        if (_model != null)
        {
            _quickAddFeedbackItemModel = new SprintReviewFeedbackItemEditModel
            {
                ProjectId = _model.ProjectId,
                SprintId = _model.SprintId,
                SprintReviewId = _model.Id,
            };
        }
    }

    private HxInputText _quickAddTextInput = default!;


    private async Task LoadSprintReview()
    {
        // For each of the four collections, selection flags are applied first, then the saved
        // order.
        _model = await SprintReviewService.GetSprintReviewDetailsModel(SprintReviewId);

        if (_model is not null)
        {
            if (_model.Stories is not null)
            {
                // A saved id list marks only its members; a null list means nothing was saved, so
                // every item is marked. An empty saved list marks none. Items not matched keep
                // whatever IsSelected value they arrived with.
                if (_model.SelectedStoryIds is not null)
                {
                    _model.Stories.Where(m => _model.SelectedStoryIds.Contains(m.EpicStoryId)).ToList()
                        .ForEach(m => m.IsSelected = true);
                }
                else
                {
                    _model.Stories.ToList()
                        .ForEach(m => m.IsSelected = true);
                }
            }

            // An id's index in StoryIdsInOrder becomes that story's SprintReviewOrder, and ids
            // with no matching story are skipped. For example, ["S3","S1"] gives S3 order 0 and S1
            // order 1. Stories not in the list keep their existing SprintReviewOrder, and ties
            // sort by StoryNumber.
            if (_model.Stories is not null && _model.StoryIdsInOrder is not null)
            {
                for (int i = 0; i < _model.StoryIdsInOrder.Count; i++)
                {
                    // The Any check guarantees that the FirstOrDefault below finds a match.
                    if (_model.Stories.Any(m => m.EpicStoryId == _model.StoryIdsInOrder[i]))
                    {
                        _model.Stories
                            .FirstOrDefault(m => m.EpicStoryId == _model.StoryIdsInOrder[i])!.SprintReviewOrder = i;
                    }
                }

                _model.Stories =
                    _model.Stories.OrderBy(m => m.SprintReviewOrder).ThenBy(m => m.StoryNumber).ToList();
            }


            // Same selection rule as for stories, keyed by ticket Id.
            if (_model.Tickets is not null)
            {
                if (_model.SelectedTicketIds is not null)
                {
                    _model.Tickets.Where(m => _model.SelectedTicketIds.Contains(m.Id)).ToList()
                        .ForEach(m => m.IsSelected = true);
                }
                else
                {
                    _model.Tickets.ToList()
                        .ForEach(m => m.IsSelected = true);
                }
            }

            if (_model.Tickets is not null && _model.TicketIdsInOrder is not null)
            {
                for (int i = 0; i < _model.TicketIdsInOrder.Count; i++)
                {
                    if (_model.Tickets.Any(m => m.Id == _model.TicketIdsInOrder[i]))
                    {
                        _model.Tickets
                            .FirstOrDefault(m => m.Id == _model.TicketIdsInOrder[i])!.SprintReviewOrder = i;
                    }
                }

                // Ties in SprintReviewOrder fall back to TicketNumber.
                _model.Tickets = _model.Tickets.OrderBy(m => m.SprintReviewOrder)
                    .ThenBy(m => m.TicketNumber).ToList();
            }

            // Same selection rule, keyed by task Id.
            if (_model.Tasks is not null)
            {
                if (_model.SelectedTaskIds is not null)
                {
                    _model.Tasks.Where(m => _model.SelectedTaskIds.Contains(m.Id)).ToList()
                        .ForEach(m => m.IsSelected = true);
                }
                else
                {
                    _model.Tasks.ToList()
                        .ForEach(m => m.IsSelected = true);
                }
            }

            if (_model.Tasks is not null && _model.TaskIdsInOrder is not null)
            {
                for (int i = 0; i < _model.TaskIdsInOrder.Count; i++)
                {
                    if (_model.Tasks.Any(m => m.Id == _model.TaskIdsInOrder[i]))
                    {
                        _model.Tasks
                            .FirstOrDefault(m => m.Id == _model.TaskIdsInOrder[i])!.SprintReviewOrder = i;
                    }
                }

                // Ties fall back to TaskNumber.
                _model.Tasks = _model.Tasks.OrderBy(m => m.SprintReviewOrder).ThenBy(m => m.TaskNumber).ToList();
            }

            // Same selection rule, with feedback items keyed by Id.
            if (_model.FeedbackItems is not null)
            {
                if (_model.SelectedFeedbackIds is not null)
                {
                    _model.FeedbackItems.Where(m => _model.SelectedFeedbackIds.Contains(m.Id)).ToList()
                        .ForEach(m => m.IsSelected = true);
                }
                else
                {
                    _model.FeedbackItems.ToList()
                        .ForEach(m => m.IsSelected = true);
                }
            }

            if (_model.FeedbackItems is not null && _model.FeedbackIdsInOrder is not null)
            {
                for (int i = 0; i < _model.FeedbackIdsInOrder.Count; i++)
                {
                    if (_model.FeedbackItems.Any(m => m.Id == _model.FeedbackIdsInOrder[i]))
                    {
                        _model.FeedbackItems
                            .FirstOrDefault(m => m.Id == _model.FeedbackIdsInOrder[i])!.SprintReviewOrder = i;
                    }
                }

                // Ties fall back to creation time.
                _model.FeedbackItems = _model.FeedbackItems.OrderBy(m => m.SprintReviewOrder)
                    .ThenBy(m => m.DateCreatedUtc).ToList();
            }
        }

        // Runs after the review fetch because it takes the review's SprintId, which is null when
        // no review came back.
        _sprints  = await SprintService.GetOpenSprintSelectors(_model?.SprintId, 3);
    }

    private async Task LoadSelectors()
    {
        _statuses = await SprintReviewService.GetStatusSelectors();
    }

    /// <summary>
    /// Fetches the feedback items again, keeping the selection and order on screen when the fetch
    /// returns; items not on screen before come last, unselected.
    /// </summary>
    private async Task ReloadFeedbackItems()
    {
        var feedbackItems = await SprintReviewService.GetSprintReviewFeedbackItems(SprintReviewId);
        // With nothing shown, shown.Count is 0, so every fetched item is unselected with order 0.
        // Example: shown [X selected, Y] and fetched [Y, X, Z] give X order 0 selected, Y order 1,
        // Z order 2, so the result is X, Y, Z.
        var shown = _model.FeedbackItems ?? new List<SprintReviewFeedbackItem>();
        foreach (var item in feedbackItems)
        {
            var index = shown.FindIndex(m => m.Id == item.Id);
            item.IsSelected = index >= 0 && shown[index].IsSelected;
            item.SprintReviewOrder = index >= 0 ? index : shown.Count;
        }
        // New items all share the order shown.Count, so among themselves they sort by creation
        // time.
        _model.FeedbackItems = feedbackItems.OrderBy(m => m.SprintReviewOrder).ThenBy(m => m.DateCreatedUtc).ToList();
    }

    private async Task HandleFeedbackItemAdded()
    {
        await ReloadFeedbackItems();
    }

    private async Task PreviewPdf()
    {
        if (_model is null)
        {
            return;
        }

        // Carries the current selected ids; a null collection sends null for that kind.
        SprintReviewPdfRequestModel request = new()
        {
            SprintReviewId = _model.Id,
            StoriesToShow = _selectedStoryIds,
            TicketsToShow = _selectedTicketIds,
            TasksToShow = _selectedTaskIds,
            FeedbackItemsToShow = _selectedFeedbackItemIds
        };

        // Sent as a one-element array; on a non-OK status FileData keeps its old bytes and the
        // offcanvas still opens.
        var response = await SprintReviewService.CreateSprintReviewByteArray([request]);
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            // System.Text.Json reads a byte[] from a base64 JSON string.
            var responseData = await response.Content.ReadFromJsonAsync<byte[]>();
            FileData = responseData;
        }

        await _pdfOffcanvas.ShowAsync();
    }

    private async Task OpenPdfInNewTab()
    {
        if (_model is null)
        {
            return;
        }

        SprintReviewPdfRequestModel request = new()
        {
            SprintReviewId = _model.Id,
            StoriesToShow = _selectedStoryIds,
            TicketsToShow = _selectedTicketIds,
            TasksToShow = _selectedTaskIds,
            FeedbackItemsToShow = _selectedFeedbackItemIds
        };

        // The request list is saved in local storage under the hash code of this new list
        // instance. The same number goes into the URL opened in the new tab.
        var hashKey = new List<SprintReviewPdfRequestModel> { request };
        var hashCode = hashKey.GetHashCode();
        await LocalStorage.SetItemAsync(hashCode.ToString(), hashKey);

        var url = $"/projects/sprintreviewpdfpreview/{hashCode}";
        // Invokes the browser's window.open with target _blank.
        await JS.InvokeVoidAsync("open", url, "_blank");
    }

    private async Task ShowEmailSprintReviewPdfOffCanvas()
    {
        if (_model is null)
        {
            return;
        }

        SprintReviewPdfRequestModel request = new()
        {
            SprintReviewId = _model.Id,
            StoriesToShow = _selectedStoryIds,
            TicketsToShow = _selectedTicketIds,
            TasksToShow = _selectedTaskIds,
            FeedbackItemsToShow = _selectedFeedbackItemIds,
        };

        // Sets the status id on the local model only; this method makes no save call.
        _model.StatusId = "ccee806e-9401-479b-905d-5b0b655c1912";

        await _emailSprintReviewOffcanvas.Show([request]);
    }


    private async Task ShowFeedbackItemDeleteModal(SprintReviewFeedbackItem feedbackItem)
    {
        // Remembered so that DeleteFeedbackItem, run from the modal, knows which item to delete.
        _selectedFeedbackItem = feedbackItem;
        await _deleteFeedbackItemModal.ShowAsync();
    }

    private async Task DeleteFeedbackItem()
    {
        if (_selectedFeedbackItem == null)
        {
            return;
        }

        var response =
            await SprintReviewService.DeleteFeedbackItem(_selectedFeedbackItem.Id, _deleteFeedbackItemDeleteStoryAsWell);
        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The server list replaces the one on screen as fetched. Unlike ReloadFeedbackItems,
            // the current selection and order are not carried over. The modal hides only on
            // success.
            _model.FeedbackItems =
                await SprintReviewService.GetSprintReviewFeedbackItems(SprintReviewId);
            await _deleteFeedbackItemModal.HideAsync();
            MessengerService.AddInformation("Item deleted successfully");
        }
        else
        {
            MessengerService.AddError("Error deleting item");
        }
    }

    private async Task QuickAddFeedbackItem()
    {
        if (_quickAddFeedbackItemModel == null)
        {
            return;
        }

        var response = await SprintReviewService.CreateFeedbackItem(_quickAddFeedbackItemModel);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The returned item's id is used after the reload to find and select it.
            var feedbackItem = await response.Content.ReadFromJsonAsync<SprintReviewFeedbackItem>();
            
            var newFeedbackItem = feedbackItem!;
            
            // The list is fetched again rather than appended to, so it matches the server's
            // contents; the current selection and order are kept. The lookup that follows assumes
            // the new item is in the reloaded list.
            await ReloadFeedbackItems();
            
            // Clear the input field
            _quickAddFeedbackItemModel = new SprintReviewFeedbackItemEditModel
            {
                ProjectId = _model.ProjectId,
                SprintId = _model.SprintId,
                SprintReviewId = _model.Id,
            };
            
            // Select the feedback item
            _model.FeedbackItems.FirstOrDefault(m => m.Id == newFeedbackItem.Id)!.IsSelected = true;
            
            MessengerService.AddInformation("Item added successfully");
            // Returns focus to the quick-add input for the next entry.
            await _quickAddTextInput.FocusAsync();
        }
        else
        {
            MessengerService.AddError("Error adding item");
        }
    }

    private HxCollapse _storiesCollapse = default!;
    private HxCollapse _ticketsCollapse = default!;
    private HxCollapse _tasksCollapse = default!;
    private HxCollapse _feedbackCollapse = default!;

    private bool _storiesCollapsed = false;
    private bool _ticketsCollapsed = false;
    private bool _tasksCollapsed = false;
    private bool _feedbackCollapsed = false;
    
    /// <summary>
    /// Sets the download file name from the project name and the local date as yyyyMMdd, for
    /// example "SR-Apollo-" followed by the date. A null model leaves the name part empty, giving
    /// "SR--" followed by the date.
    /// </summary>
    private async Task OnPdfDownload(PdfViewerDownloadEventArgs args)
    {
        // any initial download info is available in args
        args.FileName = $"SR-{_model?.ProjectName}-{DateTime.Now:yyyyMMdd}"; // set the file name
    }
}
