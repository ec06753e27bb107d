// Stand-in for Havit Blazor (not served by any registry): a checkbox per item, bound to a list of the ticked items' values.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

// Ticking adds the item's value to the bound list and unticking removes it; values of items this list does not show are kept.
public class HxCheckboxList<TValue, TItem> : HxInputBase<List<TValue>>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? ItemTextSelector { get; set; }
    [Parameter] public Func<TItem, TValue>? ItemValueSelector { get; set; }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        foreach (var (item, index) in (Data ?? []).Select((item, index) => (item, index)))
        {
            var value = ItemValueSelector!(item);
            var ticked = Value?.Contains(value) == true;
            var id = InputId + "_" + index;
            builder.OpenElement(0, "div");
            builder.SetKey(value);
            builder.AddAttribute(1, "class", "form-check");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "id", id);
            builder.AddAttribute(5, "class", InputCss("form-check-input"));
            builder.AddAttribute(6, "disabled", Enabled == false);
            builder.AddAttribute(7, "checked", ticked);
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                SetValueAsync(e.Value is true ? [.. Value ?? [], value] : (Value ?? []).Where(v => !EqualityComparer<TValue>.Default.Equals(v, value)).ToList())));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.OpenElement(9, "label");
            builder.AddAttribute(10, "for", id);
            builder.AddAttribute(11, "class", "form-check-label");
            builder.AddContent(12, ItemTextSelector?.Invoke(item) ?? item?.ToString());
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
