/*
 * Names the playback events a WebView2 playing-info event can report.
 */
namespace ZenroRa.Shared.WebView2
{
    public enum WebView2PlayingInfoEventType
    {
        PlaybackStarted,
        PlaybackStopped,
        PlaybackPaused,
        PlaybackResumed,
        TimeUpdated
    }
}
