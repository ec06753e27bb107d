// Stand-in for Havit Blazor (not served by any registry): the form inputs' base: label, input group, bound value and the field's validation messages (with or without an EditForm).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public abstract class HxInputBase<TValue> : ComponentBase, IDisposable
{
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public string? LabelCssClass { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public string? InputCssClass { get; set; }
    [Parameter] public InputSize? InputSize { get; set; }
    [Parameter] public bool? Enabled { get; set; }
    [Parameter] public ValidationMessageMode? ValidationMessageMode { get; set; }
    [Parameter] public string? InputGroupStartText { get; set; }
    [Parameter] public RenderFragment? InputGroupStartTemplate { get; set; }
    [Parameter] public RenderFragment? InputGroupEndTemplate { get; set; }
    [Parameter] public string? InputGroupEndText { get; set; }
    /// <summary>
    /// LabelType is accepted but never read here, so the label always renders above the input. In
    /// Havit Blazor, Floating renders the label after the input inside a form-floating wrapper.
    /// </summary>
    [Parameter] public LabelType? LabelType { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }
    [CascadingParameter] private EditContext? EditContext { get; set; }

    protected string InputId { get; } = "hx" + Guid.NewGuid().ToString("N");
    private EditContext? _subscribed;

    protected override void OnParametersSet()
    {
        if (_subscribed != EditContext)
        {
            Dispose();
            _subscribed = EditContext;
            if (_subscribed != null)
            {
                _subscribed.OnValidationStateChanged += OnValidationStateChanged;
            }
        }
    }

    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e) => InvokeAsync(StateHasChanged);

    private string[] Messages => EditContext != null && ValueExpression != null
        ? EditContext.GetValidationMessages(FieldIdentifier.Create(ValueExpression)).ToArray() : [];

    protected string InputCss(string css) => Css.Join(css, InputSize is { } size && size != Bootstrap.InputSize.Regular ? css.Split(' ')[0] + (size == Bootstrap.InputSize.Small ? "-sm" : "-lg") : null,
        InputCssClass, Messages.Length > 0 ? "is-invalid" : null);

    protected async Task SetValueAsync(TValue value)
    {
        Value = value;
        await ValueChanged.InvokeAsync(value);
        if (EditContext != null && ValueExpression != null)
        {
            EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }
    }

    protected abstract void BuildInput(RenderTreeBuilder builder);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var group = InputGroupStartText != null || InputGroupStartTemplate != null || InputGroupEndTemplate != null || InputGroupEndText != null;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        if (Label != null)
        {
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", InputId);
            builder.AddAttribute(4, "class", Css.Join("form-label", LabelCssClass));
            builder.AddContent(5, Label);
            builder.CloseElement();
        }
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", group ? "input-group" : null);
        if (InputGroupStartText != null)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "input-group-text");
            builder.AddContent(10, InputGroupStartText);
            builder.CloseElement();
        }
        builder.AddContent(19, InputGroupStartTemplate);
        builder.OpenRegion(11);
        BuildInput(builder);
        builder.CloseRegion();
        builder.AddContent(12, InputGroupEndTemplate);
        if (InputGroupEndText != null)
        {
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "input-group-text");
            builder.AddContent(18, InputGroupEndText);
            builder.CloseElement();
        }
        builder.CloseElement();
        if (ValidationMessageMode != Bootstrap.ValidationMessageMode.None)
        {
            foreach (var message in Messages)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "invalid-feedback d-block");
                builder.AddContent(15, message);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    public void Dispose()
    {
        if (_subscribed != null)
        {
            _subscribed.OnValidationStateChanged -= OnValidationStateChanged;
        }
    }
}
