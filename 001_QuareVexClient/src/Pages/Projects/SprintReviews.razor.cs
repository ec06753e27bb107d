/*
 * Shows a client's sprint reviews in a server-paged Telerik grid, filtered by search text and by
 * project, sprint and status multi-selects, with PDF preview, open-in-new-tab and email actions
 * for the selected rows. Every filter property setter writes into the shared Filter model and
 * calls OnFilter. OnFilter resets the grid to page one and rebinds it, which makes the grid call
 * ReadItems, and ReadItems rebuilds a request from those properties. The dropdown data is loaded
 * in OnParametersSetAsync, and the UI is built by hand in BuildRenderTree and its helper render
 * methods. The grid and offcanvas references only exist after the first render has captured them,
 * so code that runs earlier must not touch them.
 */
using System.Net.Http.Json;
using System.Linq.Expressions;
using Blazored.LocalStorage;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Projects;
using QuareVex.Client.Services.Api.SprintReviews;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.SprintReviews;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Projects;

/// <summary>
/// Two routes lead here, one scoped to a single project and one listing a whole client; the page is
/// rendered only in the browser through the nested render-mode attribute below.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/projects/client/{clientId}/project/{projectId}/sprintreviews")]
[Route("/projects/client/{clientId}/sprintreviews")]
[SprintReviews.WebAssemblyWithoutPrerenderingAttribute]
public class SprintReviews : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private ILocalStorageService LocalStorage { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IHxMessengerService MessengerService { get; set; } = default!;

    [Inject] private ProjectService ProjectService { get; set; } = default!;
    [Inject] private SprintReviewService SprintReviewService { get; set; } = default!;
    [Inject] private SprintService SprintService { get; set; } = default!;

    [Inject] private StateContainer StateContainer { get; set; } = default!;
    [Inject] private IAuthorizationService AuthService { get; set; } = default!;

    /// <summary>
    /// Bound from the route. When it is non-empty, the page preselects this project in the filter
    /// and enables the Create Sprint Review button.
    /// </summary>
    [Parameter]
    public string ProjectId { get; set; } = string.Empty;

    /// <summary>
    /// Bound from the route; it scopes the dropdown lookups and every grid request to this client.
    /// </summary>
    [Parameter]
    public string ClientId { get; set; } = string.Empty;

    /// <summary>
    /// Consulted at the start of each ReadItems call with the current search text, minimum length
    /// and delay; a true result makes that read return without supplying data.
    /// </summary>
    private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();
    private int _debounceDelay = 300;

    /// <summary>
    /// Captured during rendering and used by PreviewPdf to open the PDF viewer panel.
    /// </summary>
    private HxOffcanvas _pdfOffcanvas = default!;
    public TelerikPdfViewer PdfViewerRef { get; set; } = default!;
    /// <summary>
    /// PDF bytes bound to the viewer's Data attribute. They are replaced only when a preview
    /// request returns OK, so a failed request leaves the previous document in place.
    /// </summary>
    public byte[]? FileData { get; set; }
    /// <summary>
    /// Keeps the loader overlay visible until the first ReadItems call completes.
    /// </summary>
    private bool _initialLoad = true;

    private SprintReviewEditOffcanvas _editOffcanvas = default!;

    private EmailSprintReviewOffcanvas _emailSprintReviewOffcanvas = default!;

    /// <summary>
    /// Captured during rendering; it stays null until the grid has rendered once, which is why
    /// OnParametersSetAsync checks it before filtering.
    /// </summary>
    TelerikGrid<SprintReviewGridViewModel> _grid = default!;

    /// <summary>
    /// Holds the live filter state behind the SearchText, ProjectIds, SprintIds, StatusIds and
    /// ShowInactive properties; it is replaced wholesale on parameter changes and on Clear.
    /// </summary>
    private SprintReviewGridFilterModel Filter { get; set; } = new SprintReviewGridFilterModel();

    /// <summary>
    /// Passed to DebounceHelper together with the delay below; with 0, no search length is too
    /// short to count.
    /// </summary>
    int _minimumChars = 0;
    /// <summary>
    /// Rows currently ticked in the grid. Its count decides whether the email and PDF buttons
    /// appear in the card header.
    /// </summary>
    List<SprintReviewGridViewModel> _selectedSprintReviews = new List<SprintReviewGridViewModel>();
    private IEnumerable<DropdownItem>? _sprints;
    private IEnumerable<DropdownItem>? _projects;

    /// <summary>
    /// The lists the multi-selects display. They are kept apart from Filter so that a reset can
    /// clear what the dropdowns show while a project preselection is still applied.
    /// </summary>
    private List<string>? _sprintIdsToDisplay;
    private List<string>? _projectIdsToDisplay;

    private IEnumerable<DropdownItem>? _sprintReviewStatuses;
    private List<string>? _statusIdsToDisplay;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Runs on the first render and again whenever the route parameters change. It resets every
    /// filter and reloads the dropdown data for the current client before filtering.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Assigning through Filter directly, rather than through the ProjectIds property, avoids
        // calling OnFilter before the grid reference exists.
        Filter = new SprintReviewGridFilterModel();
        Filter.ClientId = ClientId;
        _projectIdsToDisplay = null;
        _sprintIdsToDisplay = null;
        _statusIdsToDisplay = null;

        if (ProjectId != null)
        {
            Filter.ProjectIds = new List<string>() { ProjectId };
            _projectIdsToDisplay = new List<string>() { ProjectId };
        }

        // The three lookups do not depend on each other, so they run at the same time and the page
        // waits for all of them.
        var tasks = new List<Task> { LoadProjects(), LoadSprints(), LoadSprintStatuses() };

        await Task.WhenAll(tasks);

        // On the first call the grid has not rendered yet and will read its own data; on later
        // parameter changes it must be rebound explicitly so it picks up the new filter.
        if (_grid != null)
        {
            OnFilter();
        }

        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Each of these loaders fills one dropdown source. Until it finishes, RenderFilterSelect
    /// renders an empty column in place of that select.
    /// </summary>
    private async Task LoadSprintStatuses()
    {
        _sprintReviewStatuses = await SprintReviewService.GetStatusSelectors();
    }

    private async Task LoadSprints()
    {
        _sprints = await SprintService.GetSprintsWithSprintReviewsSelectors(ClientId);
    }

    private async Task LoadProjects()
    {
        _projects = await ProjectService.GetSelectorByClientId(ClientId);
    }

    /// <summary>
    /// OnRead handler for the grid. It turns the current filter properties and the grid's paging,
    /// sorting and grouping request into one server query.
    /// </summary>
    private async Task ReadItems(GridReadEventArgs args)
    {
        // A true result means this read is dropped, and the method returns before any request is
        // sent.
        if (await DebounceHelper.DebounceAsync(SearchText, _minimumChars, _debounceDelay))
        {
            return;
        }

        // A new model is built on every read rather than sending Filter itself. The list getters
        // return empty lists instead of null, so the service always receives non-null id lists.
        var filter = new SprintReviewGridFilterModel
        {
            SearchText = SearchText,
            DataSourceRequest = args.Request,
            ShowInactive = ShowInactive,
            ClientId = ClientId,
            SprintIds = SprintIds,
            ProjectIds = ProjectIds,
            StatusIds = StatusIds,
        };

        var data = await SprintReviewService.GetSprintReviewGridModels(filter);
        // Hands the server result to the grid through args, which is how the grid receives rows
        // and totals in OnRead mode.
        data.ToTelerikDataClientResult(args);
        _initialLoad = false;
    }


    /// <summary>
    /// Each of these change handlers updates both the displayed selection and the filter. The
    /// filter setter also triggers a grid rebind.
    /// </summary>
    private void SelectedProjectsChanged(List<string> args)
    {
        _projectIdsToDisplay = args;
        ProjectIds = args;
    }

    private void SelectedSprintsChanged(List<string> args)
    {
        _sprintIdsToDisplay = args;
        SprintIds = args;
    }

    private void SelectedStatusesChanged(List<string> args)
    {
        _statusIdsToDisplay = args;
        StatusIds = args;
    }

    /// <summary>
    /// Also used as the callback when the edit offcanvas reports a new review, so a newly created
    /// review opens straight in its edit page.
    /// </summary>
    private async Task EditSprintReview(string sprintReviewId)
    {
        NavigationManager.NavigateTo($"/projects/editsprintreview/{sprintReviewId}", forceLoad: false, replace: false);
    }

    /// <summary>
    /// Opens the create panel for the current project. The header only enables this when ProjectId
    /// is non-empty.
    /// </summary>
    private async Task AddSprintReview()
    {
        await _editOffcanvas.AddEditAsync(ProjectId);
    }

    public void Dispose()
    {

    }

    /// <summary>
    /// Each filter property below writes into Filter and immediately refilters, so a single user
    /// change leads to one grid rebind. Each getter also turns a null filter value into an empty
    /// value.
    /// </summary>
    string SearchText
    {
        get => Filter.SearchText ?? "";
        set
        {
            Filter.SearchText = value;
            OnFilter();
        }
    }

    List<string> ProjectIds
    {
        get => Filter.ProjectIds ?? new List<string>();

        set
        {
            Filter.ProjectIds = value;
            OnFilter();
        }
    }

    List<string> SprintIds
    {
        get => Filter.SprintIds ?? new List<string>();

        set
        {
            Filter.SprintIds = value;
            OnFilter();
        }
    }

    List<string> StatusIds
    {
        get => Filter.StatusIds ?? new List<string>();

        set
        {
            Filter.StatusIds = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Forwarded to the server in ReadItems; changing it refilters the grid just as the other
    /// properties do.
    /// </summary>
    bool ShowInactive
    {
        get => Filter.ShowInactive;

        set
        {
            Filter.ShowInactive = value;
            OnFilter();
        }
    }

    /// <summary>
    /// Requires the captured grid reference. Setting the page back to 1 before Rebind keeps a
    /// narrower result from opening on a page that no longer exists.
    /// </summary>
    private void OnFilter()
    {
        _grid.CurrentPage = 1;
        _grid.Rebind();
    }

    /// <summary>
    /// Resets to the same state as a fresh parameter set, including the project preselection when
    /// ProjectId is set. Unlike OnParametersSetAsync, it does not reload the dropdowns.
    /// </summary>
    public void ClearFilter()
    {
        Filter = new SprintReviewGridFilterModel();
        Filter.ClientId = ClientId;
        _projectIdsToDisplay = null;
        _sprintIdsToDisplay = null;
        _statusIdsToDisplay = null;

        if (ProjectId != null)
        {
            Filter.ProjectIds = new List<string>() { ProjectId };
            _projectIdsToDisplay = new List<string>() { ProjectId };
        }

        OnFilter();
    }

    /// <summary>
    /// Stores the grid's selection as a list. An empty selection becomes a fresh empty list, which
    /// hides the selection actions in the header.
    /// </summary>
    private async Task SelectedSprinReviewsChanged(IEnumerable<SprintReviewGridViewModel> args)
    {
        var list = args.ToList();
        _selectedSprintReviews = list.Count > 0 ? list : new List<SprintReviewGridViewModel>();
    }

    private async Task ShowEmailSprintReviewPdfOffCanvas()
    {
        var models = await GenerateSprintReviewPdfRequestModels();

        await _emailSprintReviewOffcanvas.Show(models);
    }

    /// <summary>
    /// Builds one PDF request per selected row. The PDF preview, new-tab and email actions all use
    /// it.
    /// </summary>
    private async Task<List<SprintReviewPdfRequestModel>> GenerateSprintReviewPdfRequestModels()
    {
        var models = new List<SprintReviewPdfRequestModel>();

        // With nothing selected, it returns an empty list without calling the service.
        if (_selectedSprintReviews == null || !_selectedSprintReviews.Any())
        {
            return models;
        }
        
        // Details are fetched one at a time in selection order. For example, three selected rows
        // make three sequential GetSprintReviewDetailsModel calls.
        foreach (var sprintReview in _selectedSprintReviews)
        {
            // If the details come back null, the four id lists in the request are left null.
            var sprintReviewModel = await SprintReviewService.GetSprintReviewDetailsModel(sprintReview.SprintReviewId);

            models.Add(new SprintReviewPdfRequestModel()
            {
                SprintReviewId = sprintReview.SprintReviewId,
                StoriesToShow = sprintReviewModel?.SelectedStoryIds,
                TicketsToShow = sprintReviewModel?.SelectedTicketIds,
                TasksToShow = sprintReviewModel?.SelectedTaskIds,
                FeedbackItemsToShow = sprintReviewModel?.SelectedFeedbackIds
            });
        }

        return models;
    }

    /// <summary>
    /// Requests the PDF for the selected reviews and shows it in the top offcanvas viewer.
    /// </summary>
    private async Task PreviewPdf()
    {
        var models = await GenerateSprintReviewPdfRequestModels();

        var response = await SprintReviewService.CreateSprintReviewByteArray(models);

        // The body is read as JSON into byte[], which System.Text.Json expects as a base64 string.
        // Any non-OK status skips this step.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var data = await response.Content.ReadFromJsonAsync<byte[]>();

            FileData = data;
        }

        // Rerenders first so the viewer's Data attribute holds the new bytes before the panel is
        // shown.
        StateHasChanged();

        await _pdfOffcanvas.ShowAsync();
    }

    /// <summary>
    /// Hands the request models to another page through browser local storage, because a new tab
    /// does not share this component's memory.
    /// </summary>
    private async Task OpenPdfInNewTab()
    {
        var models = await GenerateSprintReviewPdfRequestModels();
        // The storage key is the list instance's hash code. Identical selections made on separate
        // clicks can therefore get different keys.
        int requestHash = models.GetHashCode();

        await LocalStorage.SetItemAsync(requestHash.ToString(), models);

        string storageKey = $"/projects/sprintreviewpdfpreview/{requestHash}";

        // Calls the browser's window.open with the preview route, which carries the storage key,
        // and the _blank target. The page at that route has to read local storage under the same
        // key.
        await JS.InvokeVoidAsync("open", storageKey, "_blank");
    }

    /// <summary>
    /// Every RenderFragment lambda starts its own sequence numbers at 0, because each fragment is
    /// diffed as a separate frame list.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(0);
            // Content is gated on the Company User authorization policy; users who fail it get the
            // RedirectTo component pointing at the site root.
            layoutBuilder.AddAttribute(1, "Policy", "Company User");
            layoutBuilder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => RenderAuthorizedContent));
            layoutBuilder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirectBuilder =>
            {
                redirectBuilder.OpenComponent<RedirectTo>(0);
                redirectBuilder.AddAttribute(1, "Url", "/");
                redirectBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the title, breadcrumb, filter card, PDF offcanvas and the edit and email
    /// offcanvases. The offcanvases are rendered all the time so their references are captured
    /// before any button uses them.
    /// </summary>
    private void RenderAuthorizedContent(RenderTreeBuilder builder)
    {
        // Raises every offcanvas variant to 90vh height, which leaves room for the 82vh PDF viewer
        // in the top panel.
        builder.AddMarkupContent(0, "<style>\r\n    .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\r\n        --bs-offcanvas-height: 90vh !important;\r\n    }\r\n</style>");

        builder.OpenComponent<EnvironmentPageTitle>(1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(0, "Project PowerTable - ");
            titleBuilder.AddContent(1, "Spark");
        }));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "row");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "col-md");
        builder.OpenComponent<HxBreadcrumb>(7);
        builder.AddAttribute(8, "Divider", ">");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(breadcrumbBuilder =>
        {
            breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(0);
            breadcrumbBuilder.AddAttribute(1, "Href", "/");
            breadcrumbBuilder.AddAttribute(2, "Text", "Home");
            breadcrumbBuilder.CloseComponent();
            breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(3);
            breadcrumbBuilder.AddAttribute(4, "Href", "/projects");
            breadcrumbBuilder.AddAttribute(5, "Text", "Projects");
            breadcrumbBuilder.CloseComponent();
            breadcrumbBuilder.OpenComponent<HxBreadcrumbItem>(6);
            breadcrumbBuilder.AddAttribute(7, "Text", "Sprint Reviews");
            breadcrumbBuilder.AddAttribute(8, "Active", true);
            breadcrumbBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md");
        builder.OpenComponent<HxCard>(14);
        builder.AddAttribute(15, "HeaderTemplate", (RenderFragment)RenderCardHeader);
        builder.AddAttribute(16, "BodyTemplate", (RenderFragment)RenderCardBody);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Top placement with a static backdrop, so a click outside the panel does not close the
        // PDF preview.
        builder.OpenComponent<HxOffcanvas>(17);
        builder.AddAttribute(18, "Placement", OffcanvasPlacement.Top);
        builder.AddAttribute(19, "Backdrop", OffcanvasBackdrop.Static);
        builder.AddAttribute(20, "BodyTemplate", (RenderFragment)(offcanvasBuilder =>
        {
            offcanvasBuilder.OpenComponent<TelerikPdfViewer>(0);
            offcanvasBuilder.AddAttribute(1, "Width", "100%");
            offcanvasBuilder.AddAttribute(2, "Height", "82vh");
            // Reads FileData at render time, which is why PreviewPdf calls StateHasChanged before
            // showing the panel.
            offcanvasBuilder.AddAttribute(3, "Data", FileData);
            offcanvasBuilder.AddAttribute(4, "Zoom", 1m);
            offcanvasBuilder.AddComponentReferenceCapture(5, reference => PdfViewerRef = (TelerikPdfViewer)reference);
            offcanvasBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(21, reference => _pdfOffcanvas = (HxOffcanvas)reference);
        builder.CloseComponent();

        builder.OpenComponent<SprintReviewEditOffcanvas>(22);
        // Once a review is created, its id goes to EditSprintReview, which navigates to the edit
        // page.
        builder.AddAttribute(23, "SprintReviewCreated", EventCallback.Factory.Create<string>(this, EditSprintReview));
        builder.AddComponentReferenceCapture(24, reference => _editOffcanvas = (SprintReviewEditOffcanvas)reference);
        builder.CloseComponent();

        builder.OpenComponent<EmailSprintReviewOffcanvas>(25);
        // Refilters the grid when the email panel closes, so row changes made by the email and
        // mark-as-delivered action show up.
        builder.AddAttribute(26, "Closed", EventCallback.Factory.Create(this, OnFilter));
        builder.AddComponentReferenceCapture(27, reference => _emailSprintReviewOffcanvas = (EmailSprintReviewOffcanvas)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// The email and PDF actions appear only while rows are selected. The create button is
    /// disabled, with an explanatory tooltip, when no project is in scope.
    /// </summary>
    private void RenderCardHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(2, "<h5>Sprint Reviews</h5>");
        builder.OpenElement(3, "div");

        // Reads the selection stored by SelectedSprinReviewsChanged; the header rerenders after
        // that handler runs.
        if (_selectedSprintReviews?.Count > 0)
        {
            builder.OpenComponent<HxButton>(4);
            builder.AddAttribute(5, "Size", ButtonSize.Small);
            builder.AddAttribute(6, "CssClass", "me-2");
            builder.AddAttribute(7, "Color", ThemeColor.Primary);
            builder.AddAttribute(8, "Icon", BootstrapIcon.EnvelopeAt);
            builder.AddAttribute(9, "Text", "Email & Mark as Delivered");
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowEmailSprintReviewPdfOffCanvas));
            builder.CloseComponent();

            builder.OpenComponent<HxDropdownButtonGroup>(11);
            builder.AddAttribute(12, "CssClass", "me-2");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(dropdownBuilder =>
            {
                dropdownBuilder.OpenComponent<HxDropdownToggleButton>(0);
                dropdownBuilder.AddAttribute(1, "Icon", BootstrapIcon.FilePdf);
                dropdownBuilder.AddAttribute(2, "Size", ButtonSize.Small);
                dropdownBuilder.AddAttribute(3, "Color", ThemeColor.Primary);
                dropdownBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(toggleBuilder => toggleBuilder.AddContent(0, "PDF Actions...")));
                dropdownBuilder.CloseComponent();

                dropdownBuilder.OpenComponent<HxDropdownMenu>(5);
                dropdownBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<HxDropdownItem>(0);
                    menuBuilder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviewPdf));
                    menuBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, "Preview")));
                    menuBuilder.CloseComponent();
                    menuBuilder.OpenComponent<HxDropdownItem>(3);
                    menuBuilder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPdfInNewTab));
                    menuBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, "Open in new tab")));
                    menuBuilder.CloseComponent();
                }));
                dropdownBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // The two branches use separate sequence ranges, 14 to 16 and 17 to 21, so the diff treats
        // the disabled and enabled buttons as different frames.
        if (string.IsNullOrWhiteSpace(ProjectId))
        {
            builder.OpenComponent<HxTooltip>(14);
            builder.AddAttribute(15, "Text", "View Sprint Reviews through a Project, to create new.");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxButton>(0);
                tooltipBuilder.AddAttribute(1, "Enabled", false);
                tooltipBuilder.AddAttribute(2, "Color", ThemeColor.Primary);
                tooltipBuilder.AddAttribute(3, "Size", ButtonSize.Small);
                tooltipBuilder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSprintReview));
                tooltipBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Create Sprint Review")));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxButton>(17);
            builder.AddAttribute(18, "Color", ThemeColor.Primary);
            builder.AddAttribute(19, "Size", ButtonSize.Small);
            builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSprintReview));
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Create Sprint Review")));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Holds the search box, the Clear button, the three filter selects and the grid.
    /// </summary>
    private void RenderCardBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "col-md-8");
        builder.OpenComponent<HxInputText>(4);
        builder.AddAttribute(5, "Placeholder", "Search");
        // With OnChange binding, SearchText is assigned only when the input commits, not on every
        // keystroke; each assignment refilters the grid.
        builder.AddAttribute(6, "BindEvent", BindEvent.OnChange);
        builder.AddAttribute(7, "Value", SearchText);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchText = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => SearchText));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "col-md-4");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-inline-flex align-items-center");
        builder.OpenComponent<HxButton>(14);
        builder.AddAttribute(15, "Text", "Clear");
        builder.AddAttribute(16, "Color", ThemeColor.Secondary);
        builder.AddAttribute(17, "Outline", true);
        builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilter));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        builder.AddAttribute(21, "style", "margin-top: 8px;");
        // Each select gets its own outer sequence, and RenderFilterSelect wraps its content in a
        // region, so its inner numbers 0 to 13 can repeat across the three calls.
        RenderFilterSelect(builder, 22, _projects, _projectIdsToDisplay, SelectedProjectsChanged, () => Filter.ProjectIds, "-all projects-", "Projects");
        RenderFilterSelect(builder, 23, _sprints, _sprintIdsToDisplay, SelectedSprintsChanged, () => Filter.SprintIds, "-all sprints-", "Sprints");
        RenderFilterSelect(builder, 24, _sprintReviewStatuses, _statusIdsToDisplay, SelectedStatusesChanged, () => Filter.StatusIds, "-all statuses-", "Statuses");
        builder.CloseElement();

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "row");
        builder.AddAttribute(27, "style", "margin-top: 20px");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "col-md");
        builder.OpenComponent<TelerikLoaderContainer>(30);
        // Shown until the first successful ReadItems clears _initialLoad. Later reads do not bring
        // it back.
        builder.AddAttribute(31, "Visible", _initialLoad);
        builder.AddAttribute(32, "Text", "Please wait...");
        builder.CloseComponent();
        builder.OpenComponent<TelerikGrid<SprintReviewGridViewModel>>(33);
        builder.AddAttribute(34, "Height", "calc(100vh - 320px)");
        builder.AddAttribute(35, "Sortable", true);
        builder.AddAttribute(36, "Pageable", true);
        builder.AddAttribute(37, "Groupable", true);
        builder.AddAttribute(38, "PageSize", 25);
        // The grid fetches data only through this handler, both on its own paging and sorting and
        // after OnFilter calls Rebind.
        builder.AddAttribute(39, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
        builder.AddAttribute(40, "SelectionMode", Telerik.Blazor.GridSelectionMode.Multiple);
        // Multiple selection feeds _selectedSprintReviews, which drives the header actions and the
        // PDF requests.
        builder.AddAttribute(41, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<SprintReviewGridViewModel>>(this, SelectedSprinReviewsChanged));
        builder.AddAttribute(42, "FilterMode", Telerik.Blazor.GridFilterMode.FilterMenu);
        builder.AddAttribute(43, "GridColumns", (RenderFragment)RenderGridColumns);
        // Captured here, and this is the reference OnFilter and OnParametersSetAsync depend on.
        builder.AddComponentReferenceCapture(44, reference => _grid = (TelerikGrid<SprintReviewGridViewModel>)reference);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one filter column; the column div is always emitted so the row layout stays fixed
    /// while data loads.
    /// </summary>
    private void RenderFilterSelect(RenderTreeBuilder builder, int sequence, IEnumerable<DropdownItem>? data, List<string>? selectedIds,
        Action<List<string>> selectedIdsChanged, Expression<Func<List<string>>> valueExpression, string emptyText, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4");

        // A null data source means the lookup has not finished, so the column stays empty and no
        // select is rendered.
        if (data != null)
        {
            builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(2);
            builder.AddAttribute(3, "Data", data);
            builder.AddAttribute(4, "AutoSort", false);
            builder.AddAttribute(5, "Value", selectedIds);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, selectedIdsChanged));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.AddAttribute(8, "TextSelector", (Func<DropdownItem, string>)(item => item.Name));
            builder.AddAttribute(9, "ValueSelector", (Func<DropdownItem, string>)(item => item.Value));
            builder.AddAttribute(10, "EmptyText", emptyText);
            builder.AddAttribute(11, "NullDataText", "Loading...");
            builder.AddAttribute(12, "Label", label);
            builder.AddAttribute(13, "LabelCssClass", "small text-muted");
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Defines the checkbox column, the data columns, the status badge column and a locked actions
    /// column.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        // With CheckBoxOnlySelection, clicking a row does not select it; only the checkbox changes
        // the selection that the PDF and email actions use.
        builder.OpenComponent<GridCheckboxColumn>(0);
        builder.AddAttribute(1, "SelectAll", true);
        builder.AddAttribute(2, "CheckBoxOnlySelection", true);
        builder.CloseComponent();

        RenderColumn(builder, 3, "SprintName", "Sprint", "140px");
        RenderColumn(builder, 4, "ClientName", "Client", "200px", EllipsisTemplate(row => row.ClientName));
        RenderColumn(builder, 5, "ProjectName", "Project", "200px", EllipsisTemplate(row => row.ProjectName));
        RenderColumn(builder, 6, "NumberOfStories", "Stories #", "140px");
        RenderColumn(builder, 7, "NumberOfTickets", "Tickets #", "140px");
        RenderColumn(builder, 8, "NumberOfTasks", "To Dos #", "140px");
        RenderColumn(builder, 9, "NumberOfFeedbackItems", "Feedback #", "140px");
        // The status column shows a badge instead of the raw StatusId value. The cast check means
        // any context that is not a row renders nothing.
        RenderColumn(builder, 10, "StatusId", "Status", "140px",
            context => cellBuilder =>
            {
                if (context is SprintReviewGridViewModel row)
                {
                    RenderStatusBadge(cellBuilder, row.StatusId);
                }
            },
            Telerik.Blazor.ColumnTextAlign.Center);

        // Locked keeps the actions column in view during horizontal scrolling; its pencil icon
        // opens the edit page for that row's review.
        builder.OpenComponent<GridColumn>(11);
        builder.AddAttribute(12, "Width", "80px");
        builder.AddAttribute(13, "Locked", true);
        builder.AddAttribute(14, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, "Actions")));
        builder.AddAttribute(15, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            if (context is SprintReviewGridViewModel model)
            {
                cellBuilder.OpenComponent<HxTooltip>(0);
                cellBuilder.AddAttribute(1, "Text", "Edit Sprint Review");
                cellBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(0);
                    tooltipBuilder.AddAttribute(1, "Icon", BootstrapIcon.PencilFill);
                    tooltipBuilder.AddAttribute(2, "style", "cursor: pointer;margin-left: 10px;");
                    tooltipBuilder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditSprintReview(model.SprintReviewId)));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a column in a region so each caller's outer sequence is independent. TextAlign and
    /// Template keep the fixed numbers 4 and 5 whether or not they are present, which lets the diff
    /// line them up.
    /// </summary>
    private static void RenderColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width,
        RenderFragment<object>? template = null, Telerik.Blazor.ColumnTextAlign? textAlign = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddAttribute(1, "Field", field);
        builder.AddAttribute(2, "Title", title);
        builder.AddAttribute(3, "Width", width);

        if (textAlign != null)
        {
            builder.AddAttribute(4, "TextAlign", textAlign);
        }

        if (template != null)
        {
            builder.AddAttribute(5, "Template", template);
        }

        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a cell template that shows the chosen text inside a custom-ellipsis div. For example,
    /// row =&gt; row.ClientName renders that row's client name in the div.
    /// </summary>
    private static RenderFragment<object> EllipsisTemplate(Func<SprintReviewGridViewModel, string?> text) =>
        context => cellBuilder =>
        {
            if (context is SprintReviewGridViewModel row)
            {
                cellBuilder.OpenElement(0, "div");
                cellBuilder.AddAttribute(1, "class", "custom-ellipsis");
                cellBuilder.AddContent(2, text(row));
                cellBuilder.CloseElement();
            }
        };

    /// <summary>
    /// Maps three fixed status ids to badges: Draft in secondary, Delivered in info and Ready in
    /// success. Each case has its own sequence number.
    /// </summary>
    private static void RenderStatusBadge(RenderTreeBuilder builder, string? statusId)
    {
        switch (statusId)
        {
            case "0e4a7119-c14e-43b0-86fc-a706bf6f2950":
                RenderBadge(builder, 0, ThemeColor.Secondary, "Draft");
                break;
            case "ccee806e-9401-479b-905d-5b0b655c1912":
                RenderBadge(builder, 1, ThemeColor.Info, "Delivered");
                break;
            case "6e7975ea-7475-4d75-8679-e07d48223693":
                RenderBadge(builder, 2, ThemeColor.Success, "Ready");
                break;
            // Any other id, including null, renders a plain secondary Unknown badge.
            default:
                builder.AddMarkupContent(3, "<span class=\"badge bg-secondary\">Unknown</span>");
                break;
        }
    }

    /// <summary>
    /// Puts the badge in a region so that its inner numbers 0 to 4 do not clash with the caller's
    /// sequence.
    /// </summary>
    private static void RenderBadge(RenderTreeBuilder builder, int sequence, ThemeColor color, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<HxBadge>(0);
        builder.AddAttribute(1, "Type", BadgeType.RoundedPill);
        builder.AddAttribute(2, "CssClass", "w-100");
        builder.AddAttribute(3, "Color", color);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Applied to this page; with prerender set to false, the component renders only inside the
    /// browser WebAssembly runtime, with no server-side render pass first.
    /// </summary>
    private sealed class WebAssemblyWithoutPrerenderingAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
    }
}
