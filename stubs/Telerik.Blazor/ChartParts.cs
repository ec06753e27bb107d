// Stand-in for Telerik UI for Blazor (not served by any registry): the parts of a TelerikChart (title, tooltip, legend, series with their labels and tooltips, axes); they render nothing themselves but hand their settings to the chart.
using System.Collections;
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor
{
    public enum ChartSeriesType { Line, Donut, Column }
    public enum DashType { Solid, LongDash, LongDashDot }
    public enum ChartSeriesLabelsPosition { Center, InsideEnd, OutsideEnd }
    public enum ChartLegendPosition { Bottom, Top, Right }
}

namespace Telerik.Blazor.Components
{
    public abstract class ChartPart : ComponentBase, IDisposable
    {
        [CascadingParameter] internal TelerikChart Chart { get; set; } = default!;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void OnParametersSet() => Chart.Set(this);

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);

        public void Dispose() => Chart.Remove(this);
    }

    public class ChartTitle : ChartPart
    {
        [Parameter] public string? Text { get; set; }
    }

    public class ChartTooltip : ChartPart
    {
        [Parameter] public bool? Visible { get; set; }
    }

    public class ChartLegend : ChartPart
    {
        [Parameter] public ChartLegendPosition? Position { get; set; }
        [Parameter] public bool? Visible { get; set; }
    }

    public class ChartSeriesItems : ChartPart { }

    public class ChartSeries : ChartPart
    {
        [Parameter] public ChartSeriesType? Type { get; set; }
        [Parameter] public string? Name { get; set; }
        [Parameter] public IEnumerable? Data { get; set; }
        [Parameter] public string? Field { get; set; }
        [Parameter] public double? Width { get; set; }
        [Parameter] public DashType? DashType { get; set; }
        [Parameter] public string? CategoryField { get; set; }
        [Parameter] public string? ExplodeField { get; set; }

        /// <summary>The Field of each data item, as a number (null where it has none).</summary>
        internal List<double?> Values() => Data?.Cast<object?>().Select(item => item?.GetType().GetProperty(Field ?? "")?.GetValue(item) is IConvertible value
            ? (double?)value.ToDouble(null) : null).ToList() ?? new();

        /// <summary>The CategoryField of each data item.</summary>
        internal List<string?> Categories() => Data?.Cast<object?>().Select(item => item?.GetType().GetProperty(CategoryField ?? "")?.GetValue(item)?.ToString()).ToList() ?? new();
    }

    public class ChartSeriesTooltip : ChartPart
    {
        [Parameter] public bool? Visible { get; set; }
        [Parameter] public RenderFragment<ChartSeriesTooltipTemplateContext>? Template { get; set; }
    }

    /// <summary>What a series tooltip template gets: the data item of the point.</summary>
    public class ChartSeriesTooltipTemplateContext
    {
        public object? DataItem { get; set; }
    }

    // Column series of one chart are stacked per category when enabled.
    public class ChartSeriesStack : ChartPart
    {
        [Parameter] public bool? Enabled { get; set; }
    }

    // Template is a "#= … #" label template: dataItem.X, category, value and percentage (times a number) are filled in.
    public class ChartSeriesLabels : ChartPart
    {
        [Parameter] public ChartSeriesLabelsPosition? Position { get; set; }
        [Parameter] public bool? Visible { get; set; }
        [Parameter] public string? Background { get; set; }
        [Parameter] public string? Template { get; set; }
    }

    public class ChartCategoryAxes : ChartPart { }

    public class ChartCategoryAxis : ChartPart
    {
        [Parameter] public object[]? Categories { get; set; }
    }

    public class ChartValueAxes : ChartPart { }

    public class ChartValueAxis : ChartPart
    {
        [Parameter] public object[]? AxisCrossingValue { get; set; }
    }

    public class ChartValueAxisLabels : ChartPart
    {
        [Parameter] public string? Format { get; set; }
    }
}

namespace Telerik.Blazor.Components.Common.Charts.Series
{
    /// <summary>A point of a series as its tooltip template gets it.</summary>
    public class ChartSeriesPoint : Telerik.Blazor.Components.ChartSeriesTooltipTemplateContext
    {
        public string? Category { get; set; }
        public double Value { get; set; }
        public double Percentage { get; set; }
    }
}
