// Stand-in for Havit Blazor (not served by any registry): a number input for int, decimal or double (nullable or not), rounded to Decimals, with an optional Step, Min and Prefix.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputNumber<TValue> : HxInputBase<TValue>
{
    [Parameter] public int? Decimals { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public decimal? Step { get; set; }
    [Parameter] public decimal? Min { get; set; }
    [Parameter] public string? Prefix { get; set; }

    private static readonly Type Number = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

    private int Places => Decimals ?? (Number == typeof(int) || Number == typeof(long) ? 0 : 2);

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
        builder.AddAttribute(3, "step", Step > 0 ? Step.Value.ToString(CultureInfo.InvariantCulture) : Places == 0 ? "1" : "any");
        builder.AddAttribute(4, "min", Min?.ToString(CultureInfo.InvariantCulture));
        builder.AddAttribute(4, "id", InputId);
        builder.AddAttribute(5, "class", InputCss("form-control"));
        builder.AddAttribute(6, "placeholder", Placeholder);
        builder.AddAttribute(7, "disabled", Enabled == false);
        builder.AddAttribute(8, "value", (Value as IFormattable)?.ToString("F" + Places, CultureInfo.InvariantCulture));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(Parse(e.Value as string))));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    // An empty input gives null (zero for a non-nullable number); text that is no number keeps the value.
    private TValue Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return default!;
        }
        return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number)
            ? (TValue)Convert.ChangeType(Math.Round(number, Places, MidpointRounding.AwayFromZero), Number, CultureInfo.InvariantCulture)
            : Value;
    }
}
