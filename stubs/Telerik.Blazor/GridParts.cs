// Stand-in for Telerik UI for Blazor (not served by any registry): the grid's toolbar command button, export settings and aggregates.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor
{
    public enum GridAggregateType { Sum, Count, Average, Min, Max }
}

namespace Telerik.Blazor.Components
{
    // The file name of the grid's export; the export command downloads the grid's rows as CSV.
    public class GridExcelExport : ComponentBase
    {
        [CascadingParameter] private IGridColumnOwner? Grid { get; set; }
        [Parameter] public string? FileName { get; set; }
        [Parameter] public bool AllPages { get; set; }

        protected override void OnParametersSet() => Grid?.Export(FileName ?? "export.csv");
    }

    // An aggregate the grid asks for in its read requests (their results reach GridReadEventArgs.AggregateResults and the groups' footers).
    public class GridAggregate : ComponentBase
    {
        [CascadingParameter] private IGridColumnOwner? Grid { get; set; }
        [Parameter] public string? Field { get; set; }
        [Parameter] public GridAggregateType Aggregate { get; set; }

        protected override void OnInitialized() => Grid?.Add(this);
    }

    // A toolbar command: "ExcelExport" is a download link of the grid's rows.
    public class GridCommandButton : ComponentBase
    {
        [CascadingParameter] private IGridColumnOwner? Grid { get; set; }
        [Parameter] public string? Command { get; set; }
        [Parameter] public string? Class { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "class", "btn btn-sm btn-outline-secondary " + Class);
            if (Command == "ExcelExport" && Grid != null)
            {
                builder.AddAttribute(2, "href", Grid.ExportUrl());
                builder.AddAttribute(3, "download", Grid.ExportFileName);
            }
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }
}
