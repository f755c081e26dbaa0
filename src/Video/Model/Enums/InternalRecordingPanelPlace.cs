/*
 * Names the two places where an internal recording panel can sit.
 */
namespace ZenroRa.Video.Model.Enums
{
    public enum InternalRecordingPanelPlace
    {
        MainAppWindow,
        InternalRecordingWindow
    }
} 
