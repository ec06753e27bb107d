// Stand-in for Telerik UI for Blazor (not served by any registry): what a grid row dropped on another row (of the same grid or another grid of its row type) tells OnRowDrop, and the drag settings a grid takes.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public enum GridRowDropPosition { Before, After }

public class GridRowDropEventArgs<TItem>
{
    public TItem Item { get; set; } = default!;
    public TItem DestinationItem { get; set; } = default!;
    public TelerikGrid<TItem>? DestinationGrid { get; set; }
    public GridRowDropPosition DropPosition { get; set; }
}

public class GridRowDraggableSettings : ComponentBase
{
    [Parameter] public string? DragClueField { get; set; }
}
