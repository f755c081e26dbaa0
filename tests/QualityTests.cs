/*
 * Builds quality rows for one link that has four format entries, one of them null. The tests check
 * row order and labels, conversion output sizes and formats, and which downloads reach the data
 * model. The constructor registers the link description. Rows creates a fresh selection view model
 * on each call, so conversion settings changed earlier in a test are picked up.
 */
using System.Collections.Generic;
using System.Linq;
using Capture;
using EncodingProfiles;
using TormeraComponents;
using Xunit;
using ZenroRa.Video.Model.LinkDownloading;
using ZenroRa.Video.ViewModel.LinkDownloading;

namespace ZenroRa.Tests
{
    public class QualityTests
    {
        private const string Url = "https://clips.com/v/1";
        private readonly CaptureVideoDataModel video = new CaptureVideoDataModel();
        private readonly CapturedItem item = new CapturedItem();
        private readonly ConversionSettings conversion = new ConversionSettings
        {
            AudioProfile = new ConversionSettings.Profile { FileExtension = "mp3" },
            VideoProfile = new ConversionSettings.Profile { FileExtension = "mkv" },
        };

        public QualityTests()
        {
            // The null entry yields no row: only three video rows appear, followed by the audio
            // row.
            this.video.LinkDescriptions[Url] = new LinkDescription
            {
                Url = Url,
                AlternativeQualityFormats =
                {
                    new AlternativeQualityFormat { VideoWidth = 1281, VideoHeight = 721, IsHd = true, FileExtension = "webm" },
                    null,
                    new AlternativeQualityFormat { VideoWidth = 1920, VideoHeight = 1080, IsHd = true, Is2K = true, FileExtension = "mp4", IsDefault = true, PrimaryFormatList = { new PrimaryAlternativeQualityFormat() } },
                    new AlternativeQualityFormat { VideoWidth = 640, VideoHeight = 360, IsSd = true, FileExtension = "mp4" },
                },
            };
        }

        /// <summary>
        /// With audioFirst the audio row comes before the video rows instead of after them.
        /// </summary>
        private List<QualityItem> Rows(bool audioFirst = false)
        {
            var selection = new DownloadVideoQualitySelectionViewModel(this.video, this.conversion, Url, this.item, audioFirst);
            return selection.GetQualityItemList(selection.GetQualityFormats());
        }

        [Fact]
        public void RowsListTheFormatsWidestFirstThenAudioAndDownloadAsksTheDataModel()
        {
            var selection = new DownloadVideoQualitySelectionViewModel(this.video, this.conversion, Url, this.item);
            var rows = selection.GetQualityItemList(selection.GetQualityFormats());

            // Video rows are ordered by width, largest first, with HD, 2K or SD tags added to the
            // size; the audio row comes last.
            Assert.Equal(new[] { "1920 x 1080 (HD) (2K)", "1281 x 721 (HD)", "640 x 360 (SD)", "Audio only" }, rows.Select(r => r.InputSize));
            // With conversion off, the audio row shows the audio profile extension as its input
            // format.
            Assert.Equal(new[] { "mp4", "webm", "mp4", "mp3" }, rows.Select(r => r.InputFormat));
            // Without conversion the video rows carry no output format.
            Assert.All(rows.Take(3), r => Assert.Null(r.OutputFormat));
            Assert.True(rows[0].IsSelected && rows[3].AsAudio);
            Assert.Equal(new[] { "Video", "Video", "Video", "Audio" }, rows.Select(r => r.Grouping));

            // Each successful download adds an entry of URL, primary format list, audio flag and
            // item. Audio rows and "Save as audio" add a null list and true. A null row returns
            // false and adds nothing, leaving three entries.
            Assert.True(selection.DownloadItem(rows[0]));
            Assert.True(selection.DownloadItem(rows[3]));
            var noQuality = selection.GetNoQualityItemList();
            Assert.Equal(new[] { "Save as video", "Save as audio" }, noQuality.Select(r => r.Description));
            Assert.True(selection.DownloadItem(noQuality[1]));
            Assert.False(selection.DownloadItem((QualityItem)null));
            Assert.Equal(3, this.video.Downloads.Count);
            Assert.Equal((Url, rows[0].Format.PrimaryFormatList, false, this.item), this.video.Downloads[0]);
            Assert.Equal((Url, (List<PrimaryAlternativeQualityFormat>)null, true, this.item), this.video.Downloads[1]);
            Assert.Equal((Url, (List<PrimaryAlternativeQualityFormat>)null, true, this.item), this.video.Downloads[2]);
        }

        [Fact]
        public void ConversionGivesTheOutputSizeAndFormat()
        {
            this.conversion.IsEnabled = true;
            // Limit 1280 x 720: 1920 x 1080 and 1281 x 721, just over the limit, both become 1280
            // x 720; 640 x 360 stays as it is.
            this.conversion.VideoProfile.VideoSizeType = ConversionSettings.Profile.VideoFrameSizeType.Limited;
            this.conversion.VideoProfile.VideoSize = new ConversionSettings.Profile.FrameSize { Width = 1280, Height = 720 };
            var rows = this.Rows(audioFirst: true);
            Assert.Equal(new[] { "Audio only", "1920 x 1080 (HD) (2K)", "1281 x 721 (HD)", "640 x 360 (SD)" }, rows.Select(r => r.InputSize));
            Assert.Equal(new[] { "1280 x 720", "1280 x 720", "640 x 360" }, rows.Skip(1).Select(r => r.OutputSize));
            Assert.All(rows.Skip(1), r => Assert.Equal("mkv", r.OutputFormat));
            Assert.Equal("mp4", rows[0].InputFormat);

            // Half size: 1920 x 1080 gives 960 x 540, 1281 x 721 gives 640 x 360 with the odd
            // halves dropped, and 640 x 360 gives 320 x 180.
            this.conversion.VideoProfile.VideoSizeType = ConversionSettings.Profile.VideoFrameSizeType.Half;
            Assert.Equal(new[] { "960 x 540", "640 x 360", "320 x 180" }, this.Rows().Take(3).Select(r => r.OutputSize));

            // Original size leaves the video output size empty, while the audio row still converts
            // to mp3.
            this.conversion.VideoProfile.VideoSizeType = ConversionSettings.Profile.VideoFrameSizeType.Original;
            rows = this.Rows();
            Assert.All(rows.Take(3), r => Assert.Null(r.OutputSize));
            Assert.Equal("mp3", rows[3].OutputFormat);
        }

        [Fact]
        public void VideoAsAudioConvertsEveryRowToTheAudioFormat()
        {
            // The flag lives on a shared config instance, so it is switched back off in finally.
            ManagedConfig.MetaWebConfig.Instance.CaptureTab_VideoAsAudio = true;
            try
            {
                this.conversion.IsEnabled = true;
                var rows = this.Rows();
                // With the flag on, every row, video rows included, converts to the audio format,
                // and the first row has no output size.
                Assert.All(rows, r => Assert.Equal("mp3", r.OutputFormat));
                Assert.Null(rows[0].OutputSize);
            }
            finally
            {
                ManagedConfig.MetaWebConfig.Instance.CaptureTab_VideoAsAudio = false;
            }
        }
    }
}
