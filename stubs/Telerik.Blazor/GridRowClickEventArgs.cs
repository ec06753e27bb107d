// Stand-in for Telerik UI for Blazor (not served by any registry): the arguments of a grid's OnRowClick.
namespace Telerik.Blazor.Components;

public class GridRowClickEventArgs
{
    public GridRowClickEventArgs(object item) => Item = item;

    public object Item { get; }
}
