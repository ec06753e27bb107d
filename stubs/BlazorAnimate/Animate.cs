// Stand-in for BlazorAnimate (not served by any registry): shows its content with a plain CSS fade or slide.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorAnimate
{
    public record Animation(string Keyframes);

    public static class Animations
    {
        public static readonly Animation In = new("fade");
        public static readonly Animation FlipDown = new("flipdown");
        public static readonly Animation FlipUp = new("flipup");
        public static readonly Animation SlideRight = new("slideright");
    }

    public static class AnimationSpeeds
    {
        public static readonly TimeSpan Slow = TimeSpan.FromSeconds(1);
    }

    public class Animate : ComponentBase
    {
        [Parameter] public Animation Animation { get; set; } = Animations.In;
        [Parameter] public TimeSpan? Speed { get; set; }
        [Parameter] public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(0.5);
        [Parameter] public TimeSpan? Delay { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!Visible)
                return;
            var seconds = (Speed ?? Duration).TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "animate-" + Animation.Keyframes);
            var delay = (Delay ?? TimeSpan.Zero).TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
            builder.AddAttribute(2, "style", $"animation: {Animation.Keyframes} {seconds}s {delay}s both;");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }
}
