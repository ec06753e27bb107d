// Stand-in for Havit Blazor (not served by any registry): a multi-select as a dropdown button over a list of checkboxes; the button reads the picked items' texts (EmptyText when none).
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
    [Parameter] public bool? AllowFiltering { get; set; }

    private bool _open;
    private string? _filter;

    private string Text(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    private bool IsPicked(TItem item) => Value?.Contains(ValueSelector!(item)) == true;

    private Task ToggleAsync(TItem item, bool pick)
    {
        var value = ValueSelector!(item);
        var values = (Value ?? new()).Where(v => !EqualityComparer<TValue>.Default.Equals(v, value)).ToList();
        if (pick)
        {
            values.Add(value);
        }
        return SetValueAsync(values);
    }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        var items = Data == null ? new List<TItem>() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        var picked = items.Where(IsPicked).Select(Text).ToList();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown w-100");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "id", InputId);
        builder.AddAttribute(5, "class", InputCss("form-select text-start text-truncate"));
        builder.AddAttribute(6, "disabled", Enabled == false || Data == null);
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
        builder.AddContent(8, Data == null ? NullDataText : picked.Count == 0 ? EmptyText : string.Join(", ", picked));
        builder.CloseElement();
        if (_open)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dropdown-menu show w-100 overflow-auto");
            builder.AddAttribute(11, "style", "max-height: 300px;");
            if (AllowFiltering == true)
            {
                builder.OpenElement(20, "input");
                builder.AddAttribute(21, "class", "form-control form-control-sm mx-2 mb-1 w-auto");
                builder.AddAttribute(22, "placeholder", "Filter");
                builder.AddAttribute(23, "value", _filter);
                builder.AddAttribute(24, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _filter = e.Value as string));
                builder.CloseElement();
            }
            foreach (var item in items.Where(i => string.IsNullOrEmpty(_filter) || Text(i).Contains(_filter, StringComparison.OrdinalIgnoreCase)))
            {
                builder.OpenElement(12, "label");
                builder.AddAttribute(13, "class", "dropdown-item d-flex gap-2");
                builder.OpenElement(14, "input");
                builder.AddAttribute(15, "type", "checkbox");
                builder.AddAttribute(16, "class", "form-check-input");
                builder.AddAttribute(17, "checked", IsPicked(item));
                builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ToggleAsync(item, e.Value is true)));
                builder.CloseElement();
                builder.AddContent(19, Text(item));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
