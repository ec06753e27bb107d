/*
 * Renders a top-placed offcanvas panel that lists an application's commits shown as "In Dev, but
 * not Production", with a second tab of the work items loaded for those commits. A parent calls
 * ShowAsync with an application id. ShowAsync stores the id, loads the work-item model, then opens
 * the offcanvas through the reference captured during rendering. The commits grid fetches its rows
 * lazily through OnRead, which reads the stored id. The work-items tab binds directly to the
 * loaded model's stories and can copy them to the clipboard. Users who fail the "Company User"
 * policy are redirected to the root URL.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using QuareVex.Shared.Models.Applications;
using QuareVex.Shared.Models.ApplicationReleases;
using QuareVex.Shared.Models.Users;
using Telerik.Blazor.Components;
using QuareVex.Shared.Entities;
using QuareVex.Client.Services.Api.Applications;
using QuareVex.Client.Services.Api.Users;
using Microsoft.AspNetCore.Authorization;
using QuareVex.Client.Services.Api.Clients;
using QuareVex.Shared.Extensions;
using Microsoft.AspNetCore.Components.Authorization;
using QuareVex.Client.Helpers;
using QuareVex.Shared.Helpers;
using System;
using System.Net.NetworkInformation;
using System.Reflection.Metadata;
using QuareVex.Client.Services.Api.Environment;
using QuareVex.Client.Services.Api.Notifications;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Layouts;
using QuareVex.Client.Components.Generic;
using Telerik.Blazor;

namespace QuareVex.Client.Pages.Application
{
    /// <summary>
    /// Uses the nested attribute at the end of the class, so the component runs interactively in
    /// WebAssembly with prerendering turned off. The JS interop calls for the clipboard and
    /// window.open then always run in the browser.
    /// </summary>
    [InteractiveWebAssemblyNoPrerender]
    public class ApplicationCommitsOffcanvas : ComponentBase
    {
        [Inject] private UserService UserService { get; set; } = null!;
        [Inject] private ApplicationService ApplicationService { get; set; } = null!;
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private IHxMessengerService MessengerService { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; } = null!;

        [CascadingParameter] private Task<AuthenticationState> AuthState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Inject] protected IHxMessageBoxService MessageBox { get; set; }

        [Inject] protected DevOpsService DevOpsService { get; set; }
        [Inject] protected EnvironmentService EnvironmentService { get; set; }

        private DebounceHelper DebounceHelper { get; set; } = new DebounceHelper();

        [Parameter] public EventCallback OffcanvasClosed { get; set; }
        /// <summary>
        /// Set by ShowAsync and read by ReadItems on every grid request. It is null until ShowAsync
        /// has been called at least once.
        /// </summary>
        private string _applicationId { get; set; }


        /// <summary>
        /// Filled by LoadDataAsync. RenderWorkItemsTab binds its Stories to the work-items grid,
        /// and CopyStoryListAsync walks the same collection.
        /// </summary>
        private ApplicationReleaseWorkItemsModel _model = null;
        /// <summary>
        /// Assigned by the reference capture in RenderCommitsTab each time that grid is rendered.
        /// </summary>
        private TelerikGrid<QuareVex.Shared.Models.Applications.ApplicationCommitsGridViewModel> _grid = null;

        /// <summary>
        /// Assigned only when the authorized branch of BuildRenderTree renders. ShowAsync calls
        /// through this reference to open the panel.
        /// </summary>
        private HxOffcanvas _editOffcanvas = null;
        private TelerikGrid<ProjectStory> _storiesGrid = new TelerikGrid<ProjectStory>();
        /// <summary>
        /// Controls the loader overlay shown over the commits grid. It starts true, ReadItems sets
        /// it false after its first successful read, and nothing sets it back.
        /// </summary>
        private bool _initialLoad = true;

        private List<string> _additionalErrors = new List<string>();
        /// <summary>
        /// Passed to the tab panel as its initial tab. The value "details" matches the Id given to
        /// the commits tab.
        /// </summary>
        private string _persistentTabId = "details";

        protected override async Task OnInitializedAsync() { }

        /// <summary>
        /// The commits grid calls this through OnRead whenever it needs rows. It wraps the grid's
        /// DataSourceRequest together with the stored application id, asks ApplicationService for
        /// the matching rows, and passes the result back through the grid's event args.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            var request = new ApplicationCommitsGridFilterModel()
            {
                ApplicationId = _applicationId,
                DataSourceRequest = args.Request,
            };

            var result = await ApplicationService.GetMissingCommitsGrid(request);
            result.ToTelerikDataClientResult(args);

            // Runs only after the service call returns. If GetMissingCommitsGrid throws, this line
            // is skipped and the loader stays visible.
            _initialLoad = false;
        }


        /// <summary>
        /// Storing the id first means any grid read triggered later uses this application.
        /// LoadDataAsync is awaited before the panel opens, so the work-items tab already holds
        /// this application's model when it becomes visible.
        /// </summary>
        public async Task ShowAsync(string applicationId)
        {
            _applicationId = applicationId;
            await LoadDataAsync(applicationId);
            await _editOffcanvas.ShowAsync();
        }

        /// <summary>
        /// Replaces the whole model with the service result for the given id.
        /// </summary>
        protected async Task LoadDataAsync(string applicationId = null)
        {
            _model = await ApplicationService.GetWorkItemsFromMissingCommits(applicationId);
            // Forces a re-render so the work-items grid binds to the newly loaded Stories
            // collection.
            StateHasChanged();
        }

        /// <summary>
        /// Builds one line per story as "number - name" followed by a newline. For example, stories
        /// 12 "Login" and 15 "Export" give "12 - Login\n15 - Export\n". The text is then handed to
        /// the browser's navigator.clipboard.writeText. An empty Stories list copies an empty
        /// string.
        /// </summary>
        private async Task CopyStoryListAsync()
        {
            string storyList = "";

            foreach (var story in _model.Stories)
            {
                storyList += $"{story.StoryNumber} - {story.Name}\n";
            }

            await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", storyList);

            // Shown only after the interop call completes. If the clipboard write throws, the
            // exception propagates and no message appears.
            MessengerService.AddInformation("Items copied to clipboard");
        }

        /// <summary>
        /// Builds the component's tree by hand: a TelerikLayout wrapping an AuthorizeView, whose
        /// authorized branch holds the offcanvas with two tabs. Each builder uses its own literal
        /// sequence numbers, which Blazor's diff relies on to match frames between renders. Keep
        /// them constant and increasing within each builder when you edit.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<AuthorizeView>(2);
                // Content is gated on the named authorization policy. Policy evaluation happens in
                // AuthorizeView, not in this class.
                layoutBuilder.AddAttribute(3, "Policy", "Company User");
                layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authorizedBuilder =>
                {
                    // Overrides Bootstrap's offcanvas height variable so the top-placed panel
                    // takes 90% of the viewport height. The commits grid's "calc(90vh - 165px)"
                    // height assumes this value.
                    authorizedBuilder.AddMarkupContent(5, "<style>\n    .offcanvas, .offcanvas-xxl, .offcanvas-xl, .offcanvas-lg, .offcanvas-md, .offcanvas-sm {\n        --bs-offcanvas-height: 90vh !important;\n    }\n</style>\n");
                    authorizedBuilder.OpenComponent<HxOffcanvas>(6);
                    authorizedBuilder.AddAttribute(7, "Placement", (OffcanvasPlacement?)OffcanvasPlacement.Top);
                    // A static backdrop stops clicks outside the panel from closing it, so the
                    // close button enabled below is the way to dismiss it from the UI.
                    authorizedBuilder.AddAttribute(8, "Backdrop", (OffcanvasBackdrop?)OffcanvasBackdrop.Static);
                    authorizedBuilder.AddAttribute(9, "ShowCloseButton", (bool?)true);
                    authorizedBuilder.AddAttribute(10, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.AddMarkupContent(11, "<h5 class=\"mb-0\">Missing Commits</h5>");
                    }));
                    authorizedBuilder.AddAttribute(12, "BodyTemplate", (RenderFragment)(bodyBuilder =>
                    {
                        bodyBuilder.OpenComponent<HxTabPanel>(13);
                        bodyBuilder.AddAttribute(14, "NavVariant", NavVariant.Underline);
                        // Only the active tab's content is rendered. The commits grid, and
                        // therefore its OnRead, exists only while the "details" tab is active.
                        bodyBuilder.AddAttribute(15, "RenderMode", TabPanelRenderMode.ActiveTabOnly);
                        bodyBuilder.AddAttribute(16, "InitialActiveTabId", _persistentTabId);
                        bodyBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(tabsBuilder =>
                        {
                            tabsBuilder.OpenComponent<HxTab>(18);
                            tabsBuilder.AddAttribute(19, "Title", "In Dev, but not Production");
                            tabsBuilder.AddAttribute(20, "Id", "details");
                            // The method group is cast to RenderFragment, so the tab content is
                            // produced by RenderCommitsTab each time the tab renders.
                            tabsBuilder.AddAttribute(21, "Content", (RenderFragment)RenderCommitsTab);
                            tabsBuilder.CloseComponent();

                            tabsBuilder.OpenComponent<HxTab>(22);
                            tabsBuilder.AddAttribute(23, "Title", "Work Items");
                            tabsBuilder.AddAttribute(24, "Id", "workitems");
                            tabsBuilder.AddAttribute(25, "Content", (RenderFragment)RenderWorkItemsTab);
                            tabsBuilder.CloseComponent();
                        }));
                        bodyBuilder.CloseComponent();
                    }));
                    // Captures the HxOffcanvas instance into _editOffcanvas for ShowAsync. This
                    // happens only on the authorized path.
                    authorizedBuilder.AddComponentReferenceCapture(26, value => _editOffcanvas = (HxOffcanvas)value);
                    authorizedBuilder.CloseComponent();
                }));
                // Users who fail the policy get a RedirectTo component pointing at "/" instead of
                // the panel.
                layoutBuilder.AddAttribute(27, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => notAuthorizedBuilder =>
                {
                    notAuthorizedBuilder.OpenComponent<RedirectTo>(28);
                    notAuthorizedBuilder.AddAttribute(29, "Url", "/");
                    notAuthorizedBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the commits tab: a loader overlay followed by a Telerik grid that is read-only
        /// apart from its row click. The grid gets its data through OnRead rather than a bound Data
        /// collection.
        /// </summary>
        private void RenderCommitsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "margin-top: 20px");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");

            builder.OpenComponent<TelerikLoaderContainer>(5);
            // Visibility follows _initialLoad, so the "Please wait..." overlay covers only the
            // period before the first read completes.
            builder.AddAttribute(6, "Visible", _initialLoad);
            builder.AddAttribute(7, "Text", "Please wait...");
            builder.CloseComponent();

            builder.OpenComponent<TelerikGrid<QuareVex.Shared.Models.Applications.ApplicationCommitsGridViewModel>>(8);
            // Subtracts 165px from the 90vh panel height set in the style block, leaving room for
            // the offcanvas header and the tab strip.
            builder.AddAttribute(9, "Height", "calc(90vh - 165px)");
            builder.AddAttribute(10, "Class", "grid-selectable");
            builder.AddAttribute(11, "Sortable", false);
            builder.AddAttribute(12, "Pageable", false);
            builder.AddAttribute(13, "Groupable", false);
            // Binds the grid's data requests to ReadItems. Sorting, paging, grouping and filtering
            // are all disabled, so each request carries no user-chosen sort, page or filter.
            builder.AddAttribute(14, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
            builder.AddAttribute(15, "SelectionMode", GridSelectionMode.None);
            builder.AddAttribute(16, "FilterMode", GridFilterMode.None);
            builder.AddAttribute(17, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, (GridRowClickEventArgs args) =>
            {
                var commit = (QuareVex.Shared.Models.Applications.ApplicationCommitsGridViewModel)args.Item;
                // Opens the clicked commit's Url in a new browser tab. The interop task is
                // discarded rather than awaited, so the click handler does not wait for it and any
                // interop error is not observed here.
                _ = JSRuntime.InvokeVoidAsync("open", commit.Url, "_blank");
            }));
            builder.AddAttribute(18, "GridColumns", (RenderFragment)(columnsBuilder =>
            {
                columnsBuilder.OpenComponent<GridColumn>(19);
                columnsBuilder.AddAttribute(20, "Field", "CommitDate");
                columnsBuilder.AddAttribute(21, "Title", "Date");
                columnsBuilder.AddAttribute(22, "Width", "190px");
                columnsBuilder.AddAttribute(23, "Template", (RenderFragment<object>)(context => cellBuilder =>
                {
                    // The pattern match skips rendering for any item that is not a commit row. A
                    // null CommitDate renders an empty span.
                    if (context is QuareVex.Shared.Models.Applications.ApplicationCommitsGridViewModel commit)
                    {
                        cellBuilder.OpenElement(24, "span");
                        // Converts the commit date to the local time zone of the running client
                        // before display.
                        cellBuilder.AddContent(25, commit.CommitDate?.ToLocalTime());
                        cellBuilder.CloseElement();
                    }
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(26);
                // AuthorName and Comment have no template, so the grid renders those fields'
                // values directly.
                columnsBuilder.AddAttribute(27, "Field", "AuthorName");
                columnsBuilder.AddAttribute(28, "Title", "User");
                columnsBuilder.AddAttribute(29, "Width", "190px");
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<GridColumn>(30);
                columnsBuilder.AddAttribute(31, "Field", "Comment");
                columnsBuilder.AddAttribute(32, "Title", "Comment");
                columnsBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(33, value => _grid = (TelerikGrid<QuareVex.Shared.Models.Applications.ApplicationCommitsGridViewModel>)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the work-items tab: a card whose header holds a clipboard icon for copying the
        /// story list and whose body holds a grid bound in memory to _model.Stories.
        /// </summary>
        private void RenderWorkItemsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.AddAttribute(2, "style", "margin-top: 20px");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md");

            builder.OpenComponent<HxCard>(5);
            builder.AddAttribute(6, "CssClass", "");
            builder.AddAttribute(7, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(8, "div");
                headerBuilder.AddAttribute(9, "class", "d-flex w-100 justify-content-between");
                headerBuilder.OpenElement(10, "div");
                headerBuilder.AddMarkupContent(11, "\n    Stories / Features\n    ");
                headerBuilder.OpenElement(12, "span");
                headerBuilder.AddAttribute(13, "class", "ms-2");
                headerBuilder.OpenComponent<HxTooltip>(14);
                headerBuilder.AddAttribute(15, "Text", "Copy Story List");
                headerBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(17);
                    tooltipBuilder.AddAttribute(18, "style", "cursor: pointer;");
                    tooltipBuilder.AddAttribute(19, "Icon", (IconBase)BootstrapIcon.Clipboard);
                    // The lambda returns the task from CopyStoryListAsync, so the event callback
                    // awaits the copy and re-renders after it finishes.
                    tooltipBuilder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => CopyStoryListAsync()));
                    tooltipBuilder.CloseComponent();
                }));
                headerBuilder.CloseComponent();
                headerBuilder.CloseElement();
                headerBuilder.CloseElement();
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(21, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenComponent<TelerikGrid<ProjectStory>>(22);
                // Sorting is enabled here, unlike the commits grid. Because the grid is bound
                // through Data, it sorts the in-memory Stories collection itself.
                bodyBuilder.AddAttribute(23, "Sortable", true);
                bodyBuilder.AddAttribute(24, "Pageable", false);
                bodyBuilder.AddAttribute(25, "Groupable", false);
                bodyBuilder.AddAttribute(26, "PageSize", 25);
                // Binds directly to the loaded model's stories. Calling StateHasChanged after
                // LoadDataAsync is what refreshes this binding.
                bodyBuilder.AddAttribute(27, "Data", (IEnumerable<ProjectStory>)_model.Stories);
                bodyBuilder.AddAttribute(28, "SelectionMode", GridSelectionMode.Single);
                bodyBuilder.AddAttribute(29, "FilterMode", GridFilterMode.None);
                bodyBuilder.AddAttribute(30, "Class", "grid-no-scroll");
                bodyBuilder.AddAttribute(31, "GridColumns", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(32);
                    columnsBuilder.AddAttribute(33, "Field", "Name");
                    columnsBuilder.AddAttribute(34, "Title", "Name");
                    columnsBuilder.AddAttribute(35, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var story = context as ProjectStory;
                        cellBuilder.OpenElement(36, "div");
                        // Shows the story number and name in one cell, in the same "number - name"
                        // form the clipboard copy uses.
                        cellBuilder.AddContent(37, story.StoryNumber.ToString() + " - " + story.Name);
                        cellBuilder.CloseElement();
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(38);
                    columnsBuilder.AddAttribute(39, "Field", "DateCompletedUtc");
                    columnsBuilder.AddAttribute(40, "Title", "Date Completed");
                    columnsBuilder.AddAttribute(41, "Width", "140px");
                    columnsBuilder.AddAttribute(42, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                    columnsBuilder.AddAttribute(43, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var story = context as ProjectStory;
                        // Stories without a completion date leave the cell empty. Otherwise the
                        // UTC value is converted to local time and formatted with the current
                        // culture's short date pattern "d".
                        if (story.DateCompletedUtc.HasValue)
                        {
                            cellBuilder.AddContent(44, story.DateCompletedUtc.Value.ToLocalTime().ToString("d"));
                        }
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(45);
                    columnsBuilder.AddAttribute(46, "Field", "StatusId");
                    columnsBuilder.AddAttribute(47, "Title", "Status");
                    columnsBuilder.AddAttribute(48, "Width", "140px");
                    columnsBuilder.AddAttribute(49, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                    columnsBuilder.AddAttribute(50, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        // Maps each listed status id string to a badge color and label. Any id
                        // that matches no case, including a null StatusId, falls to the default
                        // "Other" badge, which shares its dark color with the first case.
                        switch ((context as ProjectStory).StatusId)
                        {
                            case "be850e74-3993-4922-b0cc-818481aa80f8":
                                RenderStatusBadge(cellBuilder, ThemeColor.Dark, "Planned");
                                break;
                            case "29a4be04-c982-4017-a2c5-88c7bb6bd039":
                                RenderStatusBadge(cellBuilder, ThemeColor.Info, "In Progress");
                                break;
                            case "71bebeca-09d4-4743-aa7c-ed87447049d0":
                                RenderStatusBadge(cellBuilder, ThemeColor.Success, "Completed");
                                break;
                            case "47502339-cbfb-48e3-8aa5-7fb7a6957799":
                                RenderStatusBadge(cellBuilder, ThemeColor.Warning, "Ready For QA");
                                break;
                            case "82aa2c4f-c759-4716-9c67-937c77626095":
                                RenderStatusBadge(cellBuilder, ThemeColor.Danger, "Impediment");
                                break;
                            default:
                                RenderStatusBadge(cellBuilder, ThemeColor.Dark, "Other");
                                break;
                        }
                    }));
                    columnsBuilder.CloseComponent();
                }));
                // Shown by the grid when Stories has no items.
                bodyBuilder.AddAttribute(51, "NoDataTemplate", (RenderFragment)(noDataBuilder =>
                {
                    noDataBuilder.AddMarkupContent(52, "<span>No stories in this release</span>");
                }));
                bodyBuilder.AddComponentReferenceCapture(53, value => _storiesGrid = (TelerikGrid<ProjectStory>)value);
                bodyBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a full-width rounded-pill badge with the given color and text into the caller's
        /// builder. Each cell template calls it exactly once per render, so its own sequence
        /// numbers 0 to 5 do not clash within that cell.
        /// </summary>
        private static void RenderStatusBadge(RenderTreeBuilder builder, ThemeColor color, string text)
        {
            builder.OpenComponent<HxBadge>(0);
            builder.AddAttribute(1, "Type", (BadgeType?)BadgeType.RoundedPill);
            builder.AddAttribute(2, "CssClass", "w-100");
            builder.AddAttribute(3, "Color", (ThemeColor?)color);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(badgeBuilder =>
            {
                badgeBuilder.AddContent(5, text);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Passing false to InteractiveWebAssemblyRenderMode turns off prerendering for components
        /// marked with this attribute, which lets the class-level attribute select client-only
        /// WebAssembly rendering.
        /// </summary>
        private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
