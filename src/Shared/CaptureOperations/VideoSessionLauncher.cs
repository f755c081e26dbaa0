/*
 * Starts video capture sessions. When the saved site settings allow it, it first tries a path that
 * runs the internal browser directly. RunInternalRecordingWithoutMiniwindow handles this for the
 * five-argument LaunchCaptureSession, but only when the recording mode is none. A true result
 * means the session has already started and the normal start is skipped. Otherwise control falls
 * through to the four-argument overload, which calls VideoSession.startCaptureSession.
 * RunInternalRecordingWitoutOptionsSelection is a separate entry point that uses the same settings
 * checks and also closes the mini window.
 */
using Capture;
using ZenroRa.Shared.Browsers;
using ZenroRa.Shared.Interfaces.MiniWindow;
using ZenroRa.Video.ViewModel.InternalVideoRecording;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Shared.CaptureOperations
{
    public static class VideoSessionLauncher
    {
        /// <summary>
        /// The internal path is tried first; if it does not take over, the session starts normally
        /// with recording enabled.
        /// </summary>
        public static void LaunchCaptureSession(VideoSession videoSession, CaptureSessionInfo sessionInfo, ICaptureVideoDataModel videoDataModel,
            VideoSiteHintsSettingsManager settingsManager, InternalRecordingViewModel internalRecording)
        {
            // The && short-circuits, so the internal path is never attempted for any recording
            // mode other than none.
            if (videoDataModel.RecordingMode == CaptureVideoRecordingMode.none
                && RunInternalRecordingWithoutMiniwindow(videoSession, sessionInfo, videoDataModel, settingsManager, internalRecording)) return;
            // Only anyscreen and url sessions get the configuration wizard; desktopvideo, for
            // example, gives false.
            var runConfigurationWizard = sessionInfo.Method == CaptureSessionMethod.anyscreen ||
                                         sessionInfo.Method == CaptureSessionMethod.url;
            var startCaptureSessionRecording = true;
            LaunchCaptureSession(videoSession, sessionInfo, runConfigurationWizard, startCaptureSessionRecording);
        }

        /// <summary>
        /// Passes both flags unchanged to the session, so callers can start a session without a
        /// wizard or without recording.
        /// </summary>
        public static void LaunchCaptureSession(VideoSession videoSession, CaptureSessionInfo sessionInfo, bool runConfigurationWizard, bool startCaptureSessionRecording)
        {
            videoSession.startCaptureSession(sessionInfo, runConfigurationWizard, startCaptureSessionRecording);
        }

        /// <summary>
        /// Returns true only when it has started the session and the preview itself; false tells
        /// the caller to start the session the normal way.
        /// </summary>
        private static bool RunInternalRecordingWithoutMiniwindow(VideoSession videoSession, CaptureSessionInfo sessionInfo,
            ICaptureVideoDataModel videoDataModel, VideoSiteHintsSettingsManager settingsManager, InternalRecordingViewModel internalRecording)
        {
            var preselectedBrowserId = videoDataModel.Config.PreselectedBrowserId;
            if (sessionInfo.IsInternalRecordingSupported && sessionInfo.Method == CaptureSessionMethod.anyscreen)
            {
                // Sessions opened from an external link are switched to the internal browser
                // before the settings check.
                if (videoSession.SessionActivatedByExternalLink)
                {
                    var compBrowsers =
                        new CompatibleBrowsersViewModel(videoDataModel, sessionInfo);
                    if (!compBrowsers.IsSelectedBrowserInternal)
                    {
                        compBrowsers.SelectInternalBrowser();
                    }
                }

                // && binds tighter than ||, so this reads: external link, or a preselected browser
                // id that is non-empty and equal to "WebView2".
                if (videoSession.SessionActivatedByExternalLink ||
                    !string.IsNullOrEmpty(preselectedBrowserId) && preselectedBrowserId.Equals("WebView2"))
                {
                    // Saved site settings are looked up by the session's group name.
                    var siteHintSourceKey = sessionInfo.GroupName;
                    var savedSettings = settingsManager.ExtractSettings(siteHintSourceKey, false);
                    if (savedSettings.InfoBoxSettings.DoNotShowAgain)
                    {
                        //--------------ApplySettingsSite------------------
                        var videoRecord = videoDataModel.VideoRecording;
                        var internalBrowser = sessionInfo.InternalBrowser;
                        // Recording options are set before the auto-apply check, so they stay set
                        // even when the method then returns false.
                        VideoRecordingManager.SetVideoRecordingOptions(false, false, sessionInfo, videoRecord, new CompatibleBrowser(internalBrowser), settingsManager);
                        var canAutoApplySavedSettings = settingsManager.CanAutoApplySavedSettings(savedSettings);
                        if (canAutoApplySavedSettings)
                        {
                            // Locking mini window actions and routing session disturbance to
                            // StopAny lets an interruption stop the internal recording.
                            videoSession.LockActionsWithRelatedMiniwindow(true);
                            videoSession.SetSessionDisturbedEvent(internalRecording.StopAny);
                            // Starts the session with no wizard and no recording of its own; the
                            // internal recording view model starts the preview below.
                            VideoSessionLauncher.LaunchCaptureSession(videoSession, sessionInfo, false, false);
                            settingsManager.AutoApplySavedSettings(videoSession, videoRecord, savedSettings);
                            // A null SiteUrl falls back to about:blank.
                            var siteUrl = sessionInfo?.SiteUrl ?? "about:blank";
                            // Here the first launch flag is false; the other entry point sets it
                            // from the grabavformats mode.
                            internalBrowser.LaunchParams = SiteHintBrowserHelper.GetLaunchParamsForSelectedBrowser(false, false, false, siteUrl, internalBrowser, videoRecord);
                            internalRecording.StartPreview();
                            return true;
                        }
                        //--------------ApplySettingsSite------------------

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the method above, this accepts url as well as anyscreen sessions and never calls
        /// startCaptureSession. After applying the settings it closes the mini window and then
        /// starts either the preview or the queued recording.
        /// </summary>
        public static bool RunInternalRecordingWitoutOptionsSelection(VideoSession videoSession, CaptureSessionInfo sessionInfo,
            ICaptureVideoDataModel videoDataModel, VideoSiteHintsSettingsManager settingsManager, InternalRecordingViewModel internalRecording,
            ICaptureMiniWindow captureMiniWindow)
        {
            // Only site sessions that support internal recording are eligible, not method entries,
            // with method anyscreen or url.
            if (!sessionInfo.IsMethod && sessionInfo.IsInternalRecordingSupported && (sessionInfo.Method == CaptureSessionMethod.anyscreen
                || sessionInfo.Method == CaptureSessionMethod.url))
            {

                var siteHintSourceKey = sessionInfo.GroupName;
                var savedSettings = settingsManager.ExtractSettings(siteHintSourceKey, false);
                if (savedSettings.InfoBoxSettings.DoNotShowAgain)
                {
                    //--------------ApplySettingsSite------------------
                    var videoRecord = videoDataModel.VideoRecording;
                    var internalBrowser = sessionInfo.InternalBrowser;
                    VideoRecordingManager.SetVideoRecordingOptions(false, false, sessionInfo, videoRecord, new CompatibleBrowser(internalBrowser), settingsManager);
                    var canAutoApplySavedSettings = settingsManager.CanAutoApplySavedSettings(savedSettings);
                    if (canAutoApplySavedSettings)
                    {
                        videoSession.LockActionsWithRelatedMiniwindow(true);
                        videoSession.SetSessionDisturbedEvent(internalRecording.StopAny);
                        settingsManager.AutoApplySavedSettings(videoSession, videoRecord, savedSettings);
                        var siteUrl = sessionInfo?.SiteUrl ?? "about:blank";
                        // Only the grabavformats mode asks for video-only launch parameters.
                        var onlyVideo = videoDataModel.RecordingMode == CaptureVideoRecordingMode.grabavformats;
                        internalBrowser.LaunchParams = SiteHintBrowserHelper.GetLaunchParamsForSelectedBrowser(onlyVideo, false, false, siteUrl, internalBrowser, videoRecord);
                        // The mini window is optional; a null one is skipped.
                        if (captureMiniWindow != null)
                        {
                            captureMiniWindow.CloseCaptureMiniWindow(false, CaptureMiniWindowCloseOccasion.OkayOrNext);
                        }
                        // Mode none only previews; every other mode starts recording the queue at
                        // once.
                        if (videoDataModel.RecordingMode == CaptureVideoRecordingMode.none)
                        {
                            internalRecording.StartPreview();
                        }
                        else
                        {
                            internalRecording.RecordQueueNow();
                        }
                        return true;
                    }
                    //--------------ApplySettingsSite------------------

                }
            }
            return false;
        }

    }
}
