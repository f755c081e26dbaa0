// Stand-in for the program's component library: the device checks (WebView2, GPU encoding), the
// encoding profiles in use and the quality formats are plain state that the host sets; the licence
// check refuses every feature unless a test's own call allows it.
using System.Collections.Generic;
using System.Windows;

namespace TormeraComponents
{
    public enum EnumTormeraFeatures
    {
        HighSpeedRecording = 1,
    }

    [System.Flags]
    public enum EnumTormeraFeaturesCaptureMinor
    {
        ioBoostedAudio = 0x100,
        ioHighSpeedRecordingForAllFileFormats = 0x200,
    }

    public class FeaturesValidator
    {
        /// <summary>
        /// Features a test allows for itself; nothing in the program adds to it, so there every feature
        /// stays refused.
        /// </summary>
        public HashSet<EnumTormeraFeatures> AllowedByTest { get; } = new HashSet<EnumTormeraFeatures>();

        public bool isFeatureAllowed(EnumTormeraFeatures feature, bool showDialog) => this.AllowedByTest.Contains(feature);

        public bool isFeatureAllowed(EnumTormeraFeatures feature, bool showDialog, Window owner) => this.AllowedByTest.Contains(feature);
    }

    public static class TormeraKernelBase
    {
        public static FeaturesValidator FeaturesValidator { get; } = new FeaturesValidator();
    }

    public class TormeraInfo
    {
        public static TormeraInfo Instance { get; } = new TormeraInfo();

        public bool IsWebView2Installed { get; set; }
    }

    public class EncodingProfile
    {
        public string Name { get; set; } = string.Empty;
        public bool IsGpuEncodingSupported { get; set; }
    }

    public class VideoEncodingProfiles
    {
        public EncodingProfile SelectedProfile { get; set; } = new EncodingProfile();
        public List<EncodingProfile> RecentProfilesInCurrentSession { get; } = new List<EncodingProfile>();
    }

    public class EncodingProfilesDataModel
    {
        public static EncodingProfilesDataModel Instance { get; } = new EncodingProfilesDataModel();

        public VideoEncodingProfiles Video { get; } = new VideoEncodingProfiles();
        public EncodingProfiles.ConversionSettings ConversionSettings { get; set; } = new EncodingProfiles.ConversionSettings();
        public bool IsGPUHardwareAccelerationAvailable { get; set; }

        public bool AnyGPUHardwareAccelerationAvailable() => this.IsGPUHardwareAccelerationAvailable;
    }

    public static class EncodingHardwareAcceleration
    {
        /// <summary>
        /// The GPU that encodes; empty when the machine has none.
        /// </summary>
        public static string GPUHardwareName { get; set; } = string.Empty;

        public static string GetGPUEncodingHardwareName() => GPUHardwareName;

        /// <summary>
        /// Switching off is always possible; switching on needs a GPU.
        /// </summary>
        public static bool CanSwitchGPUHardwareAcceleration(bool enable) => !enable || !string.IsNullOrEmpty(GPUHardwareName);
    }

    public class PrimaryAlternativeQualityFormat
    {
    }

    public class AlternativeQualityFormat
    {
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public bool IsSd { get; set; }
        public bool IsHd { get; set; }
        public bool Is2K { get; set; }
        public bool Is4K { get; set; }
        public bool Is8K { get; set; }
        public string FileExtension { get; set; } = string.Empty;
        public bool IsDefault { get; set; }
        public List<PrimaryAlternativeQualityFormat> PrimaryFormatList { get; set; } = new List<PrimaryAlternativeQualityFormat>();
    }
}

namespace TormeraComponents.TaskDialogs
{
    public enum TaskDialogCommonButtons
    {
        OK,
        YesNo,
    }

    public enum TaskDialogIcon
    {
        Warning,
        Error,
    }

    public enum TaskDialogSimpleResult
    {
        None,
        Ok,
        Yes,
        No,
    }

    /// <summary>
    /// Stand-in of the message box: it hands the message to the box that the program's UI registers.
    /// </summary>
    public static class TaskDialog
    {
        /// <summary>
        /// The message box that the program's UI registers: it gets the text, caption, buttons and icon
        /// and answers what the user chose.
        /// </summary>
        public static System.Func<string, string, TaskDialogCommonButtons, TaskDialogIcon, TaskDialogSimpleResult> MessageDialog { get; set; }

        public static TaskDialogSimpleResult ShowMessage(string text, string caption, TaskDialogCommonButtons buttons, TaskDialogIcon icon, object owner = null)
        {
            return MessageDialog?.Invoke(text, caption, buttons, icon) ?? TaskDialogSimpleResult.None;
        }
    }
}
