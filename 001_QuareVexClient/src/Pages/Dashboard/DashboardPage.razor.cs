/*
 * Builds the dashboard page as a hand-written render tree, loading summary counts and per-user
 * chart data from the dashboard service and redrawing when the user changes the filter or the
 * workload view. LoadData starts nine service calls at once, waits for all of them, and only then
 * copies the results into fields. BuildRenderTree and BuildAuthorizedContent read those fields on
 * every render. The filter dropdown's change handler reloads the data. The radio list only changes
 * which workload chart the switch emits, so it needs no reload. Until the first load finishes, the
 * page shows the initial "0" totals and empty charts.
 */
using QuareVex.Client.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using QuareVex.Client.Services.Api;
using QuareVex.Shared.Models.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Havit.Blazor.Components.Web.Bootstrap;
using Agilx.Extensions;
using QuareVex.Client.Components.Generic;
using QuareVex.Client.Components.Generic.Environment;
using QuareVex.Client.Services.Api.Dashboard;
using QuareVex.Shared.Models.Dashboard;

namespace QuareVex.Client.Pages.Dashboard;

[Authorize]
[Route("/Dashboard")]
[Layout(typeof(MainLayout))]
[RenderModeInteractiveWebAssembly(prerender: false)]
public partial class DashboardPage : ComponentBase
{
    /// <summary>
    /// Supplies every number and series the page shows; LoadData is the only member that calls it.
    /// </summary>
    [Inject] protected DashboardService DashboardService { get; set; }

    /// <summary>
    /// Each list feeds one donut chart by reflection on its items' Name, Value and IsSeparated
    /// properties. LoadData replaces each list with a new one rather than filling it.
    /// </summary>
    public List<NameTotalDataModel> UserAssignedStoriesData = new List<NameTotalDataModel>();
    public List<NameTotalDataModel> UserCompletedStoriesData = new List<NameTotalDataModel>();
    public List<NameTotalDataModel> UserCompletedOnTimeStoriesData = new List<NameTotalDataModel>();
    
    /// <summary>
    /// Each inner list is one project's series for the stacked workload column chart. Its items
    /// share a Group, which becomes the series name.
    /// </summary>
    public List<List<NameTotalDataModel>> UserAssignedStoriesDataByProjects = new List<List<NameTotalDataModel>>();
    
    /// <summary>
    /// Has the same shape as the nested story list but holds decimal values; it drives the hours
    /// chart, whose columns are not stacked.
    /// </summary>
    public List<List<NameTotalDataModelDecimal>> UserAssignedStoriesEstimateDataByProjects = new List<List<NameTotalDataModelDecimal>>();

    /// <summary>
    /// Totals are kept as strings and written into the cards unchanged, so whatever text the
    /// service returns is what appears.
    /// </summary>
    private string _totalOpenTickets = "0";
    private string _totalIncompleteStories = "0";
    private string _totalUnassignedStories = "0";
    private string _totalUnplannedStories = "0";

    /// <summary>
    /// Holds the selected filter as text because HxSelect binds string values. LoadData turns it
    /// back into the enum with Enum.Parse, which accepts a numeric string and returns the member
    /// with that underlying value.
    /// </summary>
    private string _filterOption = "2";
    /// <summary>
    /// Turns every DashboardFilterOptions member into a dropdown item, with its numeric value as
    /// text and its display name as label. Sorting is by that text, and AutoSort is off on the
    /// select, so this order is the order shown.
    /// </summary>
    private List<DropdownItem> _filterOptions = Enum<DashboardFilterOptions>.ToFriendlyListUsingDisplay
        .Select(m => new DropdownItem()
            {
                Value = m.Value.ToString(),
                Name = m.Name
            })
        .OrderBy(m => m.Value)
        .ToList();

    /// <summary>
    /// Selects which workload chart the switch in BuildAuthorizedContent renders: 1 gives story
    /// counts and 2 gives estimated hours. Any other value renders no chart.
    /// </summary>
    private int _selectedWorkloadRadioOption = 1;

    private List<WorkloadRadioOption> _workloadRadioOptions = new List<WorkloadRadioOption>()
    {
        new WorkloadRadioOption(){Id = 1, Name = "Total Stories"},
        new WorkloadRadioOption(){Id = 2, Name = "Estimated Hours"}
    };

    /// <summary>
    /// Serves as the item type for the radio list: Id is the bound value and Name is the label.
    /// </summary>
    public class WorkloadRadioOption
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;

    private TelerikChart _storiesCompletedOnTimeChart;

    /// <summary>
    /// The first render happens while this await is pending, so the page appears with default
    /// values and re-renders once LoadData completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        
        await LoadData();
    }

    /// <summary>
    /// Fetches all nine datasets for the current filter. The four totals ignore the filter, and the
    /// five chart datasets use it.
    /// </summary>
    private async Task LoadData()
    {
        // Parsed once and shared by all filtered calls, so every chart reflects the same filter.
        var filter = Enum.Parse<DashboardFilterOptions>(_filterOption);
        // Every call is started before any is awaited, so the requests run concurrently instead of
        // one after another.
        var totalOpenTicketsTask = DashboardService.GetTotalOpenTickets();
        var totalIncompleteStoriesTask = DashboardService.GetTotalIncompleteStories();
        var totalUnassignedStoriesTask = DashboardService.GetTotalUnassignedStories();
        var totalUnplannedStoriesTask = DashboardService.GetTotalUnplannedStories();
        var assignedStoriesTask = DashboardService.GetUserStoryAssignments(filter);
        var assignedStoriesByProjectsTask = DashboardService.GetUserStoryAssignmentsByProject(filter);
        var assignedStoriesEstimateByProjectsTask = DashboardService.GetUserStoryEstimatesByProject(filter);
        var completedStoriesTask = DashboardService.GetUserStoryCompleted(filter);
        var completedOnTimeStoriesTask = DashboardService.GetUserStoryCompletedOnTime(filter);
        
        // If any call fails, WhenAll throws here before any field is assigned, so the page keeps
        // showing the previous data in full rather than a mix.
        await Task.WhenAll(totalOpenTicketsTask, totalIncompleteStoriesTask,totalUnassignedStoriesTask, totalUnplannedStoriesTask, assignedStoriesTask, assignedStoriesByProjectsTask, assignedStoriesEstimateByProjectsTask, completedStoriesTask, completedOnTimeStoriesTask);

        // Every task has completed by this point, so Result returns right away without blocking
        // the browser thread.
        _totalOpenTickets = totalOpenTicketsTask.Result;
        _totalIncompleteStories = totalIncompleteStoriesTask.Result;
        _totalUnassignedStories = totalUnassignedStoriesTask.Result;
        _totalUnplannedStories = totalUnplannedStoriesTask.Result;
        UserAssignedStoriesData = assignedStoriesTask.Result;
        UserAssignedStoriesDataByProjects = assignedStoriesByProjectsTask.Result;
        UserAssignedStoriesEstimateDataByProjects = assignedStoriesEstimateByProjectsTask.Result;
        UserCompletedStoriesData = completedStoriesTask.Result;
        UserCompletedOnTimeStoriesData = completedOnTimeStoriesTask.Result;
    }

    /// <summary>
    /// Stores the new value first, because LoadData reads _filterOption rather than taking a
    /// parameter. The EventCallback bound to this component then re-renders once the reload
    /// finishes.
    /// </summary>
    private async Task OnFilterOptionChanged(string arg)
    {
        _filterOption = arg;
        await LoadData();
    }

    /// <summary>
    /// Places the page title first, then a layout whose content depends on authorization. Sequence
    /// numbers are fixed literals so the renderer can match elements between renders, so keep them
    /// unique within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EnvironmentPageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Dashboard")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikLayout>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AuthorizeView>(6);
            // The authorized content appears only if the user meets the named policy, on top of
            // the [Authorize] attribute on the class.
            layout.AddComponentParameter(7, "Policy", "Company User");
            // The authentication state is not used; the delegate only forwards the builder to
            // BuildAuthorizedContent.
            layout.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content => BuildAuthorizedContent(content)));
            // Users who fail the policy get a RedirectTo component with Url set to "/" instead of
            // dashboard content.
            layout.AddAttribute(211, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => redirect =>
            {
                redirect.OpenComponent<RedirectTo>(212);
                redirect.AddComponentParameter(213, "Url", "/");
                redirect.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits, in order, the header with the filter dropdown, four total cards, three donut charts,
    /// and the workload radio list followed by the chosen workload chart. Opens and closes must
    /// stay balanced, or the render tree becomes invalid.
    /// </summary>
    private void BuildAuthorizedContent(RenderTreeBuilder content)
    {
        content.OpenElement(9, "div");
        content.AddAttribute(10, "class", "page-header");
        // The whitespace in this markup is written out verbatim around the header text.
        content.AddMarkupContent(11, "\r\n                Dashboard\r\n\r\n                ");
        content.OpenElement(12, "div");
        content.AddAttribute(13, "style", "float:right;");
        // The select binds string values and uses DropdownItem only to supply labels and values.
        content.OpenComponent<HxSelect<string, DropdownItem>>(14);
        content.AddComponentParameter(15, "Data", _filterOptions);
        content.AddComponentParameter(16, "AutoSort", false);
        content.AddComponentParameter(17, "Value", _filterOption);
        // Supplies the bound field's expression, which HxSelect requires alongside Value and
        // ValueChanged.
        content.AddComponentParameter(18, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _filterOption));
        content.AddComponentParameter(19, "TextSelector", new Func<DropdownItem, string>(p => p.Name));
        content.AddComponentParameter(20, "ValueSelector", new Func<DropdownItem, string>(p => p.Value));
        // Turns off the empty choice, so a filter is always selected and Enum.Parse always
        // receives a value from the list.
        content.AddComponentParameter(21, "Nullable", (bool?)false);
        // Uses an explicit callback instead of two-way binding so that changing the selection also
        // triggers a reload.
        content.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, s => OnFilterOptionChanged(s)));
        content.CloseComponent();
        content.CloseElement();
        content.CloseElement();

        // Shows four equal-width cards in a row, each a large bold number over a muted caption.
        content.OpenElement(24, "div");
        content.AddAttribute(25, "class", "d-flex justify-content-center gap-3 mb-4 mt-3");

        content.OpenComponent<HxCard>(26);
        content.AddComponentParameter(27, "CssClass", "w-100");
        content.AddAttribute(28, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(29, "div");
            body.AddAttribute(30, "class", "fs-1 fw-bold text-center");
            // AddContent writes the value as text, so a returned string is shown escaped rather
            // than interpreted as markup.
            body.AddContent(31, _totalOpenTickets);
            body.CloseElement();
            body.AddMarkupContent(33, "<div class=\"text-muted text-center\">Open Tickets</div>");
        }));
        content.CloseComponent();

        content.OpenComponent<HxCard>(35);
        content.AddComponentParameter(36, "CssClass", "w-100");
        content.AddAttribute(37, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(38, "div");
            body.AddAttribute(39, "class", "fs-1 fw-bold text-center");
            body.AddContent(40, _totalUnassignedStories);
            body.CloseElement();
            body.AddMarkupContent(42, "<div class=\"text-muted text-center\">Unassigned Stories</div>");
        }));
        content.CloseComponent();

        content.OpenComponent<HxCard>(44);
        content.AddComponentParameter(45, "CssClass", "w-100");
        content.AddAttribute(46, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(47, "div");
            body.AddAttribute(48, "class", "fs-1 fw-bold text-center");
            body.AddContent(49, _totalUnplannedStories);
            body.CloseElement();
            body.AddMarkupContent(51, "<div class=\"text-muted text-center\">Unplanned Stories</div>");
        }));
        content.CloseComponent();

        content.OpenComponent<HxCard>(53);
        content.AddComponentParameter(54, "CssClass", "w-100");
        content.AddAttribute(55, "BodyTemplate", (RenderFragment)(body =>
        {
            body.OpenElement(56, "div");
            body.AddAttribute(57, "class", "fs-1 fw-bold text-center");
            body.AddContent(58, _totalIncompleteStories);
            body.CloseElement();
            body.AddMarkupContent(60, "<div class=\"text-muted text-center\">Incomplete Stories</div>");
        }));
        content.CloseComponent();

        content.CloseElement();

        // Shows three donut charts side by side in a row, each one third wide on medium screens
        // and wider.
        content.OpenElement(62, "div");
        content.AddAttribute(63, "class", "row");

        content.OpenElement(64, "div");
        content.AddAttribute(65, "class", "col-md-4");
        // This donut, like the other two, hides its legend and labels each slice outside its edge
        // instead.
        content.OpenComponent<TelerikChart>(66);
        content.AddAttribute(67, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartTitle>(68);
            chart.AddComponentParameter(69, "Text", "Stories To Complete");
            chart.CloseComponent();
            chart.OpenComponent<ChartLegend>(71);
            chart.AddComponentParameter(72, "Visible", (bool?)false);
            chart.AddComponentParameter(73, "Position", (ChartLegendPosition?)ChartLegendPosition.Bottom);
            chart.CloseComponent();
            chart.OpenComponent<ChartSeriesItems>(75);
            chart.AddAttribute(76, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<ChartSeries>(77);
                items.AddComponentParameter(78, "Type", (ChartSeriesType?)ChartSeriesType.Donut);
                // List<NameTotalDataModel> converts to IEnumerable<object> through interface
                // covariance, so no copy is made.
                items.AddComponentParameter(79, "Data", (IEnumerable<object>)UserAssignedStoriesData);
                // Field names here are matched by the chart at run time, so renaming these model
                // properties breaks the chart without a compile error. A slice is drawn pulled out
                // when its IsSeparated is true.
                items.AddComponentParameter(80, "ExplodeField", "IsSeparated");
                items.AddComponentParameter(81, "Field", "Value");
                items.AddComponentParameter(82, "CategoryField", "Name");
                items.AddAttribute(83, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartSeriesLabels>(84);
                    series.AddComponentParameter(85, "Position", (ChartSeriesLabelsPosition?)ChartSeriesLabelsPosition.OutsideEnd);
                    series.AddComponentParameter(86, "Visible", (bool?)true);
                    series.AddComponentParameter(87, "Background", "transparent");
                    // Uses the chart's client-side template syntax to build each label from the
                    // data item. For example, Name "A" and Value 5 gives the label "A - 5".
                    series.AddComponentParameter(88, "Template", "#= dataItem.Name # - #= dataItem.Value #");
                    series.CloseComponent();
                }));
                items.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        content.CloseComponent();
        content.CloseElement();

        // Has the same structure as the first donut but is bound to the completed-stories list.
        content.OpenElement(90, "div");
        content.AddAttribute(91, "class", "col-md-4");
        content.OpenComponent<TelerikChart>(92);
        content.AddAttribute(93, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartTitle>(94);
            chart.AddComponentParameter(95, "Text", "Stories Completed");
            chart.CloseComponent();
            chart.OpenComponent<ChartLegend>(97);
            chart.AddComponentParameter(98, "Visible", (bool?)false);
            chart.AddComponentParameter(99, "Position", (ChartLegendPosition?)ChartLegendPosition.Bottom);
            chart.CloseComponent();
            chart.OpenComponent<ChartSeriesItems>(101);
            chart.AddAttribute(102, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<ChartSeries>(103);
                items.AddComponentParameter(104, "Type", (ChartSeriesType?)ChartSeriesType.Donut);
                items.AddComponentParameter(105, "Data", (IEnumerable<object>)UserCompletedStoriesData);
                items.AddComponentParameter(106, "ExplodeField", "IsSeparated");
                items.AddComponentParameter(107, "Field", "Value");
                items.AddComponentParameter(108, "CategoryField", "Name");
                items.AddAttribute(109, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartSeriesLabels>(110);
                    series.AddComponentParameter(111, "Position", (ChartSeriesLabelsPosition?)ChartSeriesLabelsPosition.OutsideEnd);
                    series.AddComponentParameter(112, "Visible", (bool?)true);
                    series.AddComponentParameter(113, "Background", "transparent");
                    series.AddComponentParameter(114, "Template", "#= dataItem.Name # - #= dataItem.Value #");
                    series.CloseComponent();
                }));
                items.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        content.CloseComponent();
        content.CloseElement();

        // Has the same structure again, bound to the on-time list. This is the only chart whose
        // component reference is captured.
        content.OpenElement(116, "div");
        content.AddAttribute(117, "class", "col-md-4");
        content.OpenComponent<TelerikChart>(118);
        content.AddAttribute(119, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartTitle>(120);
            chart.AddComponentParameter(121, "Text", "Stories Completed On Time");
            chart.CloseComponent();
            chart.OpenComponent<ChartLegend>(123);
            chart.AddComponentParameter(124, "Visible", (bool?)false);
            chart.AddComponentParameter(125, "Position", (ChartLegendPosition?)ChartLegendPosition.Bottom);
            chart.CloseComponent();
            chart.OpenComponent<ChartSeriesItems>(127);
            chart.AddAttribute(128, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<ChartSeries>(129);
                items.AddComponentParameter(130, "Type", (ChartSeriesType?)ChartSeriesType.Donut);
                items.AddComponentParameter(131, "Data", (IEnumerable<object>)UserCompletedOnTimeStoriesData);
                items.AddComponentParameter(132, "ExplodeField", "IsSeparated");
                items.AddComponentParameter(133, "Field", "Value");
                items.AddComponentParameter(134, "CategoryField", "Name");
                items.AddAttribute(135, "ChildContent", (RenderFragment)(series =>
                {
                    series.OpenComponent<ChartSeriesLabels>(136);
                    series.AddComponentParameter(137, "Position", (ChartSeriesLabelsPosition?)ChartSeriesLabelsPosition.OutsideEnd);
                    series.AddComponentParameter(138, "Visible", (bool?)true);
                    series.AddComponentParameter(139, "Background", "transparent");
                    series.AddComponentParameter(140, "Template", "#= dataItem.Name # - #= dataItem.Value #");
                    series.CloseComponent();
                }));
                items.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        content.AddComponentReferenceCapture(141, chartReference => _storiesCompletedOnTimeChart = (TelerikChart)chartReference);
        content.CloseComponent();
        content.CloseElement();

        content.CloseElement();

        // Holds the view toggle and the single workload chart, spanning the full width beneath the
        // donuts.
        content.OpenElement(143, "div");
        content.AddAttribute(144, "class", "row mt-3");
        content.OpenElement(145, "div");
        content.AddAttribute(146, "class", "col-12");

        content.OpenElement(147, "div");
        content.AddAttribute(148, "class", "w-100 mb-2");
        content.AddAttribute(149, "style", "text-align: center;");
        // Binds the Id of each WorkloadRadioOption; with AutoSort off, the options keep their
        // listed order.
        content.OpenComponent<HxRadioButtonList<int, WorkloadRadioOption>>(150);
        content.AddComponentParameter(151, "AutoSort", false);
        content.AddComponentParameter(152, "Data", _workloadRadioOptions);
        content.AddComponentParameter(153, "ItemTextSelector", new Func<WorkloadRadioOption, string>(m => m.Name));
        content.AddComponentParameter(154, "ItemValueSelector", new Func<WorkloadRadioOption, int>(m => m.Id));
        content.AddComponentParameter(155, "Inline", true);
        content.AddComponentParameter(156, "Value", _selectedWorkloadRadioOption);
        // Only updates the field. The EventCallback bound to this component re-renders, and the
        // switch below then emits the other chart without any reload.
        content.AddComponentParameter(157, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _selectedWorkloadRadioOption = value));
        content.AddComponentParameter(158, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => _selectedWorkloadRadioOption));
        content.CloseComponent();
        content.CloseElement();

        // Emits only one chart. Switching views removes one chart component and creates the other,
        // since their sequence numbers differ.
        switch (_selectedWorkloadRadioOption)
        {
            case 1:
                content.OpenComponent<TelerikChart>(159);
                content.AddAttribute(160, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<ChartTitle>(161);
                    chart.AddComponentParameter(162, "Text", "Stories To Complete By Project Per User (Workload)");
                    chart.CloseComponent();
                    chart.OpenComponent<ChartSeriesItems>(164);
                    chart.AddAttribute(165, "ChildContent", (RenderFragment)(items =>
                    {
                        // Adds one column series per project. Reusing the same sequence numbers on
                        // each loop pass is allowed, because the items are matched by their order.
                        foreach (var projectData in UserAssignedStoriesDataByProjects)
                        {
                            items.OpenComponent<ChartSeries>(166);
                            items.AddComponentParameter(167, "Type", (ChartSeriesType?)ChartSeriesType.Column);
                            // Takes the series name from the first item's Group, so all items in
                            // one project list are expected to share a Group.
                            items.AddComponentParameter(168, "Name", projectData.FirstOrDefault().Group);
                            items.AddComponentParameter(169, "Data", (IEnumerable<object>)projectData);
                            items.AddComponentParameter(170, "Field", "Value");
                            items.AddComponentParameter(171, "CategoryField", "Name");
                            items.AddAttribute(172, "ChildContent", (RenderFragment)(series =>
                            {
                                // With stacking on, the series for the same user category form one
                                // column. For example, 3 stories in one project and 2 in another
                                // give a column 5 high with segments of 3 and 2.
                                series.OpenComponent<ChartSeriesStack>(173);
                                series.AddComponentParameter(174, "Enabled", (bool?)true);
                                series.CloseComponent();
                                series.OpenComponent<ChartSeriesTooltip>(176);
                                series.AddComponentParameter(177, "Visible", (bool?)true);
                                // The tooltip is rendered per hovered point. For a point with
                                // Value 3 and Group P it reads "3 stories for P".
                                series.AddAttribute(178, "Template", (RenderFragment<ChartSeriesTooltipTemplateContext>)(context => tooltip =>
                                {
                                    // DataItem is typed as object, so it is cast back to the model
                                    // to read Value and Group.
                                    var dataItem = context.DataItem as NameTotalDataModel;
                                    tooltip.AddContent(179, dataItem.Value);
                                    tooltip.AddContent(180, " stories for ");
                                    tooltip.AddContent(181, dataItem.Group);
                                }));
                                series.CloseComponent();
                            }));
                            items.CloseComponent();
                        }
                    }));
                    chart.CloseComponent();
                    chart.OpenComponent<ChartLegend>(183);
                    chart.AddComponentParameter(184, "Position", (ChartLegendPosition?)ChartLegendPosition.Right);
                    chart.CloseComponent();
                }));
                content.CloseComponent();
                break;
            case 2:
                // Mirrors the story-count chart but reads decimal hour estimates. Its tooltip
                // reads, for example, "4.5 hours for P".
                content.OpenComponent<TelerikChart>(185);
                content.AddAttribute(186, "ChildContent", (RenderFragment)(chart =>
                {
                    chart.OpenComponent<ChartTitle>(187);
                    chart.AddComponentParameter(188, "Text", "Estimate Hours To Complete By Project Per User (Workload)");
                    chart.CloseComponent();
                    chart.OpenComponent<ChartSeriesItems>(190);
                    chart.AddAttribute(191, "ChildContent", (RenderFragment)(items =>
                    {
                        foreach (var projectData in UserAssignedStoriesEstimateDataByProjects)
                        {
                            items.OpenComponent<ChartSeries>(192);
                            items.AddComponentParameter(193, "Type", (ChartSeriesType?)ChartSeriesType.Column);
                            items.AddComponentParameter(194, "Name", projectData.FirstOrDefault().Group);
                            items.AddComponentParameter(195, "Data", (IEnumerable<object>)projectData);
                            items.AddComponentParameter(196, "Field", "Value");
                            items.AddComponentParameter(197, "CategoryField", "Name");
                            items.AddAttribute(198, "ChildContent", (RenderFragment)(series =>
                            {
                                series.OpenComponent<ChartSeriesStack>(199);
                                // With stacking off, each project's hours appear as separate
                                // columns side by side within a user's category rather than summed
                                // into one column.
                                series.AddComponentParameter(200, "Enabled", (bool?)false);
                                series.CloseComponent();
                                series.OpenComponent<ChartSeriesTooltip>(202);
                                series.AddComponentParameter(203, "Visible", (bool?)true);
                                series.AddAttribute(204, "Template", (RenderFragment<ChartSeriesTooltipTemplateContext>)(context => tooltip =>
                                {
                                    // This cast uses the decimal model, which matches the items in
                                    // the estimates lists.
                                    var dataItem = context.DataItem as NameTotalDataModelDecimal;
                                    tooltip.AddContent(205, dataItem.Value);
                                    tooltip.AddContent(206, " hours for ");
                                    tooltip.AddContent(207, dataItem.Group);
                                }));
                                series.CloseComponent();
                            }));
                            items.CloseComponent();
                        }
                    }));
                    chart.CloseComponent();
                    // The legend sits on the right and lists one entry per project series.
                    chart.OpenComponent<ChartLegend>(209);
                    chart.AddComponentParameter(210, "Position", (ChartLegendPosition?)ChartLegendPosition.Right);
                    chart.CloseComponent();
                }));
                content.CloseComponent();
                break;
        }

        // Closes the col-12 wrapper and then the row opened for the workload section.
        content.CloseElement();
        content.CloseElement();
    }
}
