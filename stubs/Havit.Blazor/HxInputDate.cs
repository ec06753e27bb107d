// Stand-in for Havit Blazor (not served by any registry): a date input (the browser's date picker) bound to a DateTime or DateTime?.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputDate<TValue> : HxInputBase<TValue>
{
    private Task ChangeAsync(ChangeEventArgs e) =>
        SetValueAsync(DateTime.TryParseExact(e.Value as string, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? (TValue)(object)date : default!);

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "date");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "disabled", Enabled == false);
        builder.AddAttribute(6, "value", Value is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
