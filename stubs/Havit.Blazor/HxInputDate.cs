// Stand-in for Havit Blazor (not served by any registry): a date input (DateTime or DateTime?) whose picker offers MinDate..MaxDate.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputDate<TValue> : HxInputBase<TValue>
{
    [Parameter] public DateTime? MinDate { get; set; }
    [Parameter] public DateTime? MaxDate { get; set; }

    private static string? Format(DateTime? date) => date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Renders the browser's own date input, where Havit's HxInputDate shows a text box with a
    /// calendar dropdown and flags unparsable text as invalid.
    /// </summary>
    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", "date");
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "min", Format(MinDate));
        builder.AddAttribute(6, "max", Format(MaxDate));
        builder.AddAttribute(7, "disabled", Enabled == false);
        builder.AddAttribute(8, "value", Format((DateTime?)(object?)Value));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    // A blank entry clears the value.
    private Task OnChange(ChangeEventArgs e) =>
        SetValueAsync(DateTime.TryParseExact(e.Value as string, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? (TValue)(object)date : default!);
}
