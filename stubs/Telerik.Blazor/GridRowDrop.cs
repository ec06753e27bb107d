// Stand-in for Telerik UI for Blazor (not served by any registry): what a grid row dropped on another row of the same grid tells OnRowDrop.
namespace Telerik.Blazor.Components;

public enum GridRowDropPosition { Before, After }

public class GridRowDropEventArgs<TItem>
{
    public TItem Item { get; set; } = default!;
    public TItem DestinationItem { get; set; } = default!;
    public GridRowDropPosition DropPosition { get; set; }
}
