// Stand-in for Telerik UI for Blazor (not served by any registry): a slider between Min and Max by SmallStep, as a range input.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor
{
    public enum SliderTickPosition { Both, Before, After, None }
}

namespace Telerik.Blazor.Components
{
    public class TelerikSlider<TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public TValue Min { get; set; } = default!;
        [Parameter] public TValue Max { get; set; } = default!;
        [Parameter] public TValue SmallStep { get; set; } = default!;
        [Parameter] public TValue LargeStep { get; set; } = default!;
        [Parameter] public SliderTickPosition TickPosition { get; set; }
        [Parameter] public bool ShowButtons { get; set; } = true;
        [Parameter] public string? CssClass { get; set; }

        private static string? Text(object? value) => (value as IFormattable)?.ToString(null, CultureInfo.InvariantCulture);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "range");
            builder.AddAttribute(2, "class", string.Join(" ", new[] { "form-range", Class, CssClass }.Where(c => !string.IsNullOrEmpty(c))));
            builder.AddAttribute(3, "min", Text(Min));
            builder.AddAttribute(4, "max", Text(Max));
            builder.AddAttribute(5, "step", Text(SmallStep));
            builder.AddAttribute(6, "disabled", !Enabled);
            builder.AddAttribute(7, "value", Text(Value));
            // TickPosition, ShowButtons and LargeStep are accepted but ignored here, unlike
            // Telerik's slider, which draws tick marks and step buttons from them.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync((TValue)Convert.ChangeType(decimal.Parse((string)e.Value!, CultureInfo.InvariantCulture), typeof(TValue), CultureInfo.InvariantCulture))));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }
    }
}
