// Stand-in for Havit Blazor (not served by any registry): a number input rounded to Decimals; text that is no number leaves the value as it was.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputNumber<TValue> : HxInputBase<TValue>
{
    [Parameter] public int? Decimals { get; set; }

    private static readonly Type Target = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

    private string? Text => Value is IFormattable number ? number.ToString(Decimals is int d ? "F" + d : null, CultureInfo.CurrentCulture) : null;

    private Task ChangeAsync(ChangeEventArgs e)
    {
        var text = e.Value as string;
        if (string.IsNullOrWhiteSpace(text))
        {
            return SetValueAsync(default!);
        }
        if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
        {
            StateHasChanged();
            return Task.CompletedTask;
        }
        if (Decimals is int decimals)
        {
            number = Math.Round(number, decimals);
        }
        return SetValueAsync((TValue)Convert.ChangeType(number, Target, CultureInfo.InvariantCulture));
    }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "text");
        builder.AddAttribute(3, "inputmode", "decimal");
        builder.AddAttribute(4, "id", InputId);
        builder.AddAttribute(5, "class", InputCss("form-control"));
        builder.AddAttribute(6, "disabled", Enabled == false);
        builder.AddAttribute(7, "value", Text);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
