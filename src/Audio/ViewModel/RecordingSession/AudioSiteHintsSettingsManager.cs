/*
 * Sits between a capture audio data model and an AudioSiteHintsSettingsStorage built from that
 * model's config, caching one settings object for the most recently requested source.
 * ExtractSettings returns that cache, reloading it when the source name differs, or else a
 * detached copy. SaveSettings writes through storage and then reloads the cache.
 * SaveRecordingSettings copies values from a sound recording before saving.
 * LogSelectedCaptureSettings builds a capture-settings snapshot from the model's current recording
 * and stores it on the model.
 */
using ManagedInterfaces;
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Audio.ViewModel.RecordingSession
{
    public class AudioSiteHintsSettingsManager
    {
        public AudioSiteHintsSettingsStorage SettingsStorage { get; private set; }

        private Capture.ICaptureAudioDataModel audioDataModel;
        /// <summary>
        /// Null until the first extraction. When storage already holds the source, this is the
        /// stored list entry itself, so edits to it change storage in memory.
        /// </summary>
        private AudioSiteHintSettings actualSiteHintSettings = null;

        public AudioSiteHintsSettingsManager(Capture.ICaptureAudioDataModel audioDataModel)
        {
            this.audioDataModel = audioDataModel;
            SettingsStorage = new AudioSiteHintsSettingsStorage(audioDataModel.Config);
        }

        public AudioSiteHintSettings ExtractSettings(string sourceName, bool getNewCopy = false)
        {
            // A copy request bypasses and leaves the cache untouched. The returned object is
            // separate and reaches storage only through SaveSettings.
            if (getNewCopy)
            {
                return SettingsStorage.GetSoundRecordingWithTaggingSettingsAsObject(sourceName, true);
            }

            // The name comparison is exact. A null name never matches, so it reloads on every
            // call, and storage maps a null name to the empty-string source.
            if (actualSiteHintSettings == null || !actualSiteHintSettings.SourceName.Equals(sourceName))
            {
                ExtractNewActualSettings(sourceName);
            }

            return actualSiteHintSettings;
        }
        private void ExtractNewActualSettings(string sourceName)
        {
            actualSiteHintSettings = SettingsStorage.GetSoundRecordingWithTaggingSettingsAsObject(sourceName);
        }
        public void SaveSettings(AudioSiteHintSettings siteHintSettings, bool force = false)
        {
            // The cache is reloaded after a store and after a removal alike, so it never keeps an
            // entry that storage no longer holds.
            SettingsStorage.SetPropertiesForSource(siteHintSettings, force);
            ExtractNewActualSettings(siteHintSettings.SourceName);
        }
        public void SaveRecordingSettings(AudioSiteHintSettings siteHintSettings, Capture.SoundRecordingBase soundRecording)
        {
            siteHintSettings.IsOptimizedForAudiobooksEnabled = soundRecording.IsOptimizedForAudiobooks;
            // A null or empty profile id is stored as empty, which IsChanged treats as the
            // default.
            siteHintSettings.QualityProfileId = !string.IsNullOrEmpty(soundRecording.RecordingQualityProfileId) ? soundRecording.RecordingQualityProfileId : string.Empty;
            siteHintSettings.IsNormalRecordingSpeed = soundRecording.IsNormalRecordingSpeed;
            siteHintSettings.IsRecommendedRecordingSpeed = soundRecording.IsRecommendedRecordingSpeed;
            siteHintSettings.AccurateSpeed = soundRecording.AccurateRecordingSpeed;
            siteHintSettings.RecommendedSpeed = soundRecording.RecommendedRecordingSpeed;
            siteHintSettings.CustomSpeed = soundRecording.CustomRecordingSpeed;

            // Saved without force, so if every copied value is at its default the source's entry
            // is removed from storage instead of stored.
            SaveSettings(siteHintSettings);
        }
        public void LogSelectedCaptureSettings(Capture.CaptureSessionMethod captureMethod, string sourceName)
        {
            var actualCaptureSettings = new Capture.CaptureSessionSettings(captureMethod, sourceName);
            Capture.SoundRecordingBase soundRecording = audioDataModel.SoundRecording;
            // Each value is taken only when the recording reports the matching capability.
            // Otherwise a fixed fallback is used: false, a 96000 sample rate, an empty profile id,
            // or a speed of 1.0.
            actualCaptureSettings.IsOptimizedForAudiobooksEnabled = soundRecording.CanHaveOptimizationsForAudiobooks ? soundRecording.IsOptimizedForAudiobooks : false;
            actualCaptureSettings.IsStudioQualityEnabled = soundRecording.CanHaveStudioQualityRecording ? soundRecording.IsStudioQualityRecordingEnabled : false;
            actualCaptureSettings.StudioQualitySampleRate = (uint)(soundRecording.CanHaveStudioQualityRecording ? (int)soundRecording.StudioQualitySampleRate : 96000);
            actualCaptureSettings.QualityProfileId = soundRecording.CanChangeRecordingQualityProfile ? soundRecording.RecordingQualityProfileId : string.Empty;
            actualCaptureSettings.RecordingSpeed = soundRecording.CanChangeRecordingSpeed ? soundRecording.AccurateRecordingSpeed : 1.0d;

            ((Capture.CommonAudioVideoDataModel)audioDataModel).SelectedCaptureSettings = actualCaptureSettings;
        }
    }
}
