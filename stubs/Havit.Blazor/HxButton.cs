// Stand-in for Havit Blazor (not served by any registry): Bootstrap buttons; HxSubmit submits its form (or the form named by FormId).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxButton : ComponentBase
{
    [Parameter] public string? Text { get; set; }
    [Parameter] public IconBase? Icon { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public bool? Enabled { get; set; }
    [Parameter] public ThemeColor? Color { get; set; }
    [Parameter] public bool? Outline { get; set; }
    [Parameter] public ButtonSize? Size { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public string? FormId { get; set; }
    // While true the button shows a spinner and is disabled, so a save in progress is not sent twice.
    [Parameter] public bool? Spinner { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    protected virtual string Type => "button";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var color = Color is null or ThemeColor.None ? null : "btn-" + (Outline == true ? "outline-" : "") + Color.Value.Name();
        var size = Size switch { ButtonSize.Small => "btn-sm", ButtonSize.ExtraSmall => "btn-sm py-0 px-1", ButtonSize.Large => "btn-lg", _ => null };
        builder.OpenElement(0, "button");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "type", Type);
        builder.AddAttribute(3, "class", Css.Join("btn", color, size, CssClass));
        builder.AddAttribute(4, "disabled", Enabled == false || Spinner == true);
        builder.AddAttribute(5, "form", FormId);
        if (OnClick.HasDelegate)
        {
            builder.AddAttribute(6, "onclick", OnClick);
        }
        if (Icon != null)
        {
            builder.OpenElement(7, "i");
            builder.AddAttribute(8, "class", Css.Join(Icon.CssClass, Text != null || ChildContent != null ? "me-1" : null));
            builder.CloseElement();
        }
        // The spinner shows only when Spinner is true. In Havit Blazor a null Spinner also shows
        // it, and disables the button, while an OnClick handler is running.
        if (Spinner == true)
        {
            builder.AddMarkupContent(11, "<span class=\"spinner-border spinner-border-sm me-1\"></span>");
        }
        builder.AddContent(9, Text);
        builder.AddContent(10, ChildContent);
        builder.CloseElement();
    }
}

public class HxSubmit : HxButton
{
    protected override string Type => "submit";
}
