// Stand-in for Havit Blazor (not served by any registry): a multi-select as a dropdown of checkboxes; the button shows the chosen texts, or EmptyText when none is chosen.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxMultiSelect<TValue, TItem> : HxInputBase<List<TValue>>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? TextSelector { get; set; }
    [Parameter] public Func<TItem, TValue>? ValueSelector { get; set; }
    [Parameter] public string? EmptyText { get; set; }
    [Parameter] public string? NullDataText { get; set; }
    [Parameter] public bool? AutoSort { get; set; }

    private bool _open;

    private string Text(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    private Task ToggleAsync(TValue value)
    {
        var chosen = Value?.ToList() ?? new List<TValue>();
        if (!chosen.Remove(value))
        {
            chosen.Add(value);
        }
        return SetValueAsync(chosen);
    }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        var items = Data == null ? new List<TItem>() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        var chosen = items.Where(i => Value?.Contains(ValueSelector!(i)) == true).Select(Text).ToList();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown");
        builder.OpenElement(2, "button");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "id", InputId);
        builder.AddAttribute(6, "class", InputCss("form-select text-start text-truncate"));
        builder.AddAttribute(7, "disabled", Enabled == false || Data == null);
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
        builder.AddContent(9, Data == null ? NullDataText : chosen.Count == 0 ? EmptyText : string.Join(", ", chosen));
        builder.CloseElement();
        if (_open)
        {
            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "dropdown-menu show w-100");
            foreach (var item in items)
            {
                var value = ValueSelector!(item);
                builder.OpenElement(12, "li");
                builder.OpenElement(13, "label");
                builder.AddAttribute(14, "class", "dropdown-item");
                builder.OpenElement(15, "input");
                builder.AddAttribute(16, "type", "checkbox");
                builder.AddAttribute(17, "class", "form-check-input me-2");
                builder.AddAttribute(18, "checked", Value?.Contains(value) == true);
                builder.AddAttribute(19, "onchange", EventCallback.Factory.Create(this, () => ToggleAsync(value)));
                builder.CloseElement();
                builder.AddContent(20, Text(item));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
