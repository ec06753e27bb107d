// Stand-in for Havit Blazor (not served by any registry): a number input bound to any numeric type (nullable or not), with an optional prefix.
using System.ComponentModel;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputNumber<TValue> : HxInputBase<TValue>
{
    [Parameter] public decimal? Step { get; set; }
    [Parameter] public decimal? Min { get; set; }
    [Parameter] public int? Decimals { get; set; }
    [Parameter] public string? Prefix { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        InputGroupStartText ??= Prefix;
        base.BuildRenderTree(builder);
    }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "number");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "step", Step is null or 0 ? "any" : Step.Value.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(6, "min", Min?.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(7, "disabled", Enabled == false);
        builder.AddAttribute(8, "value", Convert.ToString(Value, CultureInfo.InvariantCulture));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(Parse(e.Value as string))));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    private static TValue Parse(string? text) => string.IsNullOrWhiteSpace(text)
        ? default!
        : (TValue)TypeDescriptor.GetConverter(typeof(TValue)).ConvertFromString(null, CultureInfo.InvariantCulture, text)!;
}
