// Stand-in for Havit Blazor (not served by any registry): a date input (DateTime or DateTime?) on HxInputBase.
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
        builder.AddAttribute(6, "value", (Value as DateTime?)?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            SetValueAsync(DateTime.TryParse(e.Value as string, CultureInfo.InvariantCulture, out var date) ? (TValue)(object)date : default!)));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
