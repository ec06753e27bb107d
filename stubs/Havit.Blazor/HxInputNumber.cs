// Stand-in for Havit Blazor (not served by any registry): a number input on HxInputBase; the typed text is converted to TValue (int, decimal, double, nullable or not).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputNumber<TValue> : HxInputBase<TValue>
{
    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "number");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "disabled", Enabled == false);
        builder.AddAttribute(6, "value", BindConverter.FormatValue(Value));
        builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder<TValue>(this, SetValueAsync, Value));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
