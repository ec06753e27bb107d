// Stand-in for Havit Blazor (not served by any registry): a radio button per item, bound to the chosen item's value.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxRadioButtonList<TValue, TItem> : HxInputBase<TValue>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? ItemTextSelector { get; set; }
    [Parameter] public Func<TItem, TValue>? ItemValueSelector { get; set; }
    [Parameter] public bool Inline { get; set; }
    [Parameter] public bool? AutoSort { get; set; }

    private string Text(TItem item) => ItemTextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        var items = Data == null ? new List<TItem>() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        foreach (var (item, index) in items.Select((item, index) => (item, index)))
        {
            // A null ItemValueSelector throws here, unlike Havit Blazor, which uses the item
            // itself as the value when TValue and TItem are the same type.
            var value = ItemValueSelector!(item);
            var id = InputId + "_" + index;
            builder.OpenElement(0, "div");
            builder.SetKey(value);
            builder.AddAttribute(1, "class", Css.Join("form-check", Inline ? "form-check-inline" : null));
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "radio");
            builder.AddAttribute(4, "id", id);
            builder.AddAttribute(5, "name", InputId);
            builder.AddAttribute(6, "class", InputCss("form-check-input"));
            builder.AddAttribute(7, "disabled", Enabled == false);
            builder.AddAttribute(8, "checked", EqualityComparer<TValue>.Default.Equals(Value, value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetValueAsync(value)));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "for", id);
            builder.AddAttribute(12, "class", "form-check-label");
            builder.AddContent(13, Text(item));
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
