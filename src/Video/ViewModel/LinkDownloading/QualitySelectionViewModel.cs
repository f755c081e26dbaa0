/*
 * Builds the rows of a download quality chooser: one row per available video format, plus an
 * optional audio row. GetNoQualityItemList supplies two fixed rows instead. Subclasses provide the
 * item id, URL, formats and download actions. This class turns formats into QualityItem rows
 * showing the input size and format. When conversion is enabled, rows also show the output format
 * and size taken from the conversion settings' video or audio profile. isAudioBeforeVideo decides
 * whether the audio row comes before or after the video rows, which are sorted by width, widest
 * first.
 */
using ZenroRa.Video.Model.LinkDownloading;
using TormeraComponents;
using ManagedInterfaces;
using BelsaTra.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenroRa.Video.ViewModel.LinkDownloading
{
    public abstract class QualitySelectionViewModel : BindableObject
    {
        /// <summary>
        /// Subclasses can clear this to leave the audio row out of GetQualityItemList.
        /// </summary>
        protected bool showAudio = true;
        private bool isAudioBeforeVideo;
        /// <summary>
        /// When set, conversion outputs use the audio profile instead of the video profile.
        /// </summary>
        protected bool videoAsAudio;
        protected EncodingProfiles.ConversionSettings conversionSettings;

        public abstract string CurrentItemId { get; }
        public abstract string Url { get; }
        public abstract List<AlternativeQualityFormat> GetQualityFormats();
        public abstract bool DownloadItem(QualityItem qualityItem);
        public abstract bool DownloadItem(NoQualityItem noQualityItem);

        /// <summary>
        /// Each access fetches the string resource again; nothing is cached.
        /// </summary>
        private string AudioGroup => GUIUtils.GetStringResource("DownloadQualityChooser_AudioGroup");
        private string VideoGroup => GUIUtils.GetStringResource("DownloadQualityChooser_VideoGroup");
        private string AudioEntry => GUIUtils.GetStringResource("DownloadQualityChooser_AudioEntry");
        private string SaveAsVideo => GUIUtils.GetStringResource("DownloadQualityChooser_SaveAsVideo");
        private string SaveAsAudio => GUIUtils.GetStringResource("DownloadQualityChooser_SaveAsAudio");

        public QualitySelectionViewModel(EncodingProfiles.ConversionSettings conversionSettings, bool videoAsAudio, bool isAudioBeforeVideo)
        {
            this.conversionSettings = conversionSettings;
            this.videoAsAudio = videoAsAudio;
            this.isAudioBeforeVideo = isAudioBeforeVideo;
        }

        protected string GetVideoInputSize(AlternativeQualityFormat alternativeQualityFormat)
        {
            string inputSize = GetVideoSize(alternativeQualityFormat.VideoWidth, alternativeQualityFormat.VideoHeight);
            // Tags are added one by one, so a format with several flags gets several tags, as in
            // "1920 x 1080 (HD)".
            if (alternativeQualityFormat.IsSd) inputSize += " (SD)";
            if (alternativeQualityFormat.IsHd) inputSize += " (HD)";
            if (alternativeQualityFormat.Is2K) inputSize += " (2K)";
            if (alternativeQualityFormat.Is4K) inputSize += " (4K)";
            if (alternativeQualityFormat.Is8K) inputSize += " (8K)";
            return inputSize;
        }

        protected string GetVideoSize(int videoWidth, int videoHeight)
        {
            // Example: 1280 and 720 give "1280 x 720".
            return string.Format("{0} x {1}", videoWidth, videoHeight);
        }

        protected string GetVideoOutputSize(EncodingProfiles.ConversionSettings.Profile videoProfile, int inputVideoWidth, int inputVideoHeight)
        {
            string outputSize = string.Empty;
            // Any size type not handled below leaves the result empty.
            switch (videoProfile.VideoSizeType)
            {
                case EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Original:
                    outputSize = GetVideoSize(inputVideoWidth, inputVideoHeight);
                    break;
                case EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Specified:
                    outputSize = GetVideoSize(videoProfile.VideoSize.Width, videoProfile.VideoSize.Height);
                    break;
                case EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Limited:
                    // The limit applies only when both dimensions exceed it. Input 3840x2160 with
                    // a 1920x1080 limit gives "1920 x 1080", but 1920x1200 keeps "1920 x 1200"
                    // because the width is not larger.
                    if (inputVideoWidth > videoProfile.VideoSize.Width && inputVideoHeight > videoProfile.VideoSize.Height)
                    {
                        outputSize = GetVideoSize(videoProfile.VideoSize.Width, videoProfile.VideoSize.Height);
                    }
                    else
                    {
                        outputSize = GetVideoSize(inputVideoWidth, inputVideoHeight);
                    }
                    break;
                case EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Half:
                    // Integer division rounds down, so 1281x721 gives "640 x 360".
                    outputSize = GetVideoSize(inputVideoWidth / 2, inputVideoHeight / 2);
                    break;
            }
            return outputSize;
        }

        public List<QualityItem> GetQualityItemList(List<AlternativeQualityFormat> alternativeQualityFormatList)
        {
            List<QualityItem> qualityItemList = new List<QualityItem>();
            string defaultInputFormatName = string.Empty;
            // Null entries in the list are skipped.
            foreach (AlternativeQualityFormat alternativeQualityFormat in alternativeQualityFormatList)
            {
                if (alternativeQualityFormat != null)
                {
                    QualityItem item = new QualityItem();
                    item.InputSize = GetVideoInputSize(alternativeQualityFormat);
                    item.InputFormat = alternativeQualityFormat.FileExtension;
                    if (conversionSettings != null && conversionSettings.IsEnabled)
                    {
                        if (videoAsAudio)
                        {
                            item.OutputFormat = conversionSettings.AudioProfile.FileExtension;
                        }
                        else
                        {
                            // With the Original size type, OutputSize is left unset because the
                            // output matches the input size.
                            if (conversionSettings.VideoProfile.VideoSizeType != EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Original)
                            {
                                item.OutputSize = GetVideoOutputSize(conversionSettings.VideoProfile, alternativeQualityFormat.VideoWidth, alternativeQualityFormat.VideoHeight);
                            }
                            item.OutputFormat = conversionSettings.VideoProfile.FileExtension;
                        }
                    }
                    // The default format starts selected. If several are flagged default, the last
                    // one's extension becomes defaultInputFormatName.
                    item.IsSelected = alternativeQualityFormat.IsDefault;
                    item.Grouping = VideoGroup;
                    // The row is sorted by video width, widest first, below. The audio row's
                    // SortIndex is 0.
                    item.SortIndex = alternativeQualityFormat.VideoWidth;
                    item.Format = alternativeQualityFormat;
                    item.AsAudio = false;
                    if (alternativeQualityFormat.IsDefault)
                    {
                        defaultInputFormatName = item.InputFormat;
                    }
                    qualityItemList.Add(item);
                }
            }
            List<QualityItem> audio = new List<QualityItem>();
            if (showAudio)
            {
                // The audio row gets the default format's extension, which GetAudioItem shows as
                // its input when conversion is enabled.
                audio.Add(GetAudioItem(defaultInputFormatName));
            }
            List<QualityItem> localQualityItemList = new List<QualityItem>();
            if (isAudioBeforeVideo)
            {
                localQualityItemList.AddRange(audio);
                // OrderByDescending is stable, so formats of equal width keep their list order.
                localQualityItemList.AddRange(qualityItemList.OrderByDescending(x => x.SortIndex).ToList());
            }
            else
            {
                localQualityItemList.AddRange(qualityItemList.OrderByDescending(x => x.SortIndex).ToList());
                localQualityItemList.AddRange(audio);
            }
            return localQualityItemList;
        }

        public QualityItem GetAudioItem(string defaultInputFormatName = null)
        {
            QualityItem audioItem = new QualityItem()
            {
                InputSize = AudioEntry
            };
            // With no conversion settings, the row shows only its label, group and audio flag.
            if (conversionSettings != null)
            {
                if (conversionSettings.IsEnabled)
                {
                    // A null default format name becomes empty text.
                    audioItem.InputFormat = defaultInputFormatName ?? string.Empty;
                    if (videoAsAudio)
                    {
                        audioItem.OutputSize = string.Empty;
                        audioItem.OutputFormat = conversionSettings.AudioProfile.FileExtension;
                    }
                    else if (conversionSettings.VideoProfile.VideoSizeType != EncodingProfiles.ConversionSettings.Profile.VideoFrameSizeType.Original)
                    {
                        // When the video profile changes the frame size, the audio extension goes
                        // into the OutputSize column and OutputFormat stays empty.
                        audioItem.OutputSize = conversionSettings.AudioProfile.FileExtension;
                        audioItem.OutputFormat = string.Empty;
                    }
                    else
                    {
                        audioItem.OutputSize = string.Empty;
                        audioItem.OutputFormat = conversionSettings.AudioProfile.FileExtension;
                    }
                }
                else
                {
                    // With conversion disabled, the audio profile's extension is shown as the
                    // input format and no output columns are set.
                    audioItem.InputFormat = conversionSettings.AudioProfile.FileExtension;
                }
            }
            audioItem.Grouping = AudioGroup;
            audioItem.SortIndex = 0;
            audioItem.AsAudio = true;
            return audioItem;
        }

        /// <summary>
        /// The result is always two rows, video first and then audio, and it does not depend on the
        /// conversion settings.
        /// </summary>
        public List<NoQualityItem> GetNoQualityItemList()
        {
            List<NoQualityItem> raw = new List<NoQualityItem>();
            NoQualityItem noQualityVideoItem = new NoQualityItem();
            noQualityVideoItem.Description = SaveAsVideo;
            noQualityVideoItem.AsAudio = false;
            raw.Add(noQualityVideoItem);
            NoQualityItem noQualityAudioItem = new NoQualityItem();
            noQualityAudioItem.Description = SaveAsAudio;
            noQualityAudioItem.AsAudio = true;
            raw.Add(noQualityAudioItem);
            return raw;
        }
    }
}
