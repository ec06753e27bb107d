// Stand-in for Blazored.Video (not served by any registry): reads the video element's state and starts or pauses it.
export function state(video) {
    return {
        currentTime: video.currentTime, duration: video.duration || 0, paused: video.paused, ended: video.ended,
        volume: video.volume, muted: video.muted, playbackRate: video.playbackRate
    };
}

export function play(video) {
    return video.play();
}

export function pause(video) {
    video.pause();
}
