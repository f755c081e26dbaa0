/*
 * Keeps every source's audio settings as one JSON string in the capture config. The string is
 * deserialized once with fastJSON at construction and reserialized in full after each write.
 * Lookups scan the list by exact SourceName and return the stored instance, a new default object,
 * or a detached copy. SetPropertiesForSource adds or overwrites an entry when the settings differ
 * from their defaults or force is set, and removes it otherwise, so only non-default sources are
 * kept.
 */
using fastJSON;
using ManagedInterfaces;

namespace ZenroRa.Audio.ViewModel.RecordingSession
{
    public sealed class AudioSiteHintsSettingsStorage
    {
        /// <summary>
        /// Lookups hand out these same list objects, not copies, unless a copy is requested.
        /// </summary>
        private AllAudioSiteHintsSettings allSiteHintsSettings;
        private AudioSiteHintSettings siteHintSettings;
        private ICaptureAudioConfig config;

        public AudioSiteHintsSettingsStorage(ICaptureAudioConfig config)
        {
            this.config = config;
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                // If parsing throws, the stored text is cleared so it is not parsed again. The
                // finally block then ensures a list exists whether parsing threw, returned null or
                // succeeded.
                allSiteHintsSettings = JSON.Instance.ToObject<AllAudioSiteHintsSettings>(config.SoundRecordingWithTaggingSettings);
            }
            catch
            {
                config.SoundRecordingWithTaggingSettings = string.Empty;
            }
            finally
            {
                if (allSiteHintsSettings == null)
                {
                    allSiteHintsSettings = new AllAudioSiteHintsSettings();
                }
            }
        }
        private string GetFullSettingsAsJson(AllAudioSiteHintsSettings settings)
        {
            return fastJSON.JSON.Instance.ToJSON(settings, false);
        }

        public AudioSiteHintSettings GetSoundRecordingWithTaggingSettingsAsObject(string sourceName, bool getNewCopy = false)
        {
            // Null is mapped to empty so that matching and any newly created object use the same
            // key.
            sourceName = sourceName ?? string.Empty;

            AudioSiteHintSettings audioSettings = null;
            foreach (AudioSiteHintSettings siteSettings in allSiteHintsSettings.Settings)
            {
                // string.Equals is ordinal and case-sensitive, and the first match wins.
                if (siteSettings.SourceName.Equals(sourceName))
                {
                    audioSettings = siteSettings;
                    break;
                }
            }

            if (audioSettings == null)
            {
                // This default object is not added to the list; it enters storage only through
                // SetPropertiesForSource.
                audioSettings = new AudioSiteHintSettings()
                {
                    SourceName = sourceName
                };
            }

            if (getNewCopy)
            {
                AudioSiteHintSettings newSettings = new AudioSiteHintSettings()
                {
                    SourceName = sourceName
                };

                // The copy gets only the fields CopySettings transfers, keeping its own defaults
                // for the rest.
                CopySettings(audioSettings, newSettings);
                return newSettings;
            }

            return audioSettings;
        }

        public bool SetPropertiesForSource(AudioSiteHintSettings changedSettings, bool force = false)
        {
            bool areSettingsChanged = false;
            siteHintSettings = changedSettings;

            // When neither force nor IsChanged holds, the source's entry is removed, so saving
            // default values drops the source from storage.
            if (force || changedSettings.IsChanged())
            {
                bool isSetToPreviousSite = false;
                foreach (AudioSiteHintSettings siteSetting in allSiteHintsSettings.Settings)
                {
                    if (siteSetting.SourceName.Equals(changedSettings.SourceName))
                    {
                        // The existing entry is overwritten in place and keeps its position. When
                        // the caller passed that very entry, as lookups return it, the copy is
                        // onto itself.
                        CopySettings(changedSettings, siteSetting);
                        isSetToPreviousSite = true;
                        areSettingsChanged = true;
                        break;
                    }
                }
                if (!isSetToPreviousSite)
                {
                    // The caller's own object joins the list, so its later edits are visible there
                    // before the next save.
                    allSiteHintsSettings.Settings.Add(changedSettings);
                    areSettingsChanged = true;
                }
            }
            else
            {
                RemoveSettings(changedSettings);
            }

            // The config string is rewritten on every call, including removals.
            config.SoundRecordingWithTaggingSettings = GetFullSettingsAsJson(allSiteHintsSettings);
            // True only when an entry was added or updated; a removal returns false.
            return areSettingsChanged;
        }
        private void RemoveSettings(AudioSiteHintSettings changedSettings)
        {
            for (int i = 0; i < allSiteHintsSettings.Settings.Count; i++)
            {
                if (allSiteHintsSettings.Settings[i].SourceName.Equals(changedSettings.SourceName))
                {
                    // Only the first matching entry is removed, and the break avoids continuing
                    // over shifted indices.
                    allSiteHintsSettings.Settings.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// SourceName is not copied, because callers match or set it beforehand. The studio-quality
        /// fields are not transferred either.
        /// </summary>
        private void CopySettings(AudioSiteHintSettings from, AudioSiteHintSettings to)
        {
            to.IsOptimizedForAudiobooksEnabled = from.IsOptimizedForAudiobooksEnabled;
            to.IsExpanderInStepTwoExpanded = from.IsExpanderInStepTwoExpanded;
            to.IsExpanderInStepThreeExpanded = from.IsExpanderInStepThreeExpanded;
            to.QualityProfileId = from.QualityProfileId;
            to.IsTagsFromStreamingService = from.IsTagsFromStreamingService;
            to.IsNormalRecordingSpeed = from.IsNormalRecordingSpeed;
            to.IsRecommendedRecordingSpeed = from.IsRecommendedRecordingSpeed;
            to.AccurateSpeed = from.AccurateSpeed;
            to.RecommendedSpeed = from.RecommendedSpeed;
            to.CustomSpeed = from.CustomSpeed;
            to.RecordingMode = from.RecordingMode;
            to.InfoBoxSettings = from.InfoBoxSettings;
        }
    }
}
