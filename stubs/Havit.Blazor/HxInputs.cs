// Stand-in for Havit Blazor (not served by any registry): text, textarea, checkbox/switch and select inputs on HxInputBase.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputText : HxInputBase<string>
{
    [Parameter] public InputType Type { get; set; }
    [Parameter] public BindEvent BindEvent { get; set; }
    [Parameter] public string? Placeholder { get; set; }

    protected virtual string Element => "input";

    private ElementReference _input;
    private string? _typed;

    public ValueTask FocusAsync() => _input.FocusAsync();

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Element);
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        // Bound on change, an Enter key handler would read the value before the change event commits it: the typed text is committed first.
        if (BindEvent == BindEvent.OnChange && AdditionalAttributes?.GetValueOrDefault("onkeydown") is EventCallback<KeyboardEventArgs> onKeyDown)
        {
            builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _typed = e.Value as string));
            builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async e =>
            {
                if (e.Key == "Enter" && _typed != null)
                {
                    await SetValueAsync(_typed);
                    _typed = null;
                }
                await onKeyDown.InvokeAsync(e);
            }));
        }
        if (Element == "input")
        {
            builder.AddAttribute(2, "type", Type.ToString().ToLowerInvariant());
        }
        builder.AddAttribute(3, "id", InputId);
        builder.AddAttribute(4, "class", InputCss("form-control"));
        builder.AddAttribute(5, "placeholder", Placeholder);
        builder.AddAttribute(6, "disabled", Enabled == false);
        builder.AddAttribute(7, "value", Value);
        builder.AddAttribute(8, BindEvent == BindEvent.OnInput ? "oninput" : "onchange", EventCallback.Factory.CreateBinder<string>(this, SetValueAsync, Value));
        builder.SetUpdatesAttributeName("value");
        builder.AddElementReferenceCapture(9, r => _input = r);
        builder.CloseElement();
    }
}

public class HxInputTextArea : HxInputText
{
    protected override string Element => "textarea";
}

public class HxCheckbox : HxInputBase<bool>
{
    [Parameter] public string? Text { get; set; }
    [Parameter] public string? TextCssClass { get; set; }

    protected virtual string CheckCss => "form-check";

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CheckCss);
        builder.OpenElement(2, "input");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "id", InputId);
        builder.AddAttribute(6, "class", InputCss("form-check-input"));
        builder.AddAttribute(7, "disabled", Enabled == false);
        builder.AddAttribute(8, "checked", Value);
        builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder<bool>(this, SetValueAsync, Value));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "for", InputId);
        builder.AddAttribute(12, "class", Css.Join("form-check-label", TextCssClass));
        builder.AddContent(13, Text);
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class HxSwitch : HxCheckbox
{
    protected override string CheckCss => "form-check form-switch";
}

// Options are the items' indexes; the null option (kept when Nullable, by default when TValue takes null) shows NullText (NullDataText while Data is null).
public class HxSelect<TValue, TItem> : HxInputBase<TValue>
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? TextSelector { get; set; }
    [Parameter] public Func<TItem, TValue>? ValueSelector { get; set; }
    [Parameter] public bool? Nullable { get; set; }
    [Parameter] public string? NullText { get; set; }
    [Parameter] public string? NullDataText { get; set; }
    [Parameter] public bool? AutoSort { get; set; }
    [Parameter] public string? Placeholder { get; set; }

    private List<TItem> _items = new();

    private string Text(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        _items = Data == null ? new() : (AutoSort != false ? Data.OrderBy(Text) : Data).ToList();
        var selected = _items.FindIndex(i => EqualityComparer<TValue>.Default.Equals(ValueSelector!(i), Value));
        builder.OpenElement(0, "select");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "id", InputId);
        builder.AddAttribute(3, "class", InputCss("form-select"));
        builder.AddAttribute(4, "disabled", Enabled == false || Data == null);
        builder.AddAttribute(5, "value", selected < 0 ? "" : selected.ToString());
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            SetValueAsync(int.TryParse(e.Value as string, out var index) ? ValueSelector!(_items[index]) : default!)));
        builder.SetUpdatesAttributeName("value");
        if ((Nullable ?? default(TValue) == null) || selected < 0)
        {
            builder.OpenElement(7, "option");
            builder.AddAttribute(8, "value", "");
            builder.AddContent(9, Data == null ? NullDataText : NullText ?? Placeholder);
            builder.CloseElement();
        }
        for (var i = 0; i < _items.Count; i++)
        {
            builder.OpenElement(10, "option");
            builder.AddAttribute(11, "value", i.ToString());
            builder.AddContent(12, Text(_items[i]));
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
