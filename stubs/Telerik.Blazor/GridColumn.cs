// Stand-in for Telerik UI for Blazor (not served by any registry): a grid column (with an optional footer); it renders nothing itself but registers with its TelerikGrid.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

internal interface IGridColumnOwner
{
    void Add(GridColumn column);
    void Remove(GridColumn column);
    void Add(GridAggregate aggregate);
    void Export(string fileName);
    string ExportUrl();
    string? ExportFileName { get; }
}

public class GridColumn : ComponentBase, IDisposable
{
    [CascadingParameter] private IGridColumnOwner? Grid { get; set; }
    [Parameter] public string? Field { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? HeaderClass { get; set; }
    [Parameter] public bool Filterable { get; set; } = true;
    [Parameter] public bool Locked { get; set; }
    [Parameter] public bool? Visible { get; set; }
    [Parameter] public decimal MaxResizableWidth { get; set; }
    [Parameter] public bool Sortable { get; set; } = true;
    [Parameter] public ColumnTextAlign? TextAlign { get; set; }
    [Parameter] public RenderFragment<object>? Template { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public RenderFragment<object>? EditorTemplate { get; set; }
    [Parameter] public bool Editable { get; set; } = true;
    [Parameter] public string? DisplayFormat { get; set; }
    [Parameter] public RenderFragment<FooterTemplateContext>? FooterTemplate { get; set; }
    [Parameter] public RenderFragment<GridGroupTemplateContext>? GroupFooterTemplate { get; set; }

    protected override void OnInitialized() => Grid?.Add(this);

    public void Dispose() => Grid?.Remove(this);
}

public class GridCommandEventArgs
{
    public GridCommandEventArgs(object item) => Item = item;

    public object Item { get; }
}

public class GridRowRenderEventArgs
{
    public GridRowRenderEventArgs(object item) => Item = item;

    public object Item { get; }
    public string? Class { get; set; }
}

// A group footer's values: the group's sum of the column's field, when the grid asks for that aggregate.
public class GridGroupTemplateContext
{
    public decimal? Sum { get; set; }
}

public class FooterTemplateContext { }
