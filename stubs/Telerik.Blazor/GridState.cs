// Stand-in for Telerik UI for Blazor (not served by any registry): the grid state a page sets with SetStateAsync (its grouping).
using Telerik.DataSource;

namespace Telerik.Blazor.Components;

public class GridState<TItem>
{
    public ICollection<GroupDescriptor>? GroupDescriptors { get; set; }
}
