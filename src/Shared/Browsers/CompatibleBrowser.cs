/*
 * Presents a SiteHintBrowser to bindable views. Static capabilities are passed straight through,
 * while each IsRunningWith property asks the browser for its live running parameters on every
 * read. Nothing is cached, so views see a new running state only after NotifyStates raises change
 * notifications. Start launches the browser either with a caller-built LaunchParams or with a
 * fixed recording preset.
 */
using Capture;
using ManagedInterfaces;

namespace ZenroRa.Shared.Browsers
{
    public class CompatibleBrowser : BindableObject
    {
        /// <summary>
        /// Every property dereferences the wrapped browser, so it must not be null.
        /// </summary>
        public CompatibleBrowser(SiteHintBrowser browser)
        {
            this.Browser = browser;
        }

        /// <summary>
        /// Only the constructor assigns it, so one wrapper always describes the same browser.
        /// </summary>
        public SiteHintBrowser Browser
        {
            get; private set;
        }

        public string Id {
            get
            {
                return this.Browser.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.Browser.Name;
            }
        }

        public string ExtendedName
        {
            get
            {
                return this.Browser.ExtendedName;
            }
        }

        public bool IsInternal
        {
            get
            {
                return this.Browser.IsInternal;
            }
        }

        public bool IsInstalled
        {
            get
            {
                return this.Browser.IsInstalled;
            }
        }

        public bool IsProtected
        {
            get
            {
                return this.Browser.IsProtected;
            }
        }

        public bool IsDefault
        {
            get
            {
                return this.Browser.IsDefault;
            }
        }

        public bool IsRunning
        {
            get
            {
                // Uses the parameterless IsRunning on each read, unlike the IsRunningWith
                // properties, which use the overload that also returns the running parameters.
                return this.Browser.IsRunning();
            }
        }

        public bool IsSandboxable
        {
            get
            {
                return this.Browser.IsSandboxable;
            }
        }

        public bool IsHighSpeedVideoRecordingSupported
        {
            get
            {
                return this.Browser.IsHighSpeedVideoRecordingSupported;
            }
        }

        public bool IsAdvancedSplittingSupported
        {
            get
            {
                return this.Browser.IsAdvancedSplittingSupported;
            }
        }

        public bool IsVideoRecordable
        {
            get
            {
                return this.Browser.IsVideoRecordable;
            }
        }

        public bool IsAbleSubtitleCapture
        {
            get
            {
                return this.Browser.IsAbleSubtitleCapture;
            }
        }

        public bool IsAbleSubtitleSearch
        {
            get
            {
                return this.Browser.IsAbleSubtitleSearch;
            }
        }

        public bool IsSubtitleCaptureRequireWorkaround
        {
            get
            {
                // The property name differs from the underlying one, so bindings must use
                // IsSubtitleCaptureRequireWorkaround.
                return this.Browser.DoesSubtitleCaptureRequireWorkaround;
            }
        }

        public bool IsAbleForceFullHD
        {
            get
            {
                return this.Browser.IsAbleForceFullHD;
            }
        }

        public bool IsAbleSurroundSoundPlayback
        {
            get
            {
                // Maps the browser's six-channel audio flag to the surround-sound name used by
                // views.
                return this.Browser.IsAble6chAudioPlayback;
            }
        }

        public string AddonNameForFullHD
        {
            get
            {
                return this.Browser.AddonNameForFullHD;
            }
        }

        public string AddonUrlForFullHD
        {
            get
            {
                return this.Browser.AddonUrlForFullHD;
            }
        }

        public bool SupportsRecordingSpeeds
        {
            get
            {
                // A null speeds list and an empty one both count as unsupported.
                return this.Browser.RecordingSpeeds != null && this.Browser.RecordingSpeeds.Count > 0;
            }
        }

        /// <summary>
        /// Each IsRunningWith getter re-queries the browser through its private helper, so reading
        /// several of them issues several running-state checks.
        /// </summary>
        public bool IsRunningWithForcedFullHD
        {
            get
            {
                return IsRunningForceFullHD();
            }
        }

        public bool IsRunningWithEnabledSurroundSound
        {
            get
            {
                return this.IsRunningSurroundSoundEnabled();
            }
        }

        public bool IsRunningWithVideoRecordable
        {
            get
            {
                return this.IsRunningVideoRecordable();
            }
        }

        public bool IsRunningWithNoSandbox
        {
            get
            {
                return this.IsRunningNoSandbox();
            }
        }

        public bool IsRunningWithHighSpeedVideoRecordingSupported
        {
            get
            {
                return this.IsRunningHighSpeedVideoRecordingSupported();
            }
        }

        public bool IsRunningWithAdvancedSplitting
        {
            get
            {
                return this.IsRunningAdvancedSplitting();
            }
        }

        public bool IsRunningWithSubtitlesWorkaroundApplied
        {
            get
            {
                return this.IsRunningSubtitlesWorkaroundApplied();
            }
        }

        /// <summary>
        /// Each IsRunning helper follows one pattern. A browser that is not running gives false,
        /// and a running browser that reports null parameters also gives false, so a flag is true
        /// only when the browser is running and reported that flag.
        /// </summary>
        private bool IsRunningNoSandbox()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            // Example: a running browser whose parameters have NoSandbox false gives false, and a
            // browser that is not running gives false before any parameters are looked at.
            return param != null && param.NoSandbox;
        }

        private bool IsRunningHighSpeedVideoRecordingSupported()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.IsPreparedForHighSpeedVideoRecording;
        }

        private bool IsRunningAdvancedSplitting()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.IsAdvancedSplittingAvailable;
        }

        private bool IsRunningVideoRecordable()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.IsPreparedForVideoRecording;
        }

        private bool IsRunningForceFullHD()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.ForceFullHD;
        }

        private bool IsRunningSurroundSoundEnabled()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.Is6chAudioEnabled;
        }

        private bool IsRunningSubtitlesWorkaroundApplied()
        {
            RunningParams param = null;
            if (!Browser.IsRunning(out param))
                return false;

            return param != null && param.SubtitlesWorkaroundApplied;
        }


        /// <summary>
        /// Launches with a preset for basic recording: sandbox off and prepared for normal video
        /// recording. Full HD, six-channel audio, full screen, high-speed recording, the subtitle
        /// workaround and advanced splitting are all off. Only url, restart and maximized come from
        /// the caller.
        /// </summary>
        public bool Start(string url, bool restart, bool maximized)
        {
            var param = new LaunchParams();
            param.Url = url;
            param.NoSandbox = true;
            param.ForceFullHD = false;
            param.Enable6chAudio = false;
            param.Restart = restart;
            param.FullScreen = false;
            param.Maximized = maximized;
            param.PrepareForVideoRecording = true;
            param.PrepareForHighSpeedVideoRecording = false;
            param.ApplySubtitlesWorkaround = false;
            param.PrepareForAdvancedSplitting = false;

            // Passes on the result of the other overload unchanged.
            return this.Start(param);
        }

        /// <summary>
        /// Lets callers choose any launch options; the preset overload above builds its parameters
        /// and forwards them here.
        /// </summary>
        public bool Start(LaunchParams param)
        {
            return this.Browser.Launch(param);
        }

        /// <summary>
        /// Raises change notifications by name for the installed, running and running-parameter
        /// properties so bound views re-read them. Names not listed here, such as Name,
        /// IsAbleForceFullHD or SupportsRecordingSpeeds, are not refreshed by this call.
        /// </summary>
        public void NotifyStates()
        {
            // These strings must match the property names exactly, because a renamed property
            // would stop updating without any compile error.
            this.Notify("IsInternal");
            this.Notify("IsInstalled");
            this.Notify("IsProtected");
            this.Notify("IsDefault");
            this.Notify("IsRunning");
            this.Notify("IsSandboxable");
            this.Notify("IsVideoRecordable");
            this.Notify("IsSubtitleCaptureRequireWorkaround");
            this.Notify("IsRunningWithNoSandbox");
            this.Notify("IsRunningWithForcedFullHD");
            this.Notify("IsRunningWithEnabledSurroundSound");
            this.Notify("IsRunningWithAdvancedSplitting");
            this.Notify("IsRunningWithVideoRecordable");
            this.Notify("IsRunningWithHighSpeedVideoRecordingSupported");
            this.Notify("IsRunningWithSubtitlesWorkaroundApplied");
        }

    }
}
