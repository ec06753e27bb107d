/*
 * Shows an offcanvas panel for choosing a storyboard story to link to a ticket. ShowAsync must be
 * called first: it stores the ticket id, resets the search filter, narrows it to the ticket's
 * client and project, rebinds the grid and opens the panel. Edits to the search text update the
 * shared Filter and rebind the grid, whose read handler sends that filter with the grid's data
 * request to the storyboard service. Clicking a row hides the panel and hands the story's Id to
 * the parent through OffcanvasClosed.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Storyboard;
using Telerik.Blazor.Components;


namespace QuareVex.Client.Pages.Tickets;


public partial class AttachStoryOffcanvas : ComponentBase
{
    #region Parameters

    [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
    [Parameter] public EventCallback<string> OffcanvasClosed { get; set; }

    [Inject] private StoryboardService StoryboardService { get; set; }
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private IHxMessengerService MessengerService { get; set; }
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }

    #endregion // Parameters

    #region Fields

    StoryboardGlobalSearchFilterModel Filter { get; set; } = new();
    DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    
    private TelerikGrid<StoryboardGlobalSearchGridViewModel>? _storyGrid;

    private bool _initialLoad = true;
    private string _ticketId;
    private HxOffcanvas _editOffcanvas = null!;
    private bool _saving = false;

    private HxInputText _searchInput;

    #endregion // Fields

    #region Methods

    protected override async Task OnInitializedAsync()
    {
        
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus is attempted only on the first render, and only if the input reference was already
        // captured.
        if (firstRender && _searchInput is not null)
        {
            await _searchInput.FocusAsync();
        }
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        Filter.DataSourceRequest = args.Request;
        
        var tasks = Task.Run(async () =>
        {
            var lookup = (await StoryboardService.GetStoriesGlobalSearchGrid(Filter))
                .ToTelerikDataClientResult(args);
        });
        await Task.WhenAll(tasks);
        
        _initialLoad = false;
    }

    public async Task ShowAsync(string ticketId)
    {
        _ticketId = ticketId;
        // A fresh filter on each open drops search text and scope left over from a previous ticket
        // before the new scope is set.
        Filter = new StoryboardGlobalSearchFilterModel();

        await LoadDataAsync(ticketId);
        
        if (_storyGrid is not null)
        {
            _storyGrid.Rebind();
        }

        await _editOffcanvas.ShowAsync();
    }

    protected async Task LoadDataAsync(string ticketId)
    {
        var ticket = await TicketService.GetTicketEditModelByTicketId(ticketId!);
        // Each list holds a single id taken from the ticket, so the search covers just that client
        // and project.
        Filter.ClientIds = [ ticket.ClientId ];
        Filter.ProjectIds = [ ticket.ProjectId ];

        StateHasChanged();
    }

    async Task OnRowClick(GridRowClickEventArgs obj)
    {
        var storyRow = obj.Item as StoryboardGlobalSearchGridViewModel;
        // The panel is hidden before the callback runs, so the parent gets the story id after the
        // panel has closed.
        await _editOffcanvas.HideAsync();
        await OffcanvasClosed.InvokeAsync(storyRow.Id);
    }

    string SearchText
    {
        // A null search text reads as an empty string, so the bound input is never handed null.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // A property setter cannot await, so the rebind is started and its task discarded on
            // every change.
            _ = OnFilter();
        }
    }

    private async Task OnFilter()
    {
        _storyGrid.Rebind();
    }

    #endregion // Methods
}
