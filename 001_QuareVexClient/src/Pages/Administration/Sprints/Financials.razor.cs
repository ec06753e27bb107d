/*
 * Renders an admin page that lists per-sprint financial records in a Telerik grid and plots
 * selected cost and billing figures as line series, both drawn from one loaded list.
 * LoadFinancials is the single refresh path: the first render, the sprint filter, a successful
 * grid update, a successful payment sync, and the offcanvas save or delete callbacks all call it.
 * It then rebuilds the grid rows, the copy-from list handed to the add/edit offcanvas, and the
 * sorted chart categories and models. The render tree is built by hand in BuildRenderTree and its
 * helpers, and the outer content only appears for users who pass the view policy.
 */
using System.Linq.Expressions;
using System.Net;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuareVex.Client.Extensions;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Quickbooks;
using QuareVex.Client.Services.Api.Sprints;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.Sprints;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace QuareVex.Client.Pages.Administration.Sprints;

/// <summary>
/// The page uses the nested attribute below as its render mode, so it runs interactively in
/// WebAssembly with prerendering turned off. All data loading therefore happens in the browser.
/// </summary>
[Layout(typeof(MainLayout))]
[Route("/administration/sprints/financials")]
[Financials.NoPrerenderWebAssemblyRenderMode]
public class Financials : ComponentBase, IDisposable
{
    /// <summary>
    /// MessengerService shows the success and error toasts after updates and payment syncs.
    /// </summary>
    [Inject] IHxMessengerService MessengerService { get; set; } = null!;
    [Inject] private QuickbooksService QuickbooksService { get; set; } = null!;
    [Inject] private SprintService SprintService { get; set; } = null!;
    [Inject] private StateContainer StateContainer { get; set; } = null!;
    [Inject] private IAuthorizationService AuthService { get; set; } = null!;
    
    /// <summary>
    /// Rows for the grid, loaded by LoadFinancials. It is null until the first load finishes, and
    /// RenderBody draws nothing while it is null or empty.
    /// </summary>
    private List<SprintFinancialViewModel>? _sprintFinancials;
    /// <summary>
    /// Passed to the offcanvas on every add or edit. It holds one entry per loaded row with its
    /// financial id, sprint id and sprint name.
    /// </summary>
    private List<SprintFinancialCopyFromModel> _sprintFinancialCopyFromModels = [];

    /// <summary>
    /// The same filter instance is reused across loads, so a SprintIds value set by the filter or
    /// by the range narrowing stays in force for later reloads.
    /// </summary>
    private SprintFinancialFilterModel _filterModel = new();
    /// <summary>
    /// Captured by reference when the grid renders.
    /// </summary>
    private TelerikGrid<SprintFinancialViewModel> _grid = null!;
    /// <summary>
    /// Captured when the offcanvas renders. The click handlers that use it can only fire after that
    /// render, so it is set by then.
    /// </summary>
    private FinancialAddEditOffcanvas _editOffcanvas = null!;
    /// <summary>
    /// Drives the loader overlay. It is true for the whole time LoadFinancials awaits the service
    /// calls.
    /// </summary>
    private bool _isLoading;

    /// <summary>
    /// Handed to the value axis as its crossing value, so the category axis is drawn at zero.
    /// </summary>
    public object[] _chartAxisCrossingValue = [0];
    /// <summary>
    /// Sprint ids shown as selected in the sprint multiselect. It is null until the user picks
    /// sprints or the range narrowing in LoadFinancials sets it.
    /// </summary>
    private List<string>? _selectedFilterSprintIds;

    /// <summary>
    /// Options for the sprint filter, reloaded on every LoadFinancials call.
    /// </summary>
    List<DropdownItem>? _sprintsWithFinancials = null;

    /// <summary>
    /// Captured when the chart renders so OnChartDataPointsChanged can call Refresh on it.
    /// </summary>
    private TelerikChart _chart = null!;
    /// <summary>
    /// Chart category labels. They come from the same ordering by SprintName as _chartModels, so
    /// the nth label matches the nth data point of every series.
    /// </summary>
    private string[]? _chartSprintNames;
    private List<SprintFinancialViewModel>? _chartModels;

    /// <summary>
    /// Selects all chart data points before the first load. RenderChart dereferences
    /// _selectedChartDataPointIds with the null-forgiving operator, so the list must exist before
    /// the body renders. The field initializer for _chartDataPointSelections has already run at
    /// this point.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _selectedChartDataPointIds = _chartDataPointSelections.Select(x => x.Id).ToList();
        await LoadFinancials();
    }
    
    /// <summary>
    /// Reloads the sprint selector options and the financial rows, then derives the copy-from list
    /// and the chart data from the rows.
    /// </summary>
    private async Task LoadFinancials()
    {
        _isLoading = true;

        _sprintsWithFinancials = await SprintService.GetSprintsWithFinancialSelector();
        
        // On the first call _sprintFinancials is still null, so this check compares against the
        // rows from the previous load. The range narrowing only happens on a reload after a load
        // that returned more than ten rows.
        if (_sprintFinancials?.Count > 10)
        {
            var currentSprint = await SprintService.GetCurrentSprint();
            
            if (currentSprint != null)
            {
                // The arguments 4 and 4 are passed through unchanged. The returned selector values
                // become the new sprint filter below.
                var ranged = await SprintService.GetRangedSprintSelectors(4, 4);
                var rangedIds = ranged.Select(x => x.Value).ToList();

                var sprintsWithFinancialsIds = _sprintsWithFinancials.Select(x => x.Value).ToList();
                
                // The filter is narrowed only when the current sprint is one of the sprints that
                // have financials. Otherwise the existing filter is kept.
                if (sprintsWithFinancialsIds.Contains(currentSprint.Id))
                {
                    // A copy is stored so that the filter model and the multiselect share one list
                    // that is separate from the service's result.
                    _selectedFilterSprintIds = new List<string>(rangedIds);
                    _filterModel.SprintIds = _selectedFilterSprintIds;
                }
            }
        }
        
        // The filter's SprintIds, whether set by the user or by the narrowing above, decide which
        // rows come back.
        _sprintFinancials = await SprintService.GetSprintFinancials(_filterModel);

        // The derived lists are only rebuilt when at least one row is returned.
        if (_sprintFinancials is { Count: > 0 })
        {
            _sprintFinancialCopyFromModels = _sprintFinancials.Select(x => new SprintFinancialCopyFromModel
                {
                    FinancialId = x.Id,
                    SprintId = x.SprintId,
                    SprintName = x.SprintName
                })
                .ToList();

            // Rows are ordered by SprintName as a string comparison, so for example "Sprint 10"
            // sorts before "Sprint 9". The category labels and the chart models use the same
            // ordering.
            _chartSprintNames = _sprintFinancials.OrderBy(x => x.SprintName)
                .Select(x => x.SprintName)
                .ToArray();
            
            _chartModels = _sprintFinancials.OrderBy(x => x.SprintName)
                .ToList();
        }
        
        _isLoading = false;
    }
    
    /// <summary>
    /// The grid raises this after the popup edit form is saved. Only columns not marked
    /// non-editable appear in that form, which leaves Payroll and Overhead.
    /// </summary>
    private async Task UpdateItem(GridCommandEventArgs args)
    {
        // The grid passes the edited copy of the row as an object, so it is cast back to the view
        // model.
        var model = (SprintFinancialViewModel)args.Item;

        // Only these fields are sent to the server. Totals such as TotalCost, Billed, Invoiced and
        // Paid are not part of the edit model.
        var editModel = new SprintFinancialEditModel
        {
            BillableHoursAvailable = model.BillableHoursAvailable,
            FinancialStatusId = model.FinancialStatusId,
            Overhead = model.Overhead,
            Payroll = model.Payroll,
            PerHourEmployeeCost = model.PerHourEmployeeCost,
            Id = model.Id,
            SprintId = model.SprintId
        };
        
        var response = await SprintService.UpdateSprintFinancial(editModel);
        
        // Only an exact 200 OK counts as success. Any other status, including other 2xx codes,
        // shows the error toast and leaves the grid as it was.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            await LoadFinancials();
        }
        else
        {
            MessengerService.AddError("Error updating story");
        }
    }
    
    public void Dispose()
    {
        
    }
    
    /// <summary>
    /// The multiselect's ValueChanged target. The new list is stored for the control's display and
    /// also set on the filter, then the data is reloaded.
    /// </summary>
    private async Task OnFilterSprintChanged(List<string> arg)
    {
        _selectedFilterSprintIds = arg;
        _filterModel.SprintIds = arg;
        
        await LoadFinancials();
    }

    private List<string>? _selectedChartDataPointIds;

    /// <summary>
    /// An empty selection falls back to every data point, so the chart always has series. For
    /// example, clearing both picks leaves _selectedChartDataPointIds as ids "1" through "6" and
    /// the chart shows all six lines.
    /// </summary>
    private async Task OnChartDataPointsChanged(List<string> arg)
    {
        _selectedChartDataPointIds = arg.Count > 0 
            ? arg 
            : _chartDataPointSelections.Select(x => x.Id).ToList();

        // Redraws the chart with the new series set. No reload is needed, because the data points
        // only choose which fields of the already loaded models are plotted.
        _chart.Refresh();
    }

    private async Task SyncQbPaymentsWithBillables()
    {
        // The argument 30 is passed through unchanged. On a 200 OK the page reloads so the billing
        // columns reflect the synced payments.
        var response = await QuickbooksService.SyncQbPaymentsWithBillables(30);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            MessengerService.AddInformation("Success", "Quickbooks payments have been successfully synced with Billables");
            await LoadFinancials();
        }
        else
        {
            MessengerService.AddError("Error syncing payments");
        }
    }

    /// <summary>
    /// Builds the page by hand with fixed sequence numbers, which Blazor uses to match old and new
    /// render output. Each literal must stay unique within its builder and constant across renders,
    /// or diffing will rebuild or mismatch parts of the page.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikLayout>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<AuthorizeView>(2);
            // Content inside Authorized is only rendered when the user meets this named policy. No
            // NotAuthorized content is given.
            layoutBuilder.AddComponentParameter(3, "Policy", "Permissions.SprintFinancials.View");
            layoutBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(authContext => authBuilder =>
            {
                authBuilder.OpenComponent<HxCard>(5);
                // The header fragment is given the AuthenticationState so its buttons can check
                // finer-grained permissions.
                authBuilder.AddAttribute(6, "HeaderTemplate", (RenderFragment)(headerBuilder => RenderHeader(headerBuilder, authContext)));
                authBuilder.AddAttribute(47, "BodyTemplate", (RenderFragment)RenderBody);
                authBuilder.CloseComponent();

                // The overlay is drawn after the card so it can cover the page while _isLoading is
                // true.
                authBuilder.OpenComponent<TelerikLoaderContainer>(320);
                authBuilder.AddComponentParameter(321, "Visible", _isLoading);
                authBuilder.AddComponentParameter(322, "Text", "Please wait...");
                authBuilder.CloseComponent();

                authBuilder.OpenComponent<FinancialAddEditOffcanvas>(324);
                // A save or delete in the offcanvas triggers a full reload through the same path
                // as the initial load.
                authBuilder.AddComponentParameter(325, "FinancialSaved", EventCallback.Factory.Create(this, LoadFinancials));
                authBuilder.AddComponentParameter(326, "FinancialDeleted", EventCallback.Factory.Create(this, LoadFinancials));
                authBuilder.AddComponentReferenceCapture(327, value => _editOffcanvas = (FinancialAddEditOffcanvas)value);
                authBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes the card title and two action buttons. Each button is either active or shown disabled
    /// inside a tooltip, depending on the user's permissions.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder, AuthenticationState authContext)
    {
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex w-100 justify-content-between");
        builder.AddMarkupContent(9, "<h5 class=\"mb-0\">Sprint Financials</h5>");
        builder.OpenElement(10, "div");

        // HasPermission is checked against the user in the passed AuthenticationState. Without the
        // permission, the same button is rendered disabled and wrapped in a tooltip that explains
        // why.
        if (authContext.User.HasPermission("Permissions.Billing.SyncQbPaymentWithBillables"))
        {
            builder.OpenComponent<HxButton>(11);
            builder.AddComponentParameter(12, "CssClass", "me-1");
            builder.AddComponentParameter(13, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(14, "Size", ButtonSize.Small);
            builder.AddComponentParameter(15, "Icon", BootstrapIcon.ArrowRepeat);
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SyncQbPaymentsWithBillables));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, "Sync Payments")));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(19);
            builder.AddComponentParameter(20, "Text", "You do not have the required permission to sync payments");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxButton>(22);
                tooltipBuilder.AddComponentParameter(23, "CssClass", "me-1");
                tooltipBuilder.AddComponentParameter(24, "Color", ThemeColor.Primary);
                tooltipBuilder.AddComponentParameter(25, "Size", ButtonSize.Small);
                tooltipBuilder.AddComponentParameter(26, "Enabled", (bool?)false);
                tooltipBuilder.AddComponentParameter(27, "Icon", BootstrapIcon.ArrowRepeat);
                tooltipBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(content => content.AddContent(29, "Sync Payments")));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        if (authContext.User.HasPermission("Permissions.SprintFinancials.Edit"))
        {
            builder.OpenComponent<HxButton>(30);
            builder.AddComponentParameter(31, "Color", ThemeColor.Primary);
            builder.AddComponentParameter(32, "Icon", BootstrapIcon.PlusCircleFill);
            builder.AddComponentParameter(33, "Size", ButtonSize.Small);
            // Passing null as the id opens the offcanvas in add mode. The copy-from list lets the
            // new record start from an existing sprint's figures.
            builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editOffcanvas.AddEditAsync(null, _sprintFinancialCopyFromModels)));
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, "New Financial")));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<HxTooltip>(37);
            builder.AddComponentParameter(38, "Text", "You do not have the required permission to add sprint financials");
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<HxButton>(40);
                tooltipBuilder.AddComponentParameter(41, "Color", ThemeColor.Primary);
                tooltipBuilder.AddComponentParameter(42, "Icon", BootstrapIcon.PlusCircleFill);
                tooltipBuilder.AddComponentParameter(43, "Size", ButtonSize.Small);
                tooltipBuilder.AddComponentParameter(44, "Enabled", (bool?)false);
                tooltipBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(content => content.AddContent(46, "New Financial")));
                tooltipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Closes the inner button container and then the outer flex row.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders nothing until at least one financial row exists, which also hides both filter
    /// selectors while the list is empty.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_sprintFinancials is not { Count: > 0 })
        {
            return;
        }

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "row mb-2");

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "col-md-3");
        builder.OpenComponent<HxMultiSelect<string, DropdownItem>>(52);
        // AutoSort is off, so options appear in the order the service returned them.
        builder.AddComponentParameter(53, "Data", _sprintsWithFinancials);
        builder.AddComponentParameter(54, "AutoSort", false);
        builder.AddComponentParameter(55, "Value", _selectedFilterSprintIds);
        // Value, ValueExpression and ValueChanged together are the hand-written form of a two-way
        // binding. ValueChanged routes the new list through OnFilterSprintChanged, which triggers
        // a reload.
        builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<List<string>>>)(() => _selectedFilterSprintIds!));
        builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, OnFilterSprintChanged));
        builder.AddComponentParameter(58, "TextSelector", (Func<DropdownItem, string>)(p => p.Name));
        builder.AddComponentParameter(59, "ValueSelector", (Func<DropdownItem, string>)(p => p.Value));
        builder.AddComponentParameter(60, "EmptyText", "-all sprints-");
        builder.AddComponentParameter(61, "NullDataText", "Loading...");
        builder.AddComponentParameter(62, "Label", "Sprints");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "col-md-3");
        builder.OpenComponent<HxMultiSelect<string, ChartDataPointSelection>>(66);
        // The six fixed data points from _chartDataPointSelections. Their string Ids are the
        // values that RenderChart looks up.
        builder.AddComponentParameter(67, "Data", _chartDataPointSelections);
        builder.AddComponentParameter(68, "AutoSort", false);
        builder.AddComponentParameter(69, "Value", _selectedChartDataPointIds);
        builder.AddComponentParameter(70, "ValueExpression", (Expression<Func<List<string>>>)(() => _selectedChartDataPointIds!));
        builder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, OnChartDataPointsChanged));
        builder.AddComponentParameter(72, "TextSelector", (Func<ChartDataPointSelection, string>)(p => p.DataPoint));
        builder.AddComponentParameter(73, "ValueSelector", (Func<ChartDataPointSelection, string>)(p => p.Id));
        builder.AddComponentParameter(74, "EmptyText", "-all data points-");
        builder.AddComponentParameter(75, "NullDataText", "Loading...");
        builder.AddComponentParameter(76, "Label", "Chart Data Points");
        builder.CloseComponent();
        builder.CloseElement();

        // Two empty columns fill the rest of the row.
        builder.AddMarkupContent(77, "<div class=\"col-md-3\"></div><div class=\"col-md-3\"></div>");
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "row mb-2");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "col-md");
        builder.OpenComponent<HxCard>(83);
        builder.AddAttribute(84, "BodyTemplate", (RenderFragment)RenderChart);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "row");
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "col-md");
        builder.OpenComponent<HxCard>(124);
        builder.AddAttribute(125, "BodyTemplate", (RenderFragment)RenderGrid);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Adds one line series per selected data point. Each series reads its values from _chartModels
    /// through the property named in Field, so a Field that does not match a view model property
    /// would give an empty line.
    /// </summary>
    private void RenderChart(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikChart>(85);
        builder.AddAttribute(86, "ChildContent", (RenderFragment)(chartBuilder =>
        {
            chartBuilder.OpenComponent<ChartTitle>(87);
            chartBuilder.AddComponentParameter(88, "Text", "Sprint Financials");
            chartBuilder.CloseComponent();

            chartBuilder.OpenComponent<ChartTooltip>(90);
            chartBuilder.AddComponentParameter(91, "Visible", (bool?)true);
            chartBuilder.CloseComponent();

            chartBuilder.OpenComponent<ChartLegend>(93);
            chartBuilder.AddComponentParameter(94, "Position", (ChartLegendPosition?)ChartLegendPosition.Bottom);
            chartBuilder.CloseComponent();

            chartBuilder.OpenComponent<ChartSeriesItems>(96);
            chartBuilder.AddAttribute(97, "ChildContent", (RenderFragment)(seriesBuilder =>
            {
                foreach (var id in _selectedChartDataPointIds!)
                {
                    // Ids that match no known data point are skipped rather than producing an
                    // unnamed series.
                    var selection = _chartDataPointSelections.FirstOrDefault(p => p.Id == id);

                    if (selection == null)
                    {
                        continue;
                    }

                    // Total Cost and Paid are drawn as long dashes and all other series as solid
                    // lines. Total Cost is also drawn with width 2 from its selection entry.
                    var dashType = selection.DataPoint is "Total Cost" or "Paid"
                        ? DashType.LongDash
                        : DashType.Solid;

                    seriesBuilder.OpenComponent<ChartSeries>(98);
                    seriesBuilder.AddComponentParameter(99, "Type", (ChartSeriesType?)ChartSeriesType.Line);
                    seriesBuilder.AddComponentParameter(100, "Name", selection.DataPoint);
                    // Every series is bound to the same sorted model list, so its points line up
                    // with the categories from _chartSprintNames.
                    seriesBuilder.AddComponentParameter(101, "Data", _chartModels);
                    seriesBuilder.AddComponentParameter(102, "Width", selection.Width);
                    seriesBuilder.AddComponentParameter(103, "DashType", (DashType?)dashType);
                    seriesBuilder.AddComponentParameter(104, "Field", selection.Field);
                    seriesBuilder.CloseComponent();
                }
            }));
            chartBuilder.CloseComponent();

            chartBuilder.OpenComponent<ChartCategoryAxes>(106);
            chartBuilder.AddAttribute(107, "ChildContent", (RenderFragment)(axesBuilder =>
            {
                axesBuilder.OpenComponent<ChartCategoryAxis>(108);
                axesBuilder.AddComponentParameter(109, "Categories", (object[]?)_chartSprintNames);
                axesBuilder.CloseComponent();
            }));
            chartBuilder.CloseComponent();

            chartBuilder.OpenComponent<ChartValueAxes>(111);
            chartBuilder.AddAttribute(112, "ChildContent", (RenderFragment)(axesBuilder =>
            {
                axesBuilder.OpenComponent<ChartValueAxis>(113);
                axesBuilder.AddComponentParameter(114, "AxisCrossingValue", _chartAxisCrossingValue);
                axesBuilder.AddAttribute(115, "ChildContent", (RenderFragment)(labelsBuilder =>
                {
                    labelsBuilder.OpenComponent<ChartValueAxisLabels>(116);
                    // The format "{0}" shows raw numbers on the value axis, without currency
                    // formatting.
                    labelsBuilder.AddComponentParameter(117, "Format", "{0}");
                    labelsBuilder.CloseComponent();
                }));
                axesBuilder.CloseComponent();
            }));
            chartBuilder.CloseComponent();
        }));
        // The chart reference is captured after its child content is declared, and
        // OnChartDataPointsChanged relies on it.
        builder.AddComponentReferenceCapture(118, value => _chart = (TelerikChart)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Configures the financial grid with all rows on one page and popup editing. It has one column
    /// per money field, a status badge column, an edit action column, and a detail template with
    /// per-sprint statistics.
    /// </summary>
    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<SprintFinancialViewModel>>(126);
        // The grid height is tied to the viewport minus 700px, which leaves room for the header,
        // filters and chart above it.
        builder.AddComponentParameter(127, "Height", "calc(100vh - 700px)");
        builder.AddComponentParameter(128, "Sortable", true);
        builder.AddComponentParameter(129, "Pageable", false);
        // Rows are shown in the order returned by the service. Only the chart uses the sorted
        // copy.
        builder.AddComponentParameter(130, "Data", _sprintFinancials);
        builder.AddComponentParameter(131, "Reorderable", true);
        builder.AddComponentParameter(132, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateItem));
        builder.AddComponentParameter(133, "EditMode", GridEditMode.Popup);
        builder.AddComponentParameter(134, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(135, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddAttribute(136, "GridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(137);
            columns.AddComponentParameter(138, "Field", "SprintName");
            columns.AddComponentParameter(139, "Title", "Sprint");
            columns.AddComponentParameter(140, "Width", "120px");
            // The sprint name is shown but cannot be changed in the popup edit form.
            columns.AddComponentParameter(141, "Editable", false);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(143);
            columns.AddComponentParameter(144, "Field", "Payroll");
            columns.AddComponentParameter(145, "Title", "Payroll");
            columns.AddComponentParameter(146, "Width", "120px");
            columns.AddComponentParameter(147, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(148, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    // "C0" formats as currency rounded to whole units in the current culture. For
                    // example, 12345.67 shows as $12,346 under an en-US culture. Payroll and
                    // Overhead are formatted directly, without a null check.
                    cell.AddContent(149, item.Payroll.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(151);
            columns.AddComponentParameter(152, "Field", "Overhead");
            columns.AddComponentParameter(153, "Title", "Overhead");
            columns.AddComponentParameter(154, "Width", "120px");
            columns.AddComponentParameter(155, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(156, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    cell.AddContent(157, item.Overhead.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(159);
            columns.AddComponentParameter(160, "Field", "TotalCost");
            columns.AddComponentParameter(161, "Title", "Total Cost");
            columns.AddComponentParameter(162, "Width", "120px");
            columns.AddComponentParameter(163, "Editable", false);
            columns.AddComponentParameter(164, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(165, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    // The null-conditional call leaves the cell empty when TotalCost is null. The
                    // same holds for Billed, Invoiced and Paid below.
                    cell.AddContent(166, item.TotalCost?.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(168);
            columns.AddComponentParameter(169, "Field", "Billed");
            columns.AddComponentParameter(170, "Title", "Billables");
            columns.AddComponentParameter(171, "Width", "120px");
            columns.AddComponentParameter(172, "Editable", false);
            columns.AddComponentParameter(173, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(174, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    cell.AddContent(175, item.Billed?.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(177);
            columns.AddComponentParameter(178, "Field", "Invoiced");
            columns.AddComponentParameter(179, "Title", "Invoiced");
            columns.AddComponentParameter(180, "Width", "120px");
            columns.AddComponentParameter(181, "Editable", false);
            columns.AddComponentParameter(182, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(183, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    cell.AddContent(184, item.Invoiced?.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(186);
            columns.AddComponentParameter(187, "Field", "Paid");
            columns.AddComponentParameter(188, "Title", "Paid");
            columns.AddComponentParameter(189, "Width", "120px");
            columns.AddComponentParameter(190, "Editable", false);
            columns.AddComponentParameter(191, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            columns.AddAttribute(192, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is SprintFinancialViewModel item)
                {
                    cell.AddContent(193, item.Paid?.ToString("C0"));
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(195);
            columns.AddComponentParameter(196, "Field", "FinancialStatusId");
            columns.AddComponentParameter(197, "Title", "Status");
            columns.AddComponentParameter(198, "Width", "120px");
            columns.AddComponentParameter(199, "Editable", false);
            columns.AddAttribute(200, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is not SprintFinancialViewModel model)
                {
                    return;
                }

                // Three fixed status ids each map to a badge color and show the row's status name.
                // A row with any other id gets an empty status cell.
                if (model.FinancialStatusId == "e18f09e9-a14c-4837-b9af-3b91ff326717")
                {
                    // The badges use base sequences 201, 207 and 213. RenderStatusBadge uses its
                    // base plus offsets 0 to 5, so the ranges 201–206, 207–212 and 213–218 do not
                    // overlap.
                    RenderStatusBadge(cell, 201, ThemeColor.Primary, model.FinancialStatusName);
                }
                else if (model.FinancialStatusId == "e4de69f3-d09c-4dc4-bb4f-8d7699a9771b")
                {
                    RenderStatusBadge(cell, 207, ThemeColor.Success, model.FinancialStatusName);
                }
                else if (model.FinancialStatusId == "480a2044-cbff-44f0-83e0-888fd670c9d8")
                {
                    RenderStatusBadge(cell, 213, ThemeColor.Secondary, model.FinancialStatusName);
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(220);
            columns.AddComponentParameter(221, "Title", "Actions");
            columns.AddComponentParameter(222, "Width", "120px");
            columns.AddComponentParameter(223, "Editable", false);
            columns.AddAttribute(224, "Template", (RenderFragment<object>)(context => cell =>
            {
                if (context is not SprintFinancialViewModel model)
                {
                    return;
                }

                cell.OpenComponent<HxTooltip>(225);
                cell.AddComponentParameter(226, "Text", "Edit this financial");
                cell.AddAttribute(227, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<HxIcon>(228);
                    tooltipBuilder.AddComponentParameter(229, "Icon", BootstrapIcon.PencilFill);
                    tooltipBuilder.AddComponentParameter(230, "style", "cursor: pointer;");
                    // Opens the offcanvas in edit mode for this row's id. The lambda captures the
                    // row model, so each icon edits its own record.
                    tooltipBuilder.AddComponentParameter(231, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editOffcanvas.AddEditAsync(model.Id, _sprintFinancialCopyFromModels)));
                    tooltipBuilder.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        // Rows can be expanded to show a strip of statistic cards for that sprint.
        builder.AddAttribute(232, "DetailTemplate", (RenderFragment<SprintFinancialViewModel>)(model => detail => RenderDetail(detail, model)));
        // Sequence 318 comes after the last number used by the detail cards (305 + 12 = 317), so
        // it does not clash with them.
        builder.AddComponentReferenceCapture(318, value => _grid = (TelerikGrid<SprintFinancialViewModel>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws a full-width rounded badge. It uses six consecutive sequence numbers starting at the
    /// given base, so callers must leave a gap of at least six between bases.
    /// </summary>
    private static void RenderStatusBadge(RenderTreeBuilder builder, int sequence, ThemeColor color, string? text)
    {
        builder.OpenComponent<HxBadge>(sequence);
        builder.AddComponentParameter(sequence + 1, "Color", (ThemeColor?)color);
        builder.AddComponentParameter(sequence + 2, "Type", (BadgeType?)BadgeType.RoundedPill);
        builder.AddComponentParameter(sequence + 3, "CssClass", "w-100");
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out six statistic cards in a row. The hourly cost is preformatted as currency with
    /// decimals, and the other values are passed as they are.
    /// </summary>
    private static void RenderDetail(RenderTreeBuilder builder, SprintFinancialViewModel model)
    {
        builder.OpenElement(233, "div");
        builder.AddAttribute(234, "class", "row m-2");

        // Each card uses 13 sequence numbers (base through base + 12), so bases step by 14. For
        // example, 235 uses 235–247 and the next card starts at 249.
        RenderStatCard(builder, 235, "Stories Completed", model.StoriesCompleted);
        RenderStatCard(builder, 249, "Hours Completed", model.StoryHoursCompleted);
        RenderStatCard(builder, 263, "Hours Available", model.BillableHoursAvailable);
        // A null hourly cost yields a null value, which leaves the card's value span empty.
        RenderStatCard(builder, 277, "Hourly Emp Cost", model.PerHourEmployeeCost?.ToString("C"));
        RenderStatCard(builder, 291, "Active Projects", model.ActiveProjects);
        RenderStatCard(builder, 305, "Tickets Closed", model.TicketsClosed);

        builder.CloseElement();
    }

    /// <summary>
    /// Renders a titled card with a large value. The title is inserted into raw markup as is, while
    /// the value goes through AddContent, which converts it to text.
    /// </summary>
    private static void RenderStatCard(RenderTreeBuilder builder, int sequence, string title, object? value)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "col-md-2");
        builder.OpenComponent<HxCard>(sequence + 2);
        builder.AddAttribute(sequence + 3, "BodyTemplate", (RenderFragment)(body =>
        {
            body.AddMarkupContent(sequence + 4, $"<div class=\"row text-center\"><div class=\"col-md\"><span style=\"font-size: .8em; font-weight: bold;\" class=\"text-success\">{title}</span></div></div>");
            body.OpenElement(sequence + 5, "div");
            body.AddAttribute(sequence + 6, "class", "row text-center");
            body.OpenElement(sequence + 7, "div");
            body.AddAttribute(sequence + 8, "class", "col-md");
            body.OpenElement(sequence + 9, "span");
            body.AddAttribute(sequence + 10, "style", "font-size: 1.2em; font-weight: bold;");
            body.AddAttribute(sequence + 11, "class", "text-primary");
            body.AddContent(sequence + 12, value);
            body.CloseElement();
            body.CloseElement();
            body.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
    
    /// <summary>
    /// The fixed list of chartable figures. Id is what the chart selector stores, DataPoint is the
    /// label and series name, Width is the line thickness, and Field names the view model property
    /// plotted.
    /// </summary>
    private List<ChartDataPointSelection> _chartDataPointSelections =
    [
        new ChartDataPointSelection { DataPoint = "Total Cost", Id = "1", Width = 2, Field = "TotalCost"},
        new ChartDataPointSelection { DataPoint = "Overhead", Id = "2", Width = 1, Field = "Overhead" },
        new ChartDataPointSelection { DataPoint = "Payroll", Id = "3", Width = 1, Field = "Payroll" },
        new ChartDataPointSelection { DataPoint = "Billed", Id = "4", Width = 1, Field = "Billed" },
        new ChartDataPointSelection { DataPoint = "Invoiced", Id = "5", Width = 1, Field = "Invoiced" },
        new ChartDataPointSelection { DataPoint = "Paid", Id = "6", Width = 1, Field = "Paid" }
    ];

    /// <summary>
    /// Describes one selectable chart line. Ids are strings because the multiselect binds a list of
    /// strings.
    /// </summary>
    public class ChartDataPointSelection
    {
        public string Id { get; set; } = null!;
        public string DataPoint { get; set; } = null!;
        public double? Width { get; set; }
        public string? Field { get; set; }
    }

    /// <summary>
    /// Applied to the page above. Passing false to InteractiveWebAssemblyRenderMode turns off
    /// prerendering, so the component first renders only once it is running in the browser.
    /// </summary>
    private sealed class NoPrerenderWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
