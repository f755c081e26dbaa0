/*
 * Holds audio settings for one source, adding audiobook, quality profile, tagging, recording speed
 * and expander state to the shared site settings. The default values set here are what IsChanged
 * compares against, so a source left at its defaults counts as unchanged.
 */
using ZenroRa.Shared.InfoBox;
using ZenroRa.Shared.SiteHintSettings;

namespace ZenroRa.Audio.ViewModel.RecordingSession
{
    public class AudioSiteHintSettings : SiteHintSettings
    {
        public bool IsOptimizedForAudiobooksEnabled { get; set; } = false;
        public bool IsExpanderInStepTwoExpanded { get; set; } = true;
        public bool IsStudioQualityEnabled { get; set; } = false;
        public uint StudioQualitySampleRate { get; set; } = 96000;
        public bool IsExpanderInStepThreeExpanded { get; set; } = false;
        public string QualityProfileId { get; set; } = string.Empty;
        public bool IsTagsFromStreamingService { get; set; } = false;
        public bool IsNormalRecordingSpeed { get; set; } = true;
        public bool IsRecommendedRecordingSpeed { get; set; } = true;
        public double RecommendedSpeed { get; set; } = 0;
        public double CustomSpeed { get; set; } = 0;

        public AudioSiteHintSettings() : base()
        {
            // RecordAll is the same recording mode that IsChanged treats as the default.
            RecordingMode = RecordingModeType.RecordAll;
        }

        /// <summary>
        /// Returns true when the base reports a change or any listed property differs from its
        /// default. For example, a fresh instance with only CustomSpeed set to 1.5 returns true.
        /// The studio-quality values are not among those compared.
        /// </summary>
        public override bool IsChanged()
        {
            return base.IsChanged() ||
                IsOptimizedForAudiobooksEnabled ||
                IsTagsFromStreamingService ||
                !IsExpanderInStepTwoExpanded ||
                IsExpanderInStepThreeExpanded ||
                !string.IsNullOrEmpty(QualityProfileId) ||
                RecordingMode != RecordingModeType.RecordAll ||
                !IsNormalRecordingSpeed ||
                !IsRecommendedRecordingSpeed ||
                RecommendedSpeed != 0 ||
                CustomSpeed != 0;
        }
    }
}
