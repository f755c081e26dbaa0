// Interfaces and plain data of the program's shared contracts (ManagedInterfaces is not served by any
// registry): declared with the members the first commit calls. The views and the capture engine
// implement them; CaptureAudioConfig and CaptureVideoConfig are in-memory stand-ins of the program's config.
using System;
using System.Collections.Generic;
using Capture;

namespace ManagedInterfaces
{
    /// <summary>
    /// What the info box dialog is handed; the dialog works on the controller itself.
    /// </summary>
    public interface IInfoBoxController
    {
    }

    /// <summary>
    /// What the embedded browser's page script calls into.
    /// </summary>
    public interface IWebView2EventsBindings
    {
    }

    /// <summary>
    /// The shield window over the recording window; implemented by the view.
    /// </summary>
    public interface IInternalRecordingShieldWindow
    {
        void ShowWindow();
        void CloseWindow();
        void ActivateShield();
        void DeactivateShield();
        void ActivateFullscreen(bool activate);
        void ActivateEventsDetection(bool activate);
        void ChangeLocationAndSize();
    }

    public interface ICaptureAudioConfig
    {
        string SoundRecordingWithTaggingSettings { get; set; }
    }

    public interface ICaptureVideoConfig
    {
        string VideoRecordingWithTaggingSettings { get; set; }
        bool FirefoxForceFullHDAddonInstalled { get; set; }
        bool DoNotShowRAMLimitsWarningAgain { get; set; }
        string PreselectedBrowserId { get; }
        string LastSelectedBrowserId { get; set; }
    }

    public class CaptureAudioConfig : ICaptureAudioConfig
    {
        public string SoundRecordingWithTaggingSettings { get; set; } = string.Empty;
    }

    public class CaptureVideoConfig : ICaptureVideoConfig
    {
        public string VideoRecordingWithTaggingSettings { get; set; } = string.Empty;
        public bool FirefoxForceFullHDAddonInstalled { get; set; }
        public bool DoNotShowRAMLimitsWarningAgain { get; set; }
        public string PreselectedBrowserId { get; set; } = string.Empty;
        public string LastSelectedBrowserId { get; set; } = string.Empty;
    }

    [Flags]
    public enum EnumPluginFunctionality
    {
        VIDEO_CAPTURE = 1,
        PluginLocalPlayer = 2,
        PluginContentRetrievingModes = 4,
    }

    public class RecordingSpeed
    {
        public double Speed { get; set; } = 1.0;
    }

    public interface IPluginManaged
    {
        string PluginName { get; }
        string AssociatedSourceKey { get; }
        bool AlwaysUseSelectedInfoBoxSettings { get; set; }
        List<string> ContentRetrievingModes { get; }
        string ContentRetrievingModeId { get; }
        bool HasPluginFunctionality(EnumPluginFunctionality functionality);
        string GetInfoboxSettings(bool highSpeed, string captureMethodId);
    }

    public interface ILocalPlayerPluginManaged : IPluginManaged
    {
        bool SupportsDifferentRecordingSpeeds { get; }
        RecordingSpeed RecordingSpeed { get; }
        List<string> GetRecordingQualityProfiles();
    }

    public interface IPluginsOperations
    {
        IPluginManaged GetPluginBySourceKey(string sourceKey, bool onlyEnabled, EnumPluginFunctionality pluginFunctionality);
    }

    /// <summary>
    /// What a plugin's info box JSON holds.
    /// </summary>
    public class PluginInfoBoxSettings
    {
        public bool ShowWarningPanel { get; set; }
        public bool ShowNormalSpeedOption { get; set; }
        public bool ShowHighSpeedOption { get; set; }
        public List<WarningSection> WarningSections { get; set; } = new List<WarningSection>();
    }
}
