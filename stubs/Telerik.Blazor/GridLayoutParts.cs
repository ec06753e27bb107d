// Stand-in for Telerik UI for Blazor (not served by any registry): the rows, columns and items of a TelerikGridLayout.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public class GridLayoutColumn : ComponentBase, IDisposable
{
    [CascadingParameter] private TelerikGridLayout? Layout { get; set; }
    [Parameter] public string? Width { get; set; }

    protected override void OnInitialized() => Layout?.Add(this);

    public void Dispose() => Layout?.Remove(this);
}

public class GridLayoutRow : ComponentBase, IDisposable
{
    [CascadingParameter] private TelerikGridLayout? Layout { get; set; }
    [Parameter] public string? Height { get; set; }

    protected override void OnInitialized() => Layout?.Add(this);

    public void Dispose() => Layout?.Remove(this);
}

// Row and Column are 1-based; an item without them takes the next free cell.
public class GridLayoutItem : ComponentBase
{
    [Parameter] public int? Row { get; set; }
    [Parameter] public int? Column { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", (Row > 0 ? $"grid-row: {Row};" : null) + (Column > 0 ? $"grid-column: {Column};" : null));
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
