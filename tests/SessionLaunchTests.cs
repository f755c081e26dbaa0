/*
 * Checks how video sessions are started. LaunchCaptureSession starts the session once, runs the
 * configuration wizard for anyscreen and url but not desktopvideo, and marks the session active.
 * RunInternalRecordingWitoutOptionsSelection returns false in every case shown, and the tests
 * check its side effects. Setup gives Tube internal recording and an internal browser that can
 * force full HD.
 */
using System;
using Capture;
using TormeraComponents;
using Xunit;
using ZenroRa.Shared.CaptureOperations;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class SessionLaunchTests : IDisposable
    {
        private readonly Engine engine = new Engine();
        private readonly VideoSiteHintsSettingsManager manager;
        private readonly SiteSessionInfo site;

        public SessionLaunchTests()
        {
            this.manager = new VideoSiteHintsSettingsManager(this.engine.Video);
            this.site = this.engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.anyscreen);
            this.site.IsInternalRecordingSupported = true;
            this.site.InternalBrowser = new SiteHintBrowser { Id = "WebView2", IsInternal = true, IsInstalled = true, IsAbleForceFullHD = true };
        }

        public void Dispose() => Engine.ResetDeviceState();

        /// <summary>
        /// The cast to VideoSession exposes StartCalls, the record of start requests the assertions
        /// read.
        /// </summary>
        private VideoSession Session(CaptureSessionMethod method) => (VideoSession)this.engine.Video.GetCaptureSession(method);

        [Fact]
        public void SessionStartsWithTheWizardOnlyForAnyscreenAndUrl()
        {
            this.engine.Video.RecordingMode = CaptureVideoRecordingMode.NormalMode;
            // Assert.Single passes on each pass through the loop, so each method gives a session
            // with no earlier start recorded.
            foreach (var method in new[] { CaptureSessionMethod.anyscreen, CaptureSessionMethod.url, CaptureSessionMethod.desktopvideo })
            {
                var info = new CaptureSessionInfo { GroupName = "Tube", Method = method };
                var session = this.Session(method);
                VideoSessionLauncher.LaunchCaptureSession(session, info, this.engine.Video, this.manager, null);

                var start = Assert.Single(session.StartCalls);
                Assert.Same(info, start.SessionInfo);
                Assert.Equal(method != CaptureSessionMethod.desktopvideo, start.RunConfigurationWizard);
                Assert.True(start.StartRecording);
                Assert.Same(session, this.engine.Video.ActiveSession);
            }
        }

        [Fact]
        public void SavedGpuSettingsThatCannotBeAppliedSendTheSessionBackToTheNormalPath()
        {
            var saved = new VideoSiteHintSettings { SourceName = "Tube" };
            saved.InfoBoxSettings.DoNotShowAgain = true;
            this.manager.SaveSettings(saved);
            ((ManagedInterfaces.CaptureVideoConfig)this.engine.Video.Config).PreselectedBrowserId = "WebView2";
            var session = this.Session(CaptureSessionMethod.anyscreen);

            // Even with DoNotShowAgain saved and the internal browser preselected, the call
            // returns false and starts nothing.
            Assert.False(VideoSessionLauncher.RunInternalRecordingWitoutOptionsSelection(session, this.site, this.engine.Video, this.manager, null, null));
            Assert.Empty(session.StartCalls);
            // The recording options were set for the internal browser before the saved settings were refused.
            Assert.True(this.engine.Video.VideoRecording.CanUseForceFullHD);

            // The normal launch afterwards runs the wizard, starts recording and leaves the
            // session unlocked from its miniwindow.
            VideoSessionLauncher.LaunchCaptureSession(session, this.site, this.engine.Video, this.manager, null);
            var start = Assert.Single(session.StartCalls);
            Assert.True(start.RunConfigurationWizard && start.StartRecording);
            Assert.False(session.IsLockedWithRelatedMiniwindow);
        }

        [Fact]
        public void OnlySitesWithDoNotShowAgainStartWithoutOptions()
        {
            var session = this.Session(CaptureSessionMethod.anyscreen);
            // Without saved settings the call returns false before the options are set for the
            // internal browser, so force full HD stays off, unlike in the previous test.
            Assert.False(VideoSessionLauncher.RunInternalRecordingWitoutOptionsSelection(session, this.site, this.engine.Video, this.manager, null, null));
            Assert.False(this.engine.Video.VideoRecording.CanUseForceFullHD);

            var method = new CaptureSessionInfo { GroupName = "Tube", IsMethod = true, Method = CaptureSessionMethod.anyscreen };
            // A method session also returns false.
            Assert.False(VideoSessionLauncher.RunInternalRecordingWitoutOptionsSelection(session, method, this.engine.Video, this.manager, null, null));

            var saved = new VideoSiteHintSettings { SourceName = "Tube" };
            saved.InfoBoxSettings.DoNotShowAgain = true;
            this.manager.SaveSettings(saved);
            // DoNotShowAgain saved but no internal recording and no internal browser still returns
            // false.
            this.site.IsInternalRecordingSupported = false;
            this.site.InternalBrowser = null;
            Assert.False(VideoSessionLauncher.RunInternalRecordingWitoutOptionsSelection(session, this.site, this.engine.Video, this.manager, null, null));
        }
    }
}
