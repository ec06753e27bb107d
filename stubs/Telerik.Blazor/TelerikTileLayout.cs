// Stand-in for Telerik UI for Blazor's TelerikTileLayout: keeps the layout state it is given and hands it back.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class TelerikTileLayout : ComponentBase
{
    private TileLayoutState _state = new();

    public TileLayoutState GetState() => _state;

    public void SetState(TileLayoutState state) => _state = state;
}
