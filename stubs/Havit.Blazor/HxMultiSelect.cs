// Stand-in for Havit Blazor (not served by any registry): a multi-select dropdown of checkboxes (with a filter box when AllowFiltering), bound to a list of values.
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
    private string _filter = "";

    private string Text(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    private bool IsSelected(TItem item) => Value?.Contains(ValueSelector!(item)) == true;

    private Task ToggleAsync(TItem item)
    {
        var value = ValueSelector!(item);
        var selected = Value?.ToList() ?? new List<TValue>();
        if (!selected.Remove(value))
        {
            selected.Add(value);
        }
        return SetValueAsync(selected);
    }

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        var items = Data == null ? new List<TItem>() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        var chosen = items.Where(IsSelected).Select(Text).ToList();
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "id", InputId);
        builder.AddAttribute(5, "class", InputCss("form-select text-start text-truncate"));
        builder.AddAttribute(6, "disabled", Enabled == false || Data == null);
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
        builder.AddContent(8, Data == null ? NullDataText : chosen.Count == 0 ? EmptyText : string.Join(", ", chosen));
        builder.CloseElement();
        if (_open)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "dropdown-menu show w-100 p-2 overflow-auto");
            builder.AddAttribute(11, "style", "max-height: 300px;");
            if (AllowFiltering == true)
            {
                builder.OpenElement(12, "input");
                builder.AddAttribute(13, "class", "form-control form-control-sm mb-2");
                builder.AddAttribute(14, "placeholder", "Filter");
                builder.AddAttribute(15, "value", _filter);
                builder.AddAttribute(16, "oninput", EventCallback.Factory.CreateBinder<string>(this, v => _filter = v ?? "", _filter));
                builder.CloseElement();
            }
            foreach (var item in items.Where(i => Text(i).Contains(_filter, StringComparison.OrdinalIgnoreCase)))
            {
                var id = InputId + "-" + items.IndexOf(item);
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "form-check");
                builder.OpenElement(19, "input");
                builder.AddAttribute(20, "type", "checkbox");
                builder.AddAttribute(21, "id", id);
                builder.AddAttribute(22, "class", "form-check-input");
                builder.AddAttribute(23, "checked", IsSelected(item));
                builder.AddAttribute(24, "onchange", EventCallback.Factory.Create(this, () => ToggleAsync(item)));
                builder.CloseElement();
                builder.OpenElement(25, "label");
                builder.AddAttribute(26, "for", id);
                builder.AddAttribute(27, "class", "form-check-label");
                builder.AddContent(28, Text(item));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
