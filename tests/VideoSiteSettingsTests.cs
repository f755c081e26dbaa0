/*
 * Exercises a site-hints settings manager that keeps per-source recording settings as a JSON list
 * in the video model's config. Each test seeds that JSON or the recording state, builds a manager
 * over the same video model, and checks what it reads, caches, writes back, corrects or applies.
 * Some tests also change shared singletons (encoding profiles, capture config, GPU name) before
 * calling the manager.
 */
using System;
using Capture;
using ManagedConfig;
using TormeraComponents;
using Xunit;
using ZenroRa.Shared.InfoBox;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class VideoSiteSettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from its own video model
        /// and config.
        /// </summary>
        private readonly CaptureVideoDataModel video = new CaptureVideoDataModel();

        /// <summary>
        /// xUnit calls Dispose after each test, so the device reset runs between tests.
        /// </summary>
        public void Dispose() => Engine.ResetDeviceState();

        [Fact]
        public void SettingsAreExtractedSavedAndDroppedWhenBackAtDefaults()
        {
            this.video.Config.VideoRecordingWithTaggingSettings =
                "{\"Settings\":[{\"SourceName\":\"\",\"IsExpertOptionsEnabled\":true},{\"SourceName\":\"Clips\",\"RecordingMode\":1},{\"SourceName\":\"Tube\",\"IsHighRecordingSpeedEnabled\":true,\"AccurateSpeed\":2.0}]}";
            var manager = new VideoSiteHintsSettingsManager(this.video);

            // The test expects a lookup with an empty name not to return the blank-named stored
            // entry's expert flag.
            Assert.False(manager.ExtractSettings(string.Empty).IsExpertOptionsEnabled);
            var tube = manager.ExtractSettings("Tube");
            Assert.True(tube.IsHighRecordingSpeedEnabled);
            // Repeated lookups return the cached object, while passing true yields a distinct
            // object, which is the form edited and saved below.
            Assert.Same(tube, manager.ExtractSettings("Tube"));
            Assert.NotSame(tube, manager.ExtractSettings("Tube", true));
            Assert.Equal(RecordingModeType.RecordAll, manager.ExtractSettings("Clips").RecordingMode);

            var clips = manager.ExtractSettings("Clips", true);
            clips.RecordingMode = RecordingModeType.BrowseAndLoad;
            manager.SaveSettings(clips);
            var json = this.video.Config.VideoRecordingWithTaggingSettings;
            // After Clips is set to BrowseAndLoad the save leaves no Clips entry and no
            // blank-named entry, so the test treats such entries as default values that are not
            // stored, while the non-default Tube speed stays.
            Assert.DoesNotContain("Clips", json);
            Assert.DoesNotContain("\"SourceName\":\"\"", json);
            Assert.Contains("\"AccurateSpeed\":2.0", json);
            // With no stored Clips entry, the lookup still reports BrowseAndLoad, matching the
            // dropped default.
            Assert.Equal(RecordingModeType.BrowseAndLoad, manager.ExtractSettings("Clips").RecordingMode);

            manager.SaveSettings(new VideoSiteHintSettings { SourceName = "Clips", IsRecordingVideoAsAudioEnabled = true });
            // A fresh manager is used so the check reads the saved JSON rather than the first
            // manager's cache.
            Assert.True(new VideoSiteHintsSettingsManager(this.video).ExtractSettings("Clips").IsRecordingVideoAsAudioEnabled);
        }

        [Fact]
        public void GpuFlagIsChangedForAllSourcesWhenProfilesWereUsed()
        {
            this.video.Config.VideoRecordingWithTaggingSettings = "{\"Settings\":[{\"SourceName\":\"Clips\"},{\"SourceName\":\"Tube\"}]}";
            // With a profile recorded in the current session, building the manager is expected to
            // clear the GPU flag for every source and write that change into the config.
            EncodingProfilesDataModel.Instance.Video.RecentProfilesInCurrentSession.Add(new EncodingProfile { Name = "H.264" });

            var manager = new VideoSiteHintsSettingsManager(this.video);

            Assert.False(manager.ExtractSettings("Clips").IsUsingGPUEncodingEnabled);
            Assert.False(manager.ExtractSettings("Tube").IsUsingGPUEncodingEnabled);
            Assert.Contains("\"IsUsingGPUEncodingEnabled\":false", this.video.Config.VideoRecordingWithTaggingSettings);
        }

        [Fact]
        public void FixSavedSettingsTurnsOffWhatTheRecordingCannotDo()
        {
            var manager = new VideoSiteHintsSettingsManager(this.video);
            var settings = new VideoSiteHintSettings
            {
                SourceName = "Tube", IsRecordingSurroundSoundEnabled = true, IsHighRecordingSpeedEnabled = true, AccurateSpeed = 2.0, IsRecordingVideoAsAudioEnabled = true,
            };
            // Video-as-audio is allowed here, so the fix keeps that flag while clearing the
            // others.
            this.video.VideoRecording.CanRecordVideoAsAudio = true;

            manager.FixSavedSettings(settings, this.video.VideoRecording);

            Assert.False(settings.IsRunningWithForcedFullHDEnabled || settings.IsRecordingSurroundSoundEnabled || settings.IsHighRecordingSpeedEnabled);
            Assert.False(settings.IsUsingGPUEncodingEnabled || settings.IsAdvancedSplittingEnabled);
            Assert.True(settings.IsRecordingVideoAsAudioEnabled);
            // The requested speed of 2.0 is expected to fall back to 1.0 once high speed is turned
            // off.
            Assert.Equal(1.0, settings.AccurateSpeed);
            Assert.Equal(VideoRecordingBase.SubtitleModes.None, settings.SubtitleMode);
            Assert.False(settings.IsExpertOptionsEnabled);
            // The corrected settings are expected to be saved, so the Tube entry appears in the
            // config.
            Assert.Contains("Tube", this.video.Config.VideoRecordingWithTaggingSettings);

            // With FPS autodetection off, the same fix is expected to turn expert options on.
            CaptureConfig.Instance.VideoHookingAutodetectFPS = false;
            manager.FixSavedSettings(settings, this.video.VideoRecording);
            Assert.True(settings.IsExpertOptionsEnabled);
        }

        [Fact]
        public void RecordingSettingsAreWrittenOnlyWhenTheyDiffer()
        {
            // The irregular spacing makes any rewrite visible, since a re-serialised list would
            // not match this exact string.
            const string Stored = "{ \"Settings\": [ { \"SourceName\": \"Tube\", \"BrowserId\": \"chrome\" } ] }";
            this.video.Config.VideoRecordingWithTaggingSettings = Stored;
            var manager = new VideoSiteHintsSettingsManager(this.video);
            var recording = this.video.VideoRecording;
            // Although these three flags are on and absent from the stored entry, the test expects
            // no write, so they do not count as a difference here.
            recording.IsForceFullHDEnabled = recording.IsAdvancedSplittingEnabled = recording.IsUsingGPUEncodingEnabled = true;

            manager.SaveRecordingSettings(manager.ExtractSettings("Tube"), recording, "chrome");
            Assert.Equal(Stored, this.video.Config.VideoRecordingWithTaggingSettings);

            recording.IsHighRecordingSpeedEnabled = true;
            recording.RecordingSpeed = 4.0;
            // A changed speed and a different browser id are expected to cause a write that stores
            // both.
            manager.SaveRecordingSettings(manager.ExtractSettings("Tube"), recording, "firefox");
            var saved = new VideoSiteHintsSettingsManager(this.video).ExtractSettings("Tube");
            Assert.True(saved.IsHighRecordingSpeedEnabled);
            Assert.Equal(4.0, saved.AccurateSpeed);
            Assert.Equal("firefox", saved.BrowserId);
        }

        [Fact]
        public void GpuEncodingIsAutoAppliedOnlyWhenProfileAndHardwareAllowIt()
        {
            var manager = new VideoSiteHintsSettingsManager(this.video);
            var gpuOn = new VideoSiteHintSettings { SourceName = "Tube" };
            // Settings built with only a source name are expected to be refused, while settings
            // with GPU off are accepted.
            Assert.False(manager.CanAutoApplySavedSettings(gpuOn));
            Assert.True(manager.CanAutoApplySavedSettings(new VideoSiteHintSettings { IsUsingGPUEncodingEnabled = false }));

            // Profile support alone is not enough; auto-apply needs a GPU hardware name as well.
            EncodingProfilesDataModel.Instance.Video.SelectedProfile.IsGpuEncodingSupported = true;
            Assert.False(manager.CanAutoApplySavedSettings(gpuOn));
            EncodingHardwareAcceleration.GPUHardwareName = "GPU 1";
            Assert.True(manager.CanAutoApplySavedSettings(gpuOn));
        }

        [Fact]
        public void AutoApplySwitchesTheRecordingAndLogsTheSelectedSettings()
        {
            var manager = new VideoSiteHintsSettingsManager(this.video);
            var recording = this.video.VideoRecording;
            // These capability flags are switched on so that the apply can change the matching
            // recording options.
            recording.CanUseForceFullHD = recording.CanUseAdvancedSplitting = recording.CanChangeRecordingSpeed = true;
            var session = (VideoSession)this.video.GetCaptureSession(CaptureSessionMethod.anyscreen);
            var saved = new VideoSiteHintSettings { SourceName = "Tube", IsHighRecordingSpeedEnabled = true, AccurateSpeed = 2.0, IsRecordingSurroundSoundEnabled = true };

            // While the session forbids changes, nothing is applied and no selected settings are
            // logged.
            session.CanChangeRecordingSettings = false;
            manager.AutoApplySavedSettings(session, recording, saved);
            Assert.False(recording.IsForceFullHDEnabled);
            Assert.Null(this.video.SelectedCaptureSettings);

            session.CanChangeRecordingSettings = true;
            manager.AutoApplySavedSettings(session, recording, saved);
            Assert.True(recording.IsForceFullHDEnabled && recording.IsAdvancedSplittingEnabled && recording.IsHighRecordingSpeedEnabled);
            // Surround sound stays off even though the saved settings ask for it, and GPU encoding
            // stays off.
            Assert.False(recording.IsRecordingSurroundSoundEnabled || recording.IsUsingGPUEncodingEnabled);
            Assert.Equal(2.0, recording.RecordingSpeed);

            // The logged record holds the session method, the source name and the values actually
            // applied, so surround is logged as off.
            var logged = this.video.SelectedCaptureSettings;
            Assert.Equal(CaptureSessionMethod.anyscreen, logged.Method);
            Assert.Equal("Tube", logged.SourceName);
            Assert.True(logged.IsRunningWithForcedFullHD && logged.IsHighRecordingSpeedEnabled);
            Assert.Equal(2.0, logged.VideoRecordingSpeed);
            Assert.False(logged.IsRecordingSurroundSoundEnabled);
        }
    }
}
