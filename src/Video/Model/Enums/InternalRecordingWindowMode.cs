/*
 * Names the modes of the internal recording window: inactive, visible or hidden.
 */
namespace ZenroRa.Video.Model.Enums
{
    public enum InternalRecordingWindowMode
    {
        Inactive,
        Visible,
        Hidden
    }
} 
