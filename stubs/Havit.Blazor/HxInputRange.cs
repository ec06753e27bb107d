// Stand-in for Havit Blazor (not served by any registry): a range slider between Min and Max by Step, bound on change or on input.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputRange<TValue> : HxInputBase<TValue>
{
    [Parameter] public TValue Min { get; set; } = default!;
    [Parameter] public TValue Max { get; set; } = default!;
    [Parameter] public TValue? Step { get; set; }
    [Parameter] public BindEvent? BindEvent { get; set; }

    private static string? Text(object? value) => (value as IFormattable)?.ToString(null, CultureInfo.InvariantCulture);

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "range");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-range"));
        builder.AddAttribute(5, "min", Text(Min));
        builder.AddAttribute(6, "max", Text(Max));
        builder.AddAttribute(7, "step", Text(Step));
        builder.AddAttribute(8, "disabled", Enabled == false);
        builder.AddAttribute(9, "value", Text(Value));
        builder.AddAttribute(10, BindEvent == Bootstrap.BindEvent.OnInput ? "oninput" : "onchange",
            EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync((TValue)Convert.ChangeType(decimal.Parse((string)e.Value!, CultureInfo.InvariantCulture), Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue), CultureInfo.InvariantCulture))));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
