// Stand-in for Havit Blazor (not served by any registry): a date input bound to DateTime or DateTime? (also DateOnly).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputDate<TValue> : HxInputBase<TValue>
{
    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "date");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "disabled", Enabled == false);
        builder.AddAttribute(6, "value", Value switch { DateTime d => d.ToString("yyyy-MM-dd"), DateOnly d => d.ToString("yyyy-MM-dd"), _ => "" });
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(Parse(e.Value as string))));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    private static TValue Parse(string? text)
    {
        if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, out var date))
        {
            return default!;
        }
        var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
        return (TValue)(type == typeof(DateOnly) ? DateOnly.FromDateTime(date) : (object)date);
    }
}
