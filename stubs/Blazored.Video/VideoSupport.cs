// Stand-in for Blazored.Video (not served by any registry): the video events, the state read from the element, and what the component reports.
namespace Blazored.Video.Support;

public enum VideoEvents
{
    None, Abort, CanPlay, CanPlayThrough, DurationChange, Emptied, Ended, Error, LoadedData, LoadedMetadata, LoadStart,
    Pause, Play, Playing, Progress, RateChange, Seeked, Seeking, Stalled, Suspend, TimeUpdate, VolumeChange, Waiting
}

public class VideoStateOptions
{
    public bool All { get; set; }
}

public class VideoState
{
    public double CurrentTime { get; set; }
    public double Duration { get; set; }
    public bool Paused { get; set; }
    public bool Ended { get; set; }
    public double Volume { get; set; }
    public bool Muted { get; set; }
    public double PlaybackRate { get; set; }
}

public class VideoEventData
{
    public VideoEvents EventName { get; set; }
    public VideoState State { get; set; } = new();
}
