// Stand-in for Telerik UI for Blazor (not served by any registry): the parts of a TelerikChart (title, tooltip, legend, series, axes); they render nothing themselves but hand their settings to the chart.
using System.Collections;
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor
{
    public enum ChartSeriesType { Line }
    public enum DashType { Solid, LongDash }
    public enum ChartLegendPosition { Bottom, Top }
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

        /// <summary>The Field of each data item, as a number (null where it has none).</summary>
        internal List<double?> Values() => Data?.Cast<object?>().Select(item => item?.GetType().GetProperty(Field ?? "")?.GetValue(item) is IConvertible value
            ? (double?)value.ToDouble(null) : null).ToList() ?? new();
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
