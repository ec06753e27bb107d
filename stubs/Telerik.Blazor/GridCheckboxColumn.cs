// Stand-in for Telerik UI for Blazor (not served by any registry): the grid's selection column; its grid draws a checkbox per row (and one for the page in the header when SelectAll).
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class GridCheckboxColumn : GridColumn
{
    [Parameter] public bool SelectAll { get; set; }
    [Parameter] public GridSelectAllMode SelectAllMode { get; set; }
    [Parameter] public bool CheckBoxOnlySelection { get; set; }
}
