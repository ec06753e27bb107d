// Stand-in for Telerik UI for Blazor (not served by any registry): the columns, rows and items of a TelerikGridLayout.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public abstract class GridLayoutTrack : ComponentBase, IDisposable
{
    [CascadingParameter] private TelerikGridLayout? Layout { get; set; }

    protected abstract List<string?>? Tracks(TelerikGridLayout layout);
    protected abstract string? Size { get; }

    private int _index = -1;

    protected override void OnParametersSet()
    {
        if (Layout == null || Tracks(Layout) is not { } tracks)
        {
            return;
        }
        if (_index < 0)
        {
            _index = tracks.Count;
            tracks.Add(Size);
        }
        else if (tracks[_index] != Size)
        {
            tracks[_index] = Size;
        }
        else
        {
            return;
        }
        Layout.Changed();
    }

    public void Dispose()
    {
        if (Layout != null && _index >= 0 && Tracks(Layout) is { } tracks && _index < tracks.Count)
        {
            tracks.RemoveAt(tracks.Count - 1);
        }
    }
}

public class GridLayoutColumn : GridLayoutTrack
{
    [Parameter] public string? Width { get; set; }

    protected override List<string?> Tracks(TelerikGridLayout layout) => layout.Columns;
    protected override string? Size => Width;
}

public class GridLayoutRow : GridLayoutTrack
{
    [Parameter] public string? Height { get; set; }

    protected override List<string?> Tracks(TelerikGridLayout layout) => layout.Rows;
    protected override string? Size => Height;
}

// Row and Column count from 1; an item without them takes the next free cell.
public class GridLayoutItem : ComponentBase
{
    [Parameter] public int? Row { get; set; }
    [Parameter] public int? Column { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Sets only the start row and column: this stub has no RowSpan or ColumnSpan, which
        // Telerik's GridLayoutItem offers.
        builder.AddAttribute(1, "style", (Row > 0 ? $"grid-row: {Row};" : null) + (Column > 0 ? $"grid-column: {Column};" : null));
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
