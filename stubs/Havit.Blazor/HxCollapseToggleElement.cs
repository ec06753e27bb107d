// Stand-in for Havit Blazor (not served by any registry): an element that shows or hides the HxCollapse named by CollapseTarget.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxCollapseToggleElement : ComponentBase
{
    [Parameter] public string ElementName { get; set; } = "button";
    [Parameter] public string? CollapseTarget { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, ElementName);
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => HxCollapse.ToggleAsync(CollapseTarget)));
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
