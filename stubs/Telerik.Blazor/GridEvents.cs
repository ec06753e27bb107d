// Stand-in for Telerik UI for Blazor (not served by any registry): the arguments of a grid's edit commands, and its edit modes.
namespace Telerik.Blazor
{
    public enum GridEditMode { None, Incell, Inline, Popup }
}

namespace Telerik.Blazor.Components
{
    public class GridCommandEventArgs
    {
        public GridCommandEventArgs(object item) => Item = item;

        public object Item { get; }
    }
}
