// Stand-in for Blazored.Video (not served by any registry): a <video> element that reports the events named in VideoEventOptions, with the element's state, to EventFired, and starts or pauses playback.
using Blazored.Video.Support;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Blazored.Video;

public class BlazoredVideo : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Parameter] public Action<VideoEventData>? EventFired { get; set; }
    [Parameter] public Dictionary<VideoEvents, VideoStateOptions>? VideoEventOptions { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

    private ElementReference _video;
    private IJSObjectReference? _module;

    private async Task<IJSObjectReference> Module() =>
        _module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Blazored.Video/video.js");

    public async Task StartPlayback() => await (await Module()).InvokeVoidAsync("play", _video);

    public async Task PausePlayback() => await (await Module()).InvokeVoidAsync("pause", _video);

    private async Task Fire(VideoEvents name)
    {
        // The whole state is read whatever VideoStateOptions the event has, whereas Blazored.Video
        // fills only the properties those options select.
        var state = await (await Module()).InvokeAsync<VideoState>("state", _video);
        EventFired?.Invoke(new VideoEventData { EventName = name, State = state });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "video");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        foreach (var name in VideoEventOptions?.Keys.Where(k => k != VideoEvents.None) ?? [])
        {
            builder.AddAttribute(2, "on" + name.ToString().ToLowerInvariant(), EventCallback.Factory.Create(this, () => Fire(name)));
        }
        builder.AddElementReferenceCapture(3, element => _video = element);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }

    public async ValueTask DisposeAsync()
    {
        if (_module != null)
        {
            try
            {
                await _module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
        }
    }
}
