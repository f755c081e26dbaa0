/*
 * Checks AudioSiteHintsSettingsManager against the JSON list of per-site hints held in the audio
 * config's SoundRecordingWithTaggingSettings string. Each test writes the config or a recording's
 * properties and then goes through the manager. It reads back the config text, a new manager over
 * the same model, or the model's SelectedCaptureSettings. The model field is created per test
 * instance, so the config never carries over between tests.
 */
using Capture;
using Xunit;
using ZenroRa.Audio.ViewModel.RecordingSession;
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Tests
{
    public class AudioSiteSettingsTests
    {
        private readonly CaptureAudioDataModel audio = new CaptureAudioDataModel();

        [Fact]
        public void SettingsAreExtractedSavedAndDroppedWhenBackAtDefaults()
        {
            // RecordingMode is stored as a number in the JSON. An assertion below expects it to
            // come back as the enum value DragAndDrop.
            this.audio.Config.SoundRecordingWithTaggingSettings =
                "{\"Settings\":[{\"SourceName\":\"Tunes\",\"RecordingMode\":3},{\"SourceName\":\"Radio\",\"IsTagsFromStreamingService\":true}]}";
            var manager = new AudioSiteHintsSettingsManager(this.audio);

            var radio = manager.ExtractSettings("Radio");
            Assert.True(radio.IsTagsFromStreamingService);
            // Without the copy flag each call returns the same cached object. With true it returns
            // a separate object holding equal values.
            Assert.Same(radio, manager.ExtractSettings("Radio"));
            var copy = manager.ExtractSettings("Radio", true);
            Assert.NotSame(radio, copy);
            Assert.True(copy.IsTagsFromStreamingService);
            Assert.Equal(RecordingModeType.DragAndDrop, manager.ExtractSettings("Tunes").RecordingMode);

            // Saving the changed copy writes CustomSpeed into the JSON, and a new manager parsing
            // that JSON sees 1.5.
            copy.CustomSpeed = 1.5;
            manager.SaveSettings(copy);
            Assert.Contains("\"CustomSpeed\":1.5", this.audio.Config.SoundRecordingWithTaggingSettings);
            Assert.Equal(1.5, new AudioSiteHintsSettingsManager(this.audio).ExtractSettings("Radio").CustomSpeed);

            // A hint with only SourceName set is all defaults, so saving it removes Radio's entry.
            // Extracting Radio then yields defaults with CustomSpeed 0, while Tunes' entry stays.
            manager.SaveSettings(new AudioSiteHintSettings { SourceName = "Radio" });
            Assert.DoesNotContain("Radio", this.audio.Config.SoundRecordingWithTaggingSettings);
            Assert.Equal(0, manager.ExtractSettings("Radio").CustomSpeed);
            Assert.Contains("Tunes", this.audio.Config.SoundRecordingWithTaggingSettings);
        }

        [Fact]
        public void RecordingSettingsAreTakenFromTheRecording()
        {
            var manager = new AudioSiteHintsSettingsManager(this.audio);
            var recording = this.audio.SoundRecording;
            // The recording's audiobook flag, profile and speeds are copied onto Tunes' hint. A
            // null quality profile comes back as an empty string.
            recording.IsOptimizedForAudiobooks = true;
            recording.RecordingQualityProfileId = null;
            recording.IsNormalRecordingSpeed = false;
            recording.AccurateRecordingSpeed = 2.0;
            recording.CustomRecordingSpeed = 3.0;

            // The result is read through a new manager, so the values must have been written into
            // the config.
            manager.SaveRecordingSettings(manager.ExtractSettings("Tunes"), recording);

            var saved = new AudioSiteHintsSettingsManager(this.audio).ExtractSettings("Tunes");
            Assert.True(saved.IsOptimizedForAudiobooksEnabled);
            Assert.Equal(string.Empty, saved.QualityProfileId);
            Assert.False(saved.IsNormalRecordingSpeed);
            Assert.Equal(2.0, saved.AccurateSpeed);
            Assert.Equal(3.0, saved.CustomSpeed);
        }

        [Fact]
        public void LoggedSettingsReportDefaultsForWhatTheRecordingCannotDo()
        {
            // No Can flag is set on the recording yet. Each value it cannot change is therefore
            // logged at its default: both flags false, sample rate 96000, empty profile and speed
            // 1.0.
            var recording = this.audio.SoundRecording;
            recording.IsOptimizedForAudiobooks = true;
            recording.IsStudioQualityRecordingEnabled = true;
            recording.StudioQualitySampleRate = 192000;
            recording.RecordingQualityProfileId = "mp3-320";
            recording.AccurateRecordingSpeed = 2.0;
            var manager = new AudioSiteHintsSettingsManager(this.audio);

            manager.LogSelectedCaptureSettings(CaptureSessionMethod.StreamCapture, "Tunes");
            var logged = this.audio.SelectedCaptureSettings;
            Assert.Equal("Tunes", logged.SourceName);
            Assert.False(logged.IsOptimizedForAudiobooksEnabled || logged.IsStudioQualityEnabled);
            Assert.Equal(96000u, logged.StudioQualitySampleRate);
            Assert.Equal(string.Empty, logged.QualityProfileId);
            Assert.Equal(1.0, logged.RecordingSpeed);

            // Once every capability is on, the logged values follow the recording: both flags
            // true, 192000, mp3-320 and speed 2.0.
            recording.CanHaveOptimizationsForAudiobooks = recording.CanHaveStudioQualityRecording = true;
            recording.CanChangeRecordingQualityProfile = recording.CanChangeRecordingSpeed = true;
            manager.LogSelectedCaptureSettings(CaptureSessionMethod.StreamCapture, "Tunes");
            logged = this.audio.SelectedCaptureSettings;
            Assert.True(logged.IsOptimizedForAudiobooksEnabled && logged.IsStudioQualityEnabled);
            Assert.Equal(192000u, logged.StudioQualitySampleRate);
            Assert.Equal("mp3-320", logged.QualityProfileId);
            Assert.Equal(2.0, logged.RecordingSpeed);
        }

        [Fact]
        public void UnreadableJsonInTheConfigIsCleared()
        {
            // The constructor clears truncated JSON to an empty string rather than failing. Any
            // site then gets an unchanged default hint.
            this.audio.Config.SoundRecordingWithTaggingSettings = "{\"Settings\":[{";
            var manager = new AudioSiteHintsSettingsManager(this.audio);

            Assert.Equal(string.Empty, this.audio.Config.SoundRecordingWithTaggingSettings);
            Assert.False(manager.ExtractSettings("Tunes").IsChanged());
        }
    }
}
