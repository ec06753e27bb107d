// Stand-in for Telerik UI for Blazor (not served by any registry): option types of the drop-down, auto-complete and chip components.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor
{
    public enum StringFilterOperator { StartsWith, Contains }
}

namespace Telerik.Blazor.Components
{
    public class ChipRemoveEventArgs
    {
        public string? Text { get; set; }
    }

    // Popup size of a drop-down list; the stand-in's native select sizes its own list.
    public class DropDownListPopupSettings : ComponentBase
    {
        [Parameter] public string? Height { get; set; }
    }
}
