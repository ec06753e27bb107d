// Stand-in for Telerik UI for Blazor (not served by any registry): the grid state a page sets in OnStateInit (its starting sort) or with SetStateAsync (its grouping).
using Telerik.DataSource;

namespace Telerik.Blazor.Components;

public class GridState<TItem>
{
    public ICollection<SortDescriptor>? SortDescriptors { get; set; }
    public ICollection<GroupDescriptor>? GroupDescriptors { get; set; }
}

public class GridStateEventArgs<TItem>
{
    public GridState<TItem> GridState { get; set; } = new();
}
