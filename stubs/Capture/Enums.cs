// Enumerations of the capture engine (the engine is not part of this repository), with the members
// the first commit names.
namespace Capture
{
    public enum InfoBoxType
    {
        VideoSource,
        VideoSite,
        Plugin,
    }

    public enum InfoBoxMode
    {
        Capture,
        ChangeStartUp,
        ChangeOngoingCapture,
        ChangeOngoingQueueCapture,
        PreviewInstructions,
        PreviewProtection,
        SettingsChanged,
        CopyPasteLink,
        QuestionWithCheckbox,
        Confirmation,
        RecordingInfo,
        RecordingModeSettingsChangedInfo,
        QualitySettingsChangedInfo,
        RecordingSessionInfo,
        PluginRecordingOptions,
        PluginLoadContentAndRecordingOptions,
    }

    public enum CaptureSessionMethod
    {
        unknown,
        desktopvideo,
        anyscreen,
        copypastelink,
        url,
        LinkDownload,
        StreamCapture,
        InternalBrowserCapture,
        LinkDownloading,
        VideoRecording,
        ExternalFileDownload,
    }

    public enum CaptureVideoRecordingMode
    {
        none,
        NormalMode,
        QueueMode,
        BatchRecording,
        RecordingByPlayback,
        grabavformats,
    }

    public enum VideoRecordingBrowserType
    {
        EXTERNAL,
        INTERNAL,
    }

    public enum ResolvingMode
    {
        Preview,
        Full,
    }
}
