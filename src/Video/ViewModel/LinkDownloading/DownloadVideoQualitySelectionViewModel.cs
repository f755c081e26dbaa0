/*
 * Backs a quality picker for one link. The constructor keeps the data model, the URL and the
 * captured item; format lookups and downloads are then passed to the data model's link methods
 * under that URL. The base class gets the config value for video-as-audio and the
 * audio-before-video flag.
 */
using System.Collections.Generic;

using Capture;
using EncodingProfiles;
using TormeraComponents;
using ZenroRa.Video.Model.LinkDownloading;

namespace ZenroRa.Video.ViewModel.LinkDownloading
{
	public class DownloadVideoQualitySelectionViewModel : QualitySelectionViewModel
	{
		private ICaptureVideoDataModel captureVideoDataModel;
		private string url;
		private CapturedItem item;

		public DownloadVideoQualitySelectionViewModel(ICaptureVideoDataModel captureVideoDataModel, ConversionSettings conversionSettings, string url,
			CapturedItem item, bool isAudioBeforeVideo = false) :
			base(conversionSettings, ManagedConfig.MetaWebConfig.Instance.CaptureTab_VideoAsAudio, isAudioBeforeVideo)
		{
			this.captureVideoDataModel = captureVideoDataModel;
			this.url = url;
			this.item = item;
		}

		/// <summary>
		/// The URL also serves as the item id, so two pickers for the same link report the same id.
		/// </summary>
		public override string CurrentItemId
		{
			get
			{
				return url;
			}
		}

		public override string Url
		{
			get
			{
				return url;
			}
		}

		public override List<AlternativeQualityFormat> GetQualityFormats()
		{
			return captureVideoDataModel.GetLinkAlternativeQualityFormats(url);
		}

		/// <summary>
		/// Returns false only when the item or URL is null. Otherwise it returns true as soon as
		/// DownloadLink has been called, so true means the request was passed on, not that it
		/// succeeded.
		/// </summary>
		public override bool DownloadItem(QualityItem qualityItem)
		{
			if (qualityItem == null || url == null)
			{
				return false;
			}

			// A quality item with no Format yields null here, and DownloadLink then gets the same
			// null list that the no-quality overload passes.
			List<PrimaryAlternativeQualityFormat> qualityFormats = qualityItem.Format?.PrimaryFormatList;

			captureVideoDataModel.DownloadLink(url, qualityFormats, qualityItem.AsAudio, item);

			return true;
		}

		public override bool DownloadItem(NoQualityItem noQualityItem)
		{
			if (noQualityItem == null || url == null)
			{
				return false;
			}

			captureVideoDataModel.DownloadLink(url, null, noQualityItem.AsAudio, item);

			return true;
		}
	}
}
