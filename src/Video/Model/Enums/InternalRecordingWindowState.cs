/*
 * Names the display states of a window: normal, minimized, maximized or fullscreen.
 */
namespace ZenroRa.Video.Model.Enums
{
    public enum InternalRecordingWindowState
    {
        Normal,
        Minimized,
        Maximized,
        Fullscreen
    }
} 
