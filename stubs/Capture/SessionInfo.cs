// Stand-in for the capture engine's site database and browsers: plain in-memory records that the host
// fills (sites, their browsers, what their info box offers), and browsers that keep their launch state.
using System.Collections.Generic;

namespace Capture
{
    public class GroupSection
    {
        public string Id { get; set; } = string.Empty;
    }

    /// <summary>
    /// A capture method entry or a site entry of the engine's list.
    /// </summary>
    public class CaptureSessionInfo
    {
        public string GroupName { get; set; } = string.Empty;
        public string SiteName { get; set; } = string.Empty;
        public string SiteSourceKey { get; set; } = string.Empty;
        public string SiteUrl { get; set; }
        public string DetectedSiteUrl { get; set; } = string.Empty;
        public CaptureSessionMethod Method { get; set; }
        public bool IsMethod { get; set; }
        public bool IsInternalRecordingSupported { get; set; }
        public bool IsQueuedRecording { get; set; }
        public bool SupportDirectLinkDownload { get; set; }
        public GroupSection Section { get; set; }
        public bool HasGroupSection => this.Section != null;
        public SiteHintBrowser InternalBrowser { get; set; }
        public List<SiteHintBrowser> Browsers { get; set; }

        /// <summary>
        /// What the site's info box offers (its options) and whether the site asks for the panel.
        /// </summary>
        public AudioInfoBoxSettings InfoBoxOffer { get; set; } = new AudioInfoBoxSettings();
    }

    public class SiteSessionInfo : CaptureSessionInfo
    {
    }

    public class LaunchParams
    {
        public string Url { get; set; } = string.Empty;
        public bool NoSandbox { get; set; }
        public bool ForceFullHD { get; set; }
        public bool Enable6chAudio { get; set; }
        public bool Restart { get; set; }
        public bool FullScreen { get; set; }
        public bool Maximized { get; set; }
        public bool PrepareForVideoRecording { get; set; }
        public bool PrepareForHighSpeedVideoRecording { get; set; }
        public bool ApplySubtitlesWorkaround { get; set; }
        public bool PrepareForAdvancedSplitting { get; set; }
    }

    public class RunningParams
    {
        public bool NoSandbox { get; set; }
        public bool ForceFullHD { get; set; }
        public bool Is6chAudioEnabled { get; set; }
        public bool IsPreparedForVideoRecording { get; set; }
        public bool IsPreparedForHighSpeedVideoRecording { get; set; }
        public bool IsAdvancedSplittingAvailable { get; set; }
        public bool SubtitlesWorkaroundApplied { get; set; }
    }

    public class SiteHintBrowser
    {
        private RunningParams runningParams;

        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string ExtendedName { get; set; } = string.Empty;
        public bool IsInternal { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsProtected { get; set; }
        public bool IsDefault { get; set; }
        public bool IsSandboxable { get; set; }
        public bool IsHighSpeedVideoRecordingSupported { get; set; }
        public bool IsAdvancedSplittingSupported { get; set; }
        public bool IsVideoRecordable { get; set; }
        public bool IsAbleSubtitleCapture { get; set; }
        public bool IsAbleSubtitleSearch { get; set; }
        public bool DoesSubtitleCaptureRequireWorkaround { get; set; }
        public bool IsAbleForceFullHD { get; set; }
        public bool IsAble6chAudioPlayback { get; set; }
        public string AddonNameForFullHD { get; set; } = string.Empty;
        public string AddonUrlForFullHD { get; set; } = string.Empty;
        public List<double> RecordingSpeeds { get; set; }
        public LaunchParams LaunchParams { get; set; }
        public string JavascriptCodeToInject { get; set; } = string.Empty;
        public LaunchParams PreLaunchParams { get; private set; }

        public bool IsRunning() => this.runningParams != null;

        public bool IsRunning(out RunningParams param)
        {
            param = this.runningParams;
            return param != null;
        }

        /// <summary>
        /// Starts the browser with the given parameters; a browser that is not installed does not start.
        /// </summary>
        public bool Launch(LaunchParams param)
        {
            if (!this.IsInstalled)
            {
                return false;
            }
            this.LaunchParams = param;
            this.runningParams = new RunningParams
            {
                NoSandbox = param.NoSandbox,
                ForceFullHD = param.ForceFullHD,
                Is6chAudioEnabled = param.Enable6chAudio,
                IsPreparedForVideoRecording = param.PrepareForVideoRecording,
                IsPreparedForHighSpeedVideoRecording = param.PrepareForHighSpeedVideoRecording,
                IsAdvancedSplittingAvailable = param.PrepareForAdvancedSplitting,
                SubtitlesWorkaroundApplied = param.ApplySubtitlesWorkaround,
            };
            return true;
        }

        public void PreLaunch(LaunchParams param)
        {
            this.PreLaunchParams = param;
        }

        public string GetCommandLineArguments(LaunchParams param)
        {
            var arguments = new List<string>();
            if (param.NoSandbox) arguments.Add("--no-sandbox");
            if (param.ForceFullHD) arguments.Add("--force-fullhd");
            if (param.Enable6chAudio) arguments.Add("--enable-6ch-audio");
            if (param.PrepareForHighSpeedVideoRecording) arguments.Add("--high-speed-recording");
            if (param.PrepareForAdvancedSplitting) arguments.Add("--advanced-splitting");
            if (param.ApplySubtitlesWorkaround) arguments.Add("--subtitles-workaround");
            return string.Join(" ", arguments);
        }

        public string GetJavascriptCodeToInject() => this.JavascriptCodeToInject;
    }

    public static class SiteHintBrowserHelper
    {
        /// <summary>
        /// Launch parameters for recording the site in the browser with the recording's options, as far
        /// as the browser supports them; onlyVideo leaves surround sound out.
        /// </summary>
        public static LaunchParams GetLaunchParamsForSelectedBrowser(bool onlyVideo, bool fullScreen, bool restart, string url,
            SiteHintBrowser browser, VideoRecordingBase videoRecording)
        {
            return new LaunchParams
            {
                Url = url,
                NoSandbox = !browser.IsSandboxable,
                FullScreen = fullScreen,
                Maximized = !fullScreen,
                Restart = restart,
                PrepareForVideoRecording = true,
                ForceFullHD = videoRecording.IsForceFullHDEnabled && browser.IsAbleForceFullHD,
                Enable6chAudio = !onlyVideo && videoRecording.IsRecordingSurroundSoundEnabled && browser.IsAble6chAudioPlayback,
                PrepareForHighSpeedVideoRecording = videoRecording.IsHighRecordingSpeedEnabled && browser.IsHighSpeedVideoRecordingSupported,
                PrepareForAdvancedSplitting = videoRecording.IsAdvancedSplittingEnabled && browser.IsAdvancedSplittingSupported,
                ApplySubtitlesWorkaround = videoRecording.SubtitleMode != VideoRecordingBase.SubtitleModes.None && browser.DoesSubtitleCaptureRequireWorkaround,
            };
        }
    }
}
