/*
 * Checks which recording options SetVideoRecordingOptions turns on for browser sessions, live
 * sections, protected browsers, player apps and method sessions. It also checks the speed each
 * case ends up with. Every test starts with a saved hint for Tube with speed 2.0, and Dispose
 * calls Engine.ResetDeviceState after each test.
 */
using System;
using System.Collections.Generic;
using Capture;
using TormeraComponents;
using Xunit;
using ZenroRa.Shared.Browsers;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class RecordingOptionsTests : IDisposable
    {
        private readonly CaptureVideoDataModel video = new CaptureVideoDataModel();
        private readonly VideoSiteHintsSettingsManager manager;
        /// <summary>
        /// A browser able to do every listed feature, with speeds 1, 2 and 4. One test sets
        /// IsProtected on it, which does not carry over because xUnit builds a new class instance
        /// per test.
        /// </summary>
        private readonly SiteHintBrowser chrome = new SiteHintBrowser
        {
            Id = "chrome", IsInstalled = true, IsAbleSubtitleSearch = true, IsAbleForceFullHD = true, IsAble6chAudioPlayback = true,
            IsAdvancedSplittingSupported = true, RecordingSpeeds = new List<double> { 1, 2, 4 },
        };

        public RecordingOptionsTests()
        {
            this.manager = new VideoSiteHintsSettingsManager(this.video);
            this.manager.SaveSettings(new VideoSiteHintSettings { SourceName = "Tube", AccurateSpeed = 2.0 });
        }

        public void Dispose() => Engine.ResetDeviceState();

        private VideoRecordingBase Set(CaptureSessionInfo session, bool isPlayerApp, SiteHintBrowser browser)
        {
            // A null browser is passed on as null instead of being wrapped in CompatibleBrowser.
            VideoRecordingManager.SetVideoRecordingOptions(false, isPlayerApp, session, this.video.VideoRecording, browser == null ? null : new CompatibleBrowser(browser), this.manager);
            return this.video.VideoRecording;
        }

        [Fact]
        public void BrowserSessionTakesTheBrowserAbilitiesAndTheSavedSpeed()
        {
            EncodingProfilesDataModel.Instance.IsGPUHardwareAccelerationAvailable = true;
            EncodingHardwareAcceleration.GPUHardwareName = "GPU 1";

            var recording = this.Set(new CaptureSessionInfo { GroupName = "Tube", SiteSourceKey = "tube.com" }, false, this.chrome);

            Assert.True(recording.CanSearchSubtitles && recording.CanUseForceFullHD && recording.CanChangeForceFullHD && recording.CanRecordSurroundSound);
            // Subtitle recording stays off even though subtitle search is on.
            Assert.False(recording.CanRecordSubtitles || recording.CanChangeRecordSubtitles);
            Assert.True(recording.CanChangeRecordingSpeed);
            // The supported speeds are the browser's own list instance, not a copy.
            Assert.Same(this.chrome.RecordingSpeeds, recording.SupportedRecordingSpeeds);
            Assert.True(recording.CanUseAdvancedSplitting && recording.CanRecordVideoAsAudio && recording.CanChangeRecordVideoAsAudio);
            Assert.True(recording.CanUseGPUEncoding && recording.CanChangeUseGPUEncoding);
            Assert.Equal("GPU 1", recording.GPUEncodingHardwareName);
            // The speed comes from the saved hint for the session's group name.
            Assert.Equal(2.0, recording.RecordingSpeed);
        }

        [Fact]
        public void LiveSectionsAndProtectedBrowsersCannotChangeTheSpeed()
        {
            // A section with id "live" blocks speed changes and leaves the supported speed list
            // null.
            var live = new CaptureSessionInfo { GroupName = "Tube", Section = new GroupSection { Id = "live" } };
            Assert.False(this.Set(live, false, this.chrome).CanChangeRecordingSpeed);
            Assert.Null(this.video.VideoRecording.SupportedRecordingSpeeds);

            // A protected browser blocks speed changes and GPU encoding, and the hardware name
            // becomes empty.
            this.chrome.IsProtected = true;
            Assert.False(this.Set(new CaptureSessionInfo { GroupName = "Tube" }, false, this.chrome).CanChangeRecordingSpeed);
            Assert.False(this.video.VideoRecording.CanUseGPUEncoding);
            Assert.Equal(string.Empty, this.video.VideoRecording.GPUEncodingHardwareName);
        }

        [Fact]
        public void PlayerAppsAndMethodSessionsTurnTheBrowserOptionsOff()
        {
            // For a player app the browser features are off, yet the saved speed is still applied.
            var recording = this.Set(new CaptureSessionInfo { GroupName = "Tube" }, true, this.chrome);
            Assert.False(recording.CanSearchSubtitles || recording.CanUseForceFullHD || recording.CanRecordSurroundSound || recording.CanChangeRecordingSpeed);
            Assert.Equal(2.0, recording.RecordingSpeed);

            // The speed is set by hand to 1.0 before the method session; it is still 1.0
            // afterwards, so the saved 2.0 is not applied again here.
            recording.RecordingSpeed = 1.0;
            var method = new CaptureSessionInfo { GroupName = "Tube", IsMethod = true, SiteSourceKey = "AnyScreen" };
            this.Set(method, false, this.chrome);
            Assert.True(recording.CanChangeRecordingSpeed);
            Assert.False(recording.CanUseForceFullHD || recording.CanUseAdvancedSplitting);
            Assert.True(recording.CanRecordVideoAsAudio);
            Assert.Equal(1.0, recording.RecordingSpeed);

            // The LiveStreaming key, or AnyScreen without a browser, leaves the speed
            // unchangeable.
            method.SiteSourceKey = "LiveStreaming";
            Assert.False(this.Set(method, false, this.chrome).CanChangeRecordingSpeed);
            method.SiteSourceKey = "AnyScreen";
            Assert.False(this.Set(method, false, null).CanChangeRecordingSpeed);
        }
    }
}
