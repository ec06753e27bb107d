// Stand-in for Telerik UI for Blazor (not served by any registry): what a grid's row drop reports, and the drag settings a grid takes.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor
{
    public enum GridRowDropPosition { Before, After }
}

namespace Telerik.Blazor.Components
{
    public class GridRowDropEventArgs<TItem>
    {
        public TItem Item { get; set; } = default!;
        public TelerikGrid<TItem>? DestinationGrid { get; set; }
        public TItem? DestinationItem { get; set; }
        public GridRowDropPosition DropPosition { get; set; }
    }

    public class GridRowDraggableSettings : ComponentBase
    {
        [Parameter] public string? DragClueField { get; set; }
    }
}
