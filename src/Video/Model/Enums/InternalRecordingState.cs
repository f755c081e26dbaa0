/*
 * Names the internal recording states: inactive, preview, normal recording and queue recording.
 */
namespace ZenroRa.Video.Model.Enums
{
    public enum InternalRecordingState
    {
        Inactive,
        Preview,
        NormalRecording,
        QueueRecording
    }
} 
