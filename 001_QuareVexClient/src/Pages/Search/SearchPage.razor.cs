/*
 * Builds a global search page that looks for matching stories and tickets and shows them as two
 * paged grids, with horizontal strips of matching files, to-dos and comments above them. Every
 * filter control writes into one shared Filter object through a property setter, and each setter
 * calls OnFilter, which rebinds both grids. Each grid's OnRead handler first asks its debounce
 * helper whether to go ahead. It then copies the grid's paging and sorting request into Filter and
 * runs the service searches in parallel, storing the side lists and filling the grid. The render
 * tree is built by hand, and the page content appears only for users who pass the "Company User"
 * policy; anyone else is redirected to "/". The grids and the two editor offcanvases are captured
 * by reference during rendering, and the click handlers and OnFilter use those references later.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Pages.Storyboard;
using QuareVex.Client.Pages.Tickets;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.Storyboard;
using QuareVex.Client.Services.Api.Tickets;
using QuareVex.Shared.Enums;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Storyboard;
using QuareVex.Shared.Models.Tickets;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Search;

/// <summary>
/// The page is routed at /search inside MainLayout, and the nested attribute class at the bottom of
/// the file gives it an interactive WebAssembly render mode with prerendering off.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/search")]
[WebAssemblyWithoutPrerender]
public class SearchPage : ComponentBase
{
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    /// <summary>
    /// There is one helper per grid, and each OnRead handler consults only its own, so the story
    /// read and the ticket read are gated separately.
    /// </summary>
    private DebounceHelper StoryDebounceHelper { get; set; } = new();
    private DebounceHelper TicketDebounceHelper { get; set; } = new();
    /// <summary>
    /// This is the delay value passed to both DebounceAsync calls, together with the search text
    /// and _minimumChars.
    /// </summary>
    private int _debounceDelay = 300;
    private bool _initialLoad = true;
    /// <summary>
    /// A single filter instance is shared by both grids and every side search. The property setters
    /// below write into it, and each OnRead handler overwrites its DataSourceRequest before calling
    /// the services.
    /// </summary>
    private StoryboardGlobalSearchFilterModel Filter { get; set; } = new();
    /// <summary>
    /// These are backing fields for the Stories and Tickets switches. When one is true, that half
    /// of the page is searched and rendered.
    /// </summary>
    private bool _searchStories = true;
    private bool _searchTickets = true;

    /// <summary>
    /// This minimum character count is handed to DebounceAsync along with the current search text.
    /// </summary>
    private int _minimumChars = 3;

    /// <summary>
    /// Both fields are filled by component reference capture in RenderStoryGrid and
    /// RenderTicketGrid, and OnFilter calls Rebind on them to start a new read.
    /// </summary>
    private TelerikGrid<StoryboardGlobalSearchGridViewModel> _storyGrid;
    private TelerikGrid<TicketGlobalSearchGridViewModel> _ticketGrid;

    /// <summary>
    /// These lists feed the story strips. They stay null until StoryReadItems has completed a
    /// search, which is why RenderSearchContent checks them for null before drawing a strip.
    /// </summary>
    private List<StoryboardGlobalSearchGridViewModel> _storyComments;
    private List<StoryboardGlobalSearchGridViewModel> _storyFiles;
    private List<StoryboardGlobalSearchGridViewModel> _storyTodos;

    /// <summary>
    /// These lists feed the ticket strips and are filled only by TicketReadItems. Tickets have no
    /// to-do list.
    /// </summary>
    private List<TicketGlobalSearchGridViewModel> _ticketComments;
    private List<TicketGlobalSearchGridViewModel> _ticketFiles;

    /// <summary>
    /// Both editors are captured when RenderSearchContent renders them. EditStory and EditTicket
    /// return early while the reference is still null.
    /// </summary>
    private StoryboardStoryEditOffcanvas _storyEditOffcanvas;
    private TicketEditOffcanvas _ticketEditOffcanvas;

    [Inject] private StoryboardService StoryboardService { get; set; }
    [Inject] private TicketService TicketService { get; set; }
    [Inject] private ProjectService ProjectService { get; set; }
    [Inject] private ClientService ClientService { get; set; }

    /// <summary>
    /// The JS runtime is used only by DownloadFile.
    /// </summary>
    [Inject] public IJSRuntime JS { get; set; }


    /// <summary>
    /// The component can render before this await finishes, so the dropdowns first get null Data
    /// and show their "Loading..." text.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadSelectorData();
    }

    /// <summary>
    /// This reference is captured in RenderFilterBar so the search box can be focused after the
    /// first render.
    /// </summary>
    HxInputText _searchInput;

    /// <summary>
    /// Focus is set only on the first render. The null check is needed because the input exists
    /// only inside the Authorized branch of AuthorizeView, and that branch may not be rendered yet.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && _searchInput != null)
        {
            await _searchInput.FocusAsync();
        }
    }

    /// <summary>
    /// The client list and the project list are fetched at the same time. Calling
    /// GetProjectSelectors with no ids loads every project.
    /// </summary>
    private async Task LoadSelectorData()
    {
        await Task.WhenAll(
            GetClientSelectors(),
            GetProjectSelectors()
        );
    }


    /// <summary>
    /// This handler runs whenever the story grid reads data: on first display, on paging or
    /// sorting, and after every Rebind from OnFilter.
    /// </summary>
    private async Task StoryReadItems(GridReadEventArgs args)
    {
        // When DebounceAsync returns true, this read stops here and none of the four story
        // searches is called.
        bool debounced = await StoryDebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);
        if (debounced) return;

        // The grid's page and sort request travels inside Filter, so the comment, file and to-do
        // searches receive the same request object as the grid search.
        Filter.DataSourceRequest = args.Request;

        // When SearchStories is false the list stays empty and WhenAll completes at once. The side
        // lists then keep their old contents, but rendering hides them because it also checks
        // SearchStories.
        List<Task> tasks = new List<Task>();

        if (SearchStories)
        {
            // The four searches run at the same time on thread-pool tasks. Each one writes only
            // its own field, so they never assign the same target.
            tasks.Add(Task.Run(async () =>
            {
                var results = await StoryboardService.GetStoryCommentsGlobalSearch(Filter);

                _storyComments = results.Data;
            }));

            tasks.Add(Task.Run(async () =>
            {
                var results = await StoryboardService.GetStoryFilesGlobalSearch(Filter);

                _storyFiles = results.Data;
            }));

            tasks.Add(Task.Run(async () =>
            {
                var results = await StoryboardService.GetStoryTodosGlobalSearch(Filter);

                _storyTodos = results.Data;
            }));

            tasks.Add(Task.Run(async () =>
            {
                var results = await StoryboardService.GetStoriesGlobalSearchGrid(Filter);

                // This is the only call that receives args, so it is the one whose result goes
                // back to the grid. The other three only fill strip lists.
                results.ToTelerikDataClientResult(args);
            }));
        }


        // The handler returns only after all searches finish. Because OnRead was created with this
        // page as the receiver, the page re-renders after that, and the new strips appear then.
        await Task.WhenAll(tasks);
        _initialLoad = false;
    }

    /// <summary>
    /// This mirrors StoryReadItems for tickets, with two side searches (comments and files) in
    /// place of three.
    /// </summary>
    private async Task TicketReadItems(GridReadEventArgs args)
    {
        bool debounced = await TicketDebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay);
        if (debounced) return;

        Filter.DataSourceRequest = args.Request;

        List<Task> tasks = new List<Task>();

        if (SearchTickets)
        {
            tasks.Add(Task.Run(async () =>
            {
                var results = await TicketService.GetTicketCommentsGlobalSearch(Filter);

                _ticketComments = results.Data;
            }));

            tasks.Add(Task.Run(async () =>
            {
                var results = await TicketService.GetTicketFilesGlobalSearch(Filter);

                _ticketFiles = results.Data;
            }));


            tasks.Add(Task.Run(async () =>
            {
                var results = await TicketService.GetTicketsGlobalSearchGrid(Filter);

                results.ToTelerikDataClientResult(args);
            }));
        }


        await Task.WhenAll(tasks);
        _initialLoad = false;
    }

    private async Task EditStory(StoryboardGlobalSearchGridViewModel story, string tabName = "details")
    {
        if (_storyEditOffcanvas == null || story == null) return;

        await _storyEditOffcanvas.AddEditAsync(tabName, story.Id);
    }

    /// <summary>
    /// Opens the ticket editor for the row's Id on the given tab. Nothing happens if the editor has
    /// not been captured yet or the row is null.
    /// </summary>
    private async Task EditTicket(TicketGlobalSearchGridViewModel model, string tabName = "details")
    {
        if (_ticketEditOffcanvas == null || model == null) return;

        await _ticketEditOffcanvas.AddEditAsync(model.Id, tabName);
    }

    /// <summary>
    /// Both file strips use this for their download icon. It looks the file up by id and passes the
    /// original file name and URL to the JavaScript function DownloadFile. If the lookup returns
    /// null, nothing happens.
    /// </summary>
    private async Task DownloadFile(string fileId)
    {
        var fileViewModel = await ProjectService.GetProjectStoryFile(fileId);

        if (fileViewModel == null) return;

        await JS.InvokeAsync<object>("DownloadFile", fileViewModel.OriginalFileName, fileViewModel.Url);
    }

// ******************************************************
// * SELECTORS
    IEnumerable<DropdownItem>? _clients;
    /// <summary>
    /// This is what the client multiselect displays, and the ClientIds setter mirrors it into
    /// Filter.ClientIds.
    /// </summary>
    List<string> _clientIdsToDisplay;
    IEnumerable<DropdownItem>? _projects;
    List<string> _projectIdsToDisplay;
    /// <summary>
    /// The project selector starts disabled, even though all projects are loaded at startup. It is
    /// enabled only after a client change produces at least one project.
    /// </summary>
    bool _projectSelectorEnabled = false;

    /// <summary>
    /// The steps run in this order. The new client ids go into Filter, which already rebinds the
    /// grids. Then the project list is reloaded for those clients. If it turns out empty, the
    /// project selection is cleared, and that triggers a second rebind.
    /// </summary>
    private async Task SelectedClientsChanged(List<string> args)
    {
        _clientIdsToDisplay = args;

        ClientIds = args;

        // An empty list of ids produces an empty project list and so disables the selector. A null
        // value reloads every project, as at startup.
        await GetProjectSelectors(args);

        // This enumerates the chain of concatenations built by GetProjectSelectors. For example,
        // two clients with 2 and 3 projects give a count of 5, which enables the selector.
        _projectSelectorEnabled = _projects.ToList().Count > 0;

        if (!_projectSelectorEnabled)
        {
            // The display list and the filter are both cleared, so the disabled selector shows
            // nothing and the search is no longer limited to any project.
            _projectIdsToDisplay = null;
            ProjectIds = null;
        }
    }

    /// <summary>
    /// A project change copies the selection into the display list and into Filter. The ProjectIds
    /// setter then rebinds the grids.
    /// </summary>
    private void SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;

        ProjectIds = args;
    }

    /// <summary>
    /// This runs once during initialization, and the client list is never reloaded afterwards.
    /// </summary>
    private async Task GetClientSelectors()
    {
        var clients = await ClientService.GetSelector();

        _clients = clients as List<DropdownItem>;
    }

    /// <summary>
    /// When ids are given, one request per id is awaited in sequence and the results are joined in
    /// the order of the ids.
    /// </summary>
    private async Task GetProjectSelectors(List<string>? clientIds = null)
    {
        if (clientIds != null)
        {
            _projects = new List<DropdownItem>();

            foreach (var projectId in clientIds)
            {
                var projectDropdowns = await ProjectService.GetSelectorByClientId(projectId);

                // Concat is lazy, so _projects becomes a chain that is evaluated each time it is
                // enumerated, for example by the count check in SelectedClientsChanged.
                _projects = _projects.Concat(projectDropdowns);
            }
        }
        else
        {
            var projects = await ProjectService.GetSelector();

            _projects = projects;
        }
    }

    // ******************************************************
    // * FILTER

    private string SearchText
    {
        // A null search text is read as "", so the text box and DebounceAsync never receive null.
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            // OnFilter contains no await, so although the Task it returns is not awaited here,
            // both Rebind calls run before the setter returns.
            OnFilter();
        }
    }

    private List<string> ClientIds
    {
        // When Filter.ClientIds is null, the getter returns a new empty list each time. Adding to
        // that list does not change Filter; only the setter does.
        get => Filter.ClientIds != null ? Filter.ClientIds : new List<string>();
        set
        {
            Filter.ClientIds = value;
            OnFilter();
        }
    }

    private List<string> ProjectIds
    {
        // Like ClientIds, this getter returns a fresh empty list when Filter.ProjectIds is null,
        // and only the setter writes to Filter and rebinds.
        get => Filter.ProjectIds != null ? Filter.ProjectIds : new List<string>();
        set
        {
            Filter.ProjectIds = value;
            OnFilter();
        }
    }

    private List<string> SprintIds
    {
        get => Filter.SprintIds != null ? Filter.SprintIds : new List<string>();
        set
        {
            Filter.SprintIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// The switch value is stored at once, but the rebind runs about 100 ms later on a thread-pool
    /// task that the setter does not await.
    /// </summary>
    private bool SearchStories
    {
        get => _searchStories;
        set
        {
            _searchStories = value;
            _ = Task.Run(async () =>
            {
                await Task.Delay(100);

                OnFilter();
            });
        }
    }

    /// <summary>
    /// This works the same way as SearchStories: the value is stored immediately and OnFilter runs
    /// about 100 ms later from a task that is not awaited.
    /// </summary>
    private bool SearchTickets
    {
        get => _searchTickets;
        set
        {
            _searchTickets = value;
            _ = Task.Run(async () =>
            {
                await Task.Delay(100);

                OnFilter();
            });
        }
    }

    /// <summary>
    /// Each Rebind makes that grid fire its OnRead again, so every filter change runs
    /// StoryReadItems and TicketReadItems.
    /// </summary>
    private async Task OnFilter()
    {
        _storyGrid.Rebind();
        _ticketGrid.Rebind();
    }

    /// <summary>
    /// This only reruns the search with the current Filter values and resets none of them.
    /// </summary>
    public async Task ClearFilter()
    {
        OnFilter();
    }

    // ******************************************************
    // * RENDERING

    private const string StoryColor = "#06377e30";
    /// <summary>
    /// The story and ticket tints are eight-digit hex colors, so each includes an alpha channel.
    /// Cards are tinted by their source.
    /// </summary>
    private const string TicketColor = "#e4ff0030";

    /// <summary>
    /// This style is added as raw markup before the page content. Elements with the custom-ellipsis
    /// class are cut to one line with an ellipsis, and the grid name cells use that class.
    /// </summary>
    private const string EllipsisStyle = @"<style>
    div.custom-ellipsis,
    /* OnCellRender */
    .k-grid td.custom-ellipsis,
    /* OnRowRender */
    .k-grid tr.custom-ellipsis .k-table-td {
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }
</style>";

    /// <summary>
    /// Sequence numbers restart at 0 inside each RenderFragment lambda, because every fragment is
    /// built as its own frame sequence.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            layoutBuilder.AddComponentParameter(3, "Policy", "Company User");
            // The authentication state passed in is ignored, and the RenderSearchContent method
            // group serves as the fragment.
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderSearchContent));
            // Users who fail the "Company User" policy get a RedirectTo component pointing at "/",
            // and none of the search content is built.
            layoutBuilder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(0);
                redirectBuilder.AddComponentParameter(1, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The layout order is: the ellipsis style, the filter bar, the five strips, the two grids, and
    /// finally the two editors outside the row.
    /// </summary>
    private void RenderSearchContent(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(5, EllipsisStyle);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-md");

        RenderFilterBar(builder);

        // A strip is shown only when its switch is on and its list has items, so turning a switch
        // off hides the strip at once even though the list is kept.
        if (SearchStories && _storyFiles != null && _storyFiles.Any())
        {
            // Each call site has its own fixed sequence number (78, 121, 164, 191, 233) so the
            // renderer can match strips between renders.
            builder.AddContent(78, ItemStrip(_storyFiles, "overflow-x: auto;height:55px;", "100%", "450px",
                item => FileCard(StoryColor, item.File.OriginalFileName,
                    item.File.FileSize.HasValue ? FileHelper.FormatFileSize(item.File.FileSize.Value) : null,
                    item.File.Id, () => EditStory(item, "files"))));
        }

        if (SearchTickets && _ticketFiles != null && _ticketFiles.Any())
        {
            builder.AddContent(121, ItemStrip(_ticketFiles, "overflow-x: auto;height:55px;", "100%", "450px",
                item => FileCard(TicketColor, item.File.OriginalFileName,
                    item.File.FileSize.HasValue ? FileHelper.FormatFileSize(item.File.FileSize.Value) : null,
                    item.File.Id, () => EditTicket(item, "files"))));
        }

        if (SearchStories && _storyTodos != null && _storyTodos.Any())
        {
            builder.AddContent(164, ItemStrip(_storyTodos, "overflow-x: auto;height:55px;", "100%", "450px", TodoCard));
        }

        if (SearchStories && _storyComments != null && _storyComments.Any())
        {
            // The comment strips are 220px tall to fit the 200px comment cards, while the file and
            // to-do strips are 55px tall.
            builder.AddContent(191, ItemStrip(_storyComments, "overflow-x: auto;height:220px", "100%;", "400px",
                item => CommentCard(StoryColor, item.Comment.CreatedBy, item.Comment.CreatedOn, item.Comment?.Comment,
                    () => EditStory(item, "comments"))));
        }

        if (SearchTickets && _ticketComments != null && _ticketComments.Any())
        {
            builder.AddContent(233, ItemStrip(_ticketComments, "overflow-x: auto;height:220px", "100%;", "400px",
                item => CommentCard(TicketColor, item.Comment.CreatedBy, item.Comment.CreatedOn, item.Comment?.Comment,
                    () => EditTicket(item, "comments"))));
        }

        if (SearchStories)
        {
            RenderStoryGrid(builder);
        }

        if (SearchTickets)
        {
            RenderTicketGrid(builder);
        }

        builder.CloseElement();
        builder.CloseElement();

        // The editors are rendered whenever the user is authorized, whatever the switches say, so
        // their references exist after the first authorized render.
        builder.OpenComponent<StoryboardStoryEditOffcanvas>(421);
        builder.AddComponentReferenceCapture(422, component => _storyEditOffcanvas = (StoryboardStoryEditOffcanvas)component);
        builder.CloseComponent();

        builder.OpenComponent<TicketEditOffcanvas>(424);
        builder.AddComponentReferenceCapture(425, component => _ticketEditOffcanvas = (TicketEditOffcanvas)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// The filter bar holds the search box, the client and project multiselects, and the Stories
    /// and Tickets switches.
    /// </summary>
    private void RenderFilterBar(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row gy-2 mb-3");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md-12 col-lg-4");
        builder.OpenComponent<HxInputText>(14);
        builder.AddComponentParameter(15, "Placeholder", "Number, Name, Description, Comments, Files, Checklists");
        builder.AddComponentParameter(16, "Label", "Search");
        builder.AddComponentParameter(17, "LabelCssClass", "small text-muted");
        // With OnChange the value is committed when the input's change event fires, not on every
        // keystroke, so each committed edit sets SearchText once and triggers one rebind.
        builder.AddComponentParameter(18, "BindEvent", BindEvent.OnChange);
        builder.AddComponentParameter(19, "Value", SearchText);
        // The new value goes through the SearchText setter, which is what starts a new search.
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { SearchText = value; }));
        builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.AddAttribute(22, "InputGroupStartTemplate", (RenderFragment)(iconBuilder =>
        {
            iconBuilder.OpenComponent<HxIcon>(0);
            iconBuilder.AddComponentParameter(1, "CssClass", "input-group-text");
            iconBuilder.AddComponentParameter(2, "Icon", (IconBase)BootstrapIcon.Search);
            iconBuilder.CloseComponent();
        }));
        // The capture gives OnAfterRenderAsync the input to focus.
        builder.AddComponentReferenceCapture(26, component => _searchInput = (HxInputText)component);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "col-md-5 col-lg-3");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(30);
        builder.AddComponentParameter(31, "AllowFiltering", (bool?)true);
        builder.AddComponentParameter(32, "Data", _clients);
        builder.AddComponentParameter(33, "AutoSort", false);
        // The selector shows _clientIdsToDisplay, while ValueExpression points at
        // Filter.ClientIds; both are updated together in SelectedClientsChanged.
        builder.AddComponentParameter(34, "Value", _clientIdsToDisplay);
        builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedClientsChanged));
        builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.ClientIds));
        builder.AddComponentParameter(37, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(38, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(39, "EmptyText", "-all clients-");
        builder.AddComponentParameter(40, "NullDataText", "Loading...");
        builder.AddComponentParameter(41, "Label", "Clients");
        builder.AddComponentParameter(42, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "col-md-5 col-lg-3");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(46);
        builder.AddComponentParameter(47, "Data", _projects);
        // The Enabled parameter follows _projectSelectorEnabled, so projects can be picked only
        // after a client selection produced some.
        builder.AddComponentParameter(48, "Enabled", (bool?)_projectSelectorEnabled);
        builder.AddComponentParameter(49, "AutoSort", false);
        builder.AddComponentParameter(50, "Value", _projectIdsToDisplay);
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SelectedProjectsChanged));
        builder.AddComponentParameter(52, "ValueExpression", (Expression<Func<List<string>>>)(() => Filter.ProjectIds));
        builder.AddComponentParameter(53, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(54, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(55, "EmptyText", "-all projects-");
        builder.AddComponentParameter(56, "NullDataText", "Loading...");
        builder.AddComponentParameter(57, "Label", "Projects");
        builder.AddComponentParameter(58, "LabelCssClass", "small text-muted");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "col-md-2 col-lg-2 d-flex");
        builder.OpenComponent<HxSwitch>(62);
        builder.AddComponentParameter(63, "Label", "Stories");
        builder.AddComponentParameter(64, "CssClass", "me-2");
        builder.AddComponentParameter(65, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(66, "InputCssClass", "");
        builder.AddComponentParameter(67, "Value", SearchStories);
        builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { SearchStories = value; }));
        builder.AddComponentParameter(69, "ValueExpression", (Expression<Func<bool>>)(() => SearchStories));
        builder.CloseComponent();
        builder.OpenComponent<HxSwitch>(71);
        builder.AddComponentParameter(72, "Label", "Tickets");
        builder.AddComponentParameter(73, "LabelCssClass", "text-muted small");
        builder.AddComponentParameter(74, "InputCssClass", "");
        builder.AddComponentParameter(75, "Value", SearchTickets);
        builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { SearchTickets = value; }));
        builder.AddComponentParameter(77, "ValueExpression", (Expression<Func<bool>>)(() => SearchTickets));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Each strip is a single-row Telerik grid layout with one fixed-width column per item, so the
    /// items sit side by side and the outer div scrolls sideways. For example, three files at 450px
    /// give 1350px of columns inside a 55px-high div with overflow-x auto.
    /// </summary>
    private static RenderFragment ItemStrip<TItem>(List<TItem> items, string style, string rowHeight, string columnWidth, Func<TItem, RenderFragment> itemContent) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-2");
        builder.AddAttribute(2, "style", style);
        builder.OpenComponent<TelerikGridLayout>(3);
        builder.AddComponentParameter(4, "Class", "h-100");
        builder.AddAttribute(5, "GridLayoutRows", (RenderFragment)(rowsBuilder =>
        {
            rowsBuilder.OpenComponent<GridLayoutRow>(0);
            rowsBuilder.AddComponentParameter(1, "Height", rowHeight);
            rowsBuilder.CloseComponent();
        }));
        builder.AddAttribute(6, "GridLayoutColumns", (RenderFragment)(columnsBuilder =>
        {
            // Only the number of items matters here, because one column is added per item.
            foreach (var _ in items)
            {
                columnsBuilder.OpenComponent<GridLayoutColumn>(0);
                columnsBuilder.AddComponentParameter(1, "Width", columnWidth);
                columnsBuilder.CloseComponent();
            }
        }));
        builder.AddAttribute(7, "GridLayoutItems", (RenderFragment)(itemsBuilder =>
        {
            foreach (var item in items)
            {
                // Reusing the same sequence numbers inside the loop is the usual pattern, since
                // each iteration comes from the same source location.
                itemsBuilder.OpenComponent<GridLayoutItem>(0);
                itemsBuilder.AddAttribute(1, "ChildContent", itemContent(item));
                itemsBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Clicking the card opens the related story or ticket through onClick. The file size cell is
    /// left empty when no size is given.
    /// </summary>
    private RenderFragment FileCard(string backgroundColor, string fileName, string? fileSize, string fileId, Func<Task> onClick) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-select d-flex justify-content-start me-3 ps-3 pe-3");
        builder.AddAttribute(2, "style", $"background-color: {backgroundColor};; padding: 5px; border-radius: 5px;");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "me-2");
        builder.OpenComponent<HxIcon>(6);
        builder.AddComponentParameter(7, "Icon", (IconBase)BootstrapIcon.FileEarmarkText);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "flex-fill");
        builder.AddAttribute(10, "style", "text-overflow:ellipsis;");
        builder.AddContent(11, fileName);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class");
        if (fileSize != null)
        {
            builder.AddContent(14, fileSize);
        }
        builder.CloseElement();

        // The download icon sits inside a wrapper that stops click propagation, so clicking it
        // starts DownloadFile without also firing the card's onClick and opening the editor.
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "ms-2");
        builder.OpenComponent<HxTooltip>(17);
        builder.AddComponentParameter(18, "Text", "Download / View File");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenElement(0, "div");
            tooltipBuilder.AddEventStopPropagationAttribute(1, "onclick", true);
            tooltipBuilder.OpenComponent<HxIcon>(2);
            tooltipBuilder.AddComponentParameter(3, "style", "cursor: pointer;");
            tooltipBuilder.AddComponentParameter(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(fileId)));
            tooltipBuilder.AddComponentParameter(5, "Icon", (IconBase)BootstrapIcon.CloudDownload);
            tooltipBuilder.CloseComponent();
            tooltipBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    };

    private RenderFragment TodoCard(StoryboardGlobalSearchGridViewModel item) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-select d-flex justify-content-start me-3 ps-3 pe-3");
        builder.AddAttribute(2, "style", $"background-color: {StoryColor};; padding: 5px; border-radius: 5px;");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditStory(item, "todo")));

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "me-2");
        builder.OpenComponent<HxIcon>(6);
        builder.AddComponentParameter(7, "Icon", (IconBase)BootstrapIcon.CheckSquare);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "flex-fill");
        builder.AddAttribute(10, "style", "text-overflow:ellipsis;");
        builder.AddContent(11, item.ToDo?.Name);
        builder.CloseElement();

        builder.CloseElement();
    };

    /// <summary>
    /// The comment card has a header row with the author and time, and below it a 130px-high body
    /// that scrolls vertically. Clicking anywhere on the card calls onClick.
    /// </summary>
    private RenderFragment CommentCard(string backgroundColor, string createdBy, DateTime? createdOn, string? comment, Func<Task> onClick) => builder =>
    {
        builder.OpenComponent<HxCard>(0);
        builder.AddComponentParameter(1, "CssClass", "card-select me-3 mb-0");
        builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(3, "style", $"height:200px;background-color: {backgroundColor};");
        builder.AddAttribute(4, "BodyTemplate", (RenderFragment)(bodyBuilder =>
        {
            bodyBuilder.OpenElement(0, "div");
            bodyBuilder.AddAttribute(1, "class", "row small");

            bodyBuilder.OpenElement(2, "div");
            bodyBuilder.AddAttribute(3, "class", "col-md");
            bodyBuilder.OpenComponent<HxIcon>(4);
            bodyBuilder.AddComponentParameter(5, "Icon", (IconBase)BootstrapIcon.ChatLeftDots);
            bodyBuilder.AddComponentParameter(6, "CssClass", "me-2");
            bodyBuilder.CloseComponent();
            bodyBuilder.AddContent(7, " ");
            bodyBuilder.AddContent(8, createdBy);
            bodyBuilder.CloseElement();

            bodyBuilder.OpenElement(9, "div");
            bodyBuilder.AddAttribute(10, "class", "col-md");
            bodyBuilder.AddAttribute(11, "style", "text-align: right;");
            // The time is converted to local time and shown on a 12-hour clock with an AM/PM
            // marker. A null createdOn leaves the cell empty.
            bodyBuilder.AddContent(12, createdOn?.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
            bodyBuilder.CloseElement();

            bodyBuilder.CloseElement();

            bodyBuilder.OpenElement(13, "div");
            bodyBuilder.AddAttribute(14, "class", "row");
            bodyBuilder.AddAttribute(15, "style", "overflow-y: auto;height: 130px;");
            bodyBuilder.OpenElement(16, "div");
            bodyBuilder.AddAttribute(17, "class", "col-md");
            bodyBuilder.OpenElement(18, "span");
            bodyBuilder.AddAttribute(19, "class", "small");
            // The comment is cast to MarkupString, so any HTML it contains is rendered as markup
            // instead of being escaped as text.
            bodyBuilder.AddContent(20, (MarkupString)comment);
            bodyBuilder.CloseElement();
            bodyBuilder.CloseElement();
            bodyBuilder.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The grid pages 100 rows at a time, is sortable, and gets its data only from StoryReadItems.
    /// Built-in filtering is off because the filter bar drives the search.
    /// </summary>
    private void RenderStoryGrid(RenderTreeBuilder builder)
    {
        // The story grid uses sequence numbers 275 to 350, which keeps it apart from the ticket
        // grid's 351 to 419.
        builder.AddMarkupContent(275, "<div class=\"mt-2 mb-1 small text-muted\">Stories</div>");
        builder.OpenComponent<TelerikGrid<StoryboardGlobalSearchGridViewModel>>(276);
        builder.AddComponentParameter(277, "Class", "mt-0 flex-fill");
        builder.AddComponentParameter(278, "Sortable", true);
        builder.AddComponentParameter(279, "Pageable", true);
        builder.AddComponentParameter(280, "Groupable", false);
        builder.AddComponentParameter(281, "PageSize", 100);
        builder.AddComponentParameter(282, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, StoryReadItems));
        builder.AddComponentParameter(283, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(284, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(285, "NoDataTemplate", (RenderFragment)(noDataBuilder =>
        {
            noDataBuilder.AddMarkupContent(0, "<span>No Stories matching on number, name, and description found. Please adjust your filter.</span>");
        }));
        builder.AddAttribute(287, "GridColumns", SearchGridColumns(StoryNameCell, StoryStatusCell));
        // This capture is what makes _storyGrid available for OnFilter to rebind.
        builder.AddComponentReferenceCapture(350, component => _storyGrid = (TelerikGrid<StoryboardGlobalSearchGridViewModel>)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// This is the ticket twin of RenderStoryGrid, with TicketReadItems as its OnRead handler and
    /// its own reference capture for Rebind.
    /// </summary>
    private void RenderTicketGrid(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(351, "<div class=\"mt-2 mb-1 small text-muted\">Tickets</div>");
        builder.OpenComponent<TelerikGrid<TicketGlobalSearchGridViewModel>>(352);
        builder.AddComponentParameter(353, "Class", "mt-0 flex-fill");
        builder.AddComponentParameter(354, "Sortable", true);
        builder.AddComponentParameter(355, "Pageable", true);
        builder.AddComponentParameter(356, "Groupable", false);
        builder.AddComponentParameter(357, "PageSize", 100);
        builder.AddComponentParameter(358, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, TicketReadItems));
        builder.AddComponentParameter(359, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(360, "FilterMode", GridFilterMode.None);
        builder.AddAttribute(361, "NoDataTemplate", (RenderFragment)(noDataBuilder =>
        {
            noDataBuilder.AddMarkupContent(0, "<span>No Tickets matching on number, name, and description found. Please adjust your filter.</span>");
        }));
        builder.AddAttribute(363, "GridColumns", SearchGridColumns(TicketNameCell, TicketStatusCell));
        builder.AddComponentReferenceCapture(419, component => _ticketGrid = (TelerikGrid<TicketGlobalSearchGridViewModel>)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Both grids share this column layout. Client, Project and Sprint are bound by field name, so
    /// both row models must have ClientName, ProjectName and SprintName properties. Name and Status
    /// are drawn by the templates passed in.
    /// </summary>
    private static RenderFragment SearchGridColumns(RenderFragment<object> nameTemplate, RenderFragment<object> statusTemplate) => builder =>
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", "Name");
        builder.AddComponentParameter(2, "Title", "Name");
        builder.AddComponentParameter(3, "Width", "400px");
        builder.AddAttribute(4, "Template", nameTemplate);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(5);
        builder.AddComponentParameter(6, "Field", "ClientName");
        builder.AddComponentParameter(7, "Title", "Client");
        builder.AddComponentParameter(8, "Width", "140px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(9);
        builder.AddComponentParameter(10, "Field", "ProjectName");
        builder.AddComponentParameter(11, "Title", "Project");
        builder.AddComponentParameter(12, "Width", "140px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(13);
        builder.AddComponentParameter(14, "Field", "SprintName");
        builder.AddComponentParameter(15, "Title", "Sprint");
        builder.AddComponentParameter(16, "Width", "120px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(17);
        builder.AddComponentParameter(18, "Title", "Status");
        builder.AddComponentParameter(19, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
        builder.AddComponentParameter(20, "Width", "140px");
        builder.AddAttribute(21, "Template", statusTemplate);
        builder.CloseComponent();
    };

    /// <summary>
    /// Rows that are not story models render nothing. Clicking the name opens the story editor on
    /// its "details" tab.
    /// </summary>
    private RenderFragment StoryNameCell(object context) => builder =>
    {
        if (context is StoryboardGlobalSearchGridViewModel model)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "custom-ellipsis hover-link");
            builder.AddAttribute(2, "style", "cursor: pointer;");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditStory(model, "details")));
            builder.AddContent(4, model.Name);
            builder.CloseElement();
        }
    };

    /// <summary>
    /// Rows that are not ticket models render nothing. Clicking the name opens the ticket editor on
    /// its "details" tab.
    /// </summary>
    private RenderFragment TicketNameCell(object context) => builder =>
    {
        if (context is TicketGlobalSearchGridViewModel model)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "custom-ellipsis hover-link");
            builder.AddAttribute(2, "style", "cursor: pointer;");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditTicket(model, "details")));
            builder.AddContent(4, model.Name);
            builder.CloseElement();
        }
    };

    /// <summary>
    /// Five fixed status ids each get a badge color and show the row's own StatusName. Any other or
    /// null status shows StatusName as plain text without a badge.
    /// </summary>
    private RenderFragment StoryStatusCell(object context) => builder =>
    {
        var model = context as StoryboardGlobalSearchGridViewModel;

        switch (model?.StatusId)
        {
            case "71bebeca-09d4-4743-aa7c-ed87447049d0":
                builder.AddContent(0, StatusBadge(ThemeColor.Success, model.StatusName));
                break;
            case "82aa2c4f-c759-4716-9c67-937c77626095":
                builder.AddContent(1, StatusBadge(ThemeColor.Danger, model.StatusName));
                break;
            case "be850e74-3993-4922-b0cc-818481aa80f8":
                builder.AddContent(2, StatusBadge(ThemeColor.Primary, model.StatusName));
                break;
            case "29a4be04-c982-4017-a2c5-88c7bb6bd039":
                builder.AddContent(3, StatusBadge(ThemeColor.Secondary, model.StatusName));
                break;
            case "47502339-cbfb-48e3-8aa5-7fb7a6957799":
                builder.AddContent(4, StatusBadge(ThemeColor.Warning, model.StatusName));
                break;
            default:
                builder.AddContent(5, model?.StatusName);
                break;
        }
    };

    /// <summary>
    /// Unlike the story cell, the badge text is fixed per status id and StatusName is never shown.
    /// Any id not listed falls through to a dark "Other" badge.
    /// </summary>
    private RenderFragment TicketStatusCell(object context) => builder =>
    {
        var model = context as TicketGlobalSearchGridViewModel;

        switch (model.StatusId)
        {
            case "6f483585-1639-4dc9-bbf7-03f8a4b1df10":
                builder.AddContent(0, StatusBadge(ThemeColor.Primary, "In Progress"));
                break;
            case "2e03a009-554a-4704-b4b1-0afa4408b5ec":
                builder.AddContent(1, StatusBadge(ThemeColor.Secondary, "Closed"));
                break;
            case "5da88303-ee9b-44df-abc5-6914d2928780":
                builder.AddContent(2, StatusBadge(ThemeColor.Info, "Ready To Test"));
                break;
            default:
                builder.AddContent(3, StatusBadge(ThemeColor.Dark, "Other"));
                break;
        }
    };

    /// <summary>
    /// Draws a full-width rounded-pill badge in the given theme color, holding the text.
    /// </summary>
    private static RenderFragment StatusBadge(ThemeColor color, string text) => builder =>
    {
        builder.OpenComponent<HxBadge>(0);
        builder.AddComponentParameter(1, "Type", (BadgeType?)BadgeType.RoundedPill);
        builder.AddComponentParameter(2, "CssClass", "w-100");
        builder.AddComponentParameter(3, "Color", (ThemeColor?)color);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(0, text);
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// This attribute gives the page an interactive WebAssembly render mode with prerendering
    /// turned off.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
