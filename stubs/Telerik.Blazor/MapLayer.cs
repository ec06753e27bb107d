// Stand-in for Telerik UI for Blazor (not served by any registry): the layers of a TelerikMap and their marker settings; they render nothing themselves but register with the map.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public enum MapLayersType { Tile, Shape, Bubble, Marker }

public class MapMarkerTooltipTemplateContext
{
    public object? DataItem { get; set; }
}

public class MapLayers : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class MapLayer : ComponentBase, IDisposable
{
    [CascadingParameter] private TelerikMap? Map { get; set; }
    [Parameter] public MapLayersType? Type { get; set; }
    [Parameter] public IEnumerable? Data { get; set; }
    [Parameter] public string? LocationField { get; set; }
    [Parameter] public string? TitleField { get; set; }
    [Parameter] public string? UrlTemplate { get; set; }
    [Parameter] public string[]? Subdomains { get; set; }
    [Parameter] public string? Attribution { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal RenderFragment<MapMarkerTooltipTemplateContext>? TooltipTemplate { get; set; }

    internal T? Read<T>(object item, string? field) => field == null ? default : (T?)item.GetType().GetProperty(field)?.GetValue(item);

    protected override void OnInitialized()
    {
        Map?.Layers.Add(this);
        Map?.Changed();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<MapLayer>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    internal void Changed() => Map?.Changed();

    public void Dispose() => Map?.Layers.Remove(this);
}

public class MapLayerMarkerSettings : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class MapLayerMarkerSettingsTooltip : ComponentBase
{
    [CascadingParameter] private MapLayer? Layer { get; set; }
    [Parameter] public RenderFragment<MapMarkerTooltipTemplateContext>? Template { get; set; }

    protected override void OnInitialized()
    {
        if (Layer != null)
        {
            Layer.TooltipTemplate = Template;
            Layer.Changed();
        }
    }
}
