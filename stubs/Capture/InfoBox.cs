// Stand-in for the capture engine's info box settings and for the dialog host: the settings are
// computed from the site records the host registered, and the dialog is whatever the program's UI
// registers as its handler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ManagedInterfaces;

namespace Capture
{
    public class WarningSection
    {
        public string Text { get; set; } = string.Empty;
    }

    public class AudioRecordingSettings
    {
        public bool RemoteControl { get; set; }
        public bool HighSpeed { get; set; }
        public bool TagsFromStreamingService { get; set; }
    }

    public class VideoRecordingSettings
    {
        public bool ForceFullHD { get; set; }
        public bool HighSpeed { get; set; }
        public bool Enable6chAudio { get; set; }
    }

    public class VideoInfoBoxSettings
    {
        public bool ShowWarningPanel { get; set; }
        public List<WarningSection> WarningSections { get; set; } = new List<WarningSection>();
    }

    public class AudioInfoBoxSettings : VideoInfoBoxSettings
    {
        public bool ShowBackgroundRecordingOption { get; set; }
        public bool ShowDragAndDropOption { get; set; }
        public bool ShowNormalSpeedOption { get; set; }
        public bool ShowHighSpeedOption { get; set; }
        public bool ShowTaggingByTormeraOption { get; set; }
        public bool ShowTaggingByOriginalStreamingServiceOption { get; set; }
    }

    public interface IInfoBoxSettings
    {
        AudioInfoBoxSettings GetSettingsForAudio(string siteSourceKey, AudioRecordingSettings criticalSettings);
        VideoInfoBoxSettings GetSettingsForVideo(string siteSourceKey, VideoRecordingSettings criticalSettings);
    }

    /// <summary>
    /// Options as the site offers them, one warning section for each critical setting that is on, and
    /// the panel shown when the site asks for it or a warning applies; null for a site it does not know.
    /// </summary>
    public class InfoBoxSettingsExtractor : IInfoBoxSettings
    {
        private readonly ICaptureDataModel dataModel;

        public InfoBoxSettingsExtractor(ICaptureDataModel dataModel)
        {
            this.dataModel = dataModel;
        }

        public AudioInfoBoxSettings GetSettingsForAudio(string siteSourceKey, AudioRecordingSettings criticalSettings)
        {
            AudioInfoBoxSettings offer = this.dataModel.AudioDataModel.FindSite(siteSourceKey)?.InfoBoxOffer;
            if (offer == null)
            {
                return null;
            }
            var settings = new AudioInfoBoxSettings
            {
                ShowBackgroundRecordingOption = offer.ShowBackgroundRecordingOption,
                ShowDragAndDropOption = offer.ShowDragAndDropOption,
                ShowNormalSpeedOption = offer.ShowNormalSpeedOption,
                ShowHighSpeedOption = offer.ShowHighSpeedOption,
                ShowTaggingByTormeraOption = offer.ShowTaggingByTormeraOption,
                ShowTaggingByOriginalStreamingServiceOption = offer.ShowTaggingByOriginalStreamingServiceOption,
                WarningSections = Warnings((nameof(criticalSettings.RemoteControl), criticalSettings.RemoteControl),
                    (nameof(criticalSettings.HighSpeed), criticalSettings.HighSpeed),
                    (nameof(criticalSettings.TagsFromStreamingService), criticalSettings.TagsFromStreamingService)),
            };
            settings.ShowWarningPanel = offer.ShowWarningPanel || settings.WarningSections.Count > 0;
            return settings;
        }

        public VideoInfoBoxSettings GetSettingsForVideo(string siteSourceKey, VideoRecordingSettings criticalSettings)
        {
            AudioInfoBoxSettings offer = this.dataModel.VideoDataModel.FindSite(siteSourceKey)?.InfoBoxOffer;
            if (offer == null)
            {
                return null;
            }
            var settings = new VideoInfoBoxSettings
            {
                WarningSections = Warnings((nameof(criticalSettings.ForceFullHD), criticalSettings.ForceFullHD),
                    (nameof(criticalSettings.HighSpeed), criticalSettings.HighSpeed),
                    (nameof(criticalSettings.Enable6chAudio), criticalSettings.Enable6chAudio)),
            };
            settings.ShowWarningPanel = offer.ShowWarningPanel || settings.WarningSections.Count > 0;
            return settings;
        }

        private static List<WarningSection> Warnings(params (string Name, bool IsOn)[] criticalSettings)
        {
            return criticalSettings.Where(s => s.IsOn).Select(s => new WarningSection { Text = s.Name }).ToList();
        }
    }

    public static class CaptureUICallbacks
    {
        /// <summary>
        /// The info box dialog that the program's UI registers: it gets the controller and answers
        /// whether the user confirmed.
        /// </summary>
        public static Func<IInfoBoxController, bool> InfoBoxDialog { get; set; }

        public static bool ShowInfoBoxDialog(IInfoBoxController infoBoxController, Window owner)
        {
            return InfoBoxDialog?.Invoke(infoBoxController) ?? false;
        }
    }
}
