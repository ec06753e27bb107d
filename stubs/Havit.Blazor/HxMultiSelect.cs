// Stand-in for Havit Blazor (not served by any registry): a dropdown of checkboxes (with a filter box when AllowFiltering); Value is the list of the checked items' values.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxMultiSelect<TValue, TItem> : HxInputBase<List<TValue>>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? TextSelector { get; set; }
    [Parameter] public Func<TItem, TValue>? ValueSelector { get; set; }
    [Parameter] public bool? AutoSort { get; set; }
    [Parameter] public string? EmptyText { get; set; }
    [Parameter] public string? NullDataText { get; set; }
    [Parameter] public bool? AllowFiltering { get; set; }

    private bool _open;
    private string _filter = "";

    private string Text(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        var items = Data == null ? new List<TItem>() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        var selected = items.Where(i => Value?.Contains(ValueSelector!(i)) == true).Select(Text).ToList();
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", "dropdown");
        builder.AddAttribute(28, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => _open &= e.Key != "Escape"));
        builder.OpenElement(3, "button");
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "id", InputId);
        builder.AddAttribute(6, "class", InputCss("form-select text-start"));
        builder.AddAttribute(7, "disabled", Enabled == false || Data == null);
        // The list opens and closes only through this button or Escape, and a click elsewhere
        // leaves it open, unlike Havit's dropdown, which Bootstrap closes on an outside click.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
        builder.AddContent(9, Data == null ? NullDataText : selected.Count == 0 ? EmptyText : string.Join(", ", selected));
        builder.CloseElement();
        if (_open)
        {
            // Not Bootstrap's dropdown-menu: its Escape/arrow-key handler looks for a data-bs-toggle button this list has none of.
            builder.OpenElement(10, "ul");
            builder.AddAttribute(11, "class", "list-unstyled position-absolute w-100 bg-body border rounded shadow-sm py-1");
            builder.AddAttribute(12, "style", "z-index: 1030;");
            if (AllowFiltering == true)
            {
                builder.OpenElement(21, "li");
                builder.AddAttribute(22, "class", "px-2 pb-1");
                builder.OpenElement(23, "input");
                builder.AddAttribute(24, "class", "form-control form-control-sm");
                builder.AddAttribute(25, "placeholder", "Filter");
                builder.AddAttribute(26, "value", _filter);
                builder.AddAttribute(27, "oninput", EventCallback.Factory.CreateBinder<string>(this, v => _filter = v ?? "", _filter));
                builder.CloseElement();
                builder.CloseElement();
            }
            foreach (var item in items.Where(i => Text(i).Contains(_filter, StringComparison.OrdinalIgnoreCase)))
            {
                var value = ValueSelector!(item);
                var isChecked = Value?.Contains(value) == true;
                builder.OpenElement(12, "li");
                builder.OpenElement(13, "label");
                builder.AddAttribute(14, "class", "dropdown-item form-check px-4");
                builder.OpenElement(15, "input");
                builder.AddAttribute(16, "type", "checkbox");
                builder.AddAttribute(17, "class", "form-check-input me-2");
                builder.AddAttribute(18, "checked", isChecked);
                builder.AddAttribute(19, "onchange", EventCallback.Factory.Create(this, () => SetValueAsync(
                    isChecked ? Value!.Where(v => !Equals(v, value)).ToList() : (Value ?? new()).Append(value).ToList())));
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
