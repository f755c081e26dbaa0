/*
 * Backs the recording preview panel. It holds the title, episode, URL, frame size and button flags
 * the panel binds to, and Clean resets them all. Two sources fill it. The save-all and pick video
 * sessions report new recording items; for external file downloads this resolves a link
 * description and a quality selection. The capture browser bindings report detected tags and
 * playback state. In playback-recording mode, tags plus detected playback set IsReadyToRecord,
 * which only Clean sets back to false. The owning InternalRecordingViewModel supplies the data
 * model, recording mode, active session, browser and queue.
 */
using ZenroRa.Video.ViewModel.LinkDownloading;
using ZenroRa.Shared.DownloadLinks;
using ZenroRa.Shared.WebView2;
using TormeraComponents;
using Capture;
using ManagedInterfaces;
using BelsaTra.Utils;
using System;
using System.Threading.Tasks;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class InternalRecordingPreviewPanelViewModel : BindableObject
    {
        /// <summary>
        /// Compared exactly against the detected content type; any other value, including null, is
        /// handled as a series episode.
        /// </summary>
        private const String CaptureContentType_Movie = "Movie";

        /// <summary>
        /// Owner that is read for the recording mode, both sessions, the capture browser, the
        /// active session info and the recording queue.
        /// </summary>
        private InternalRecordingViewModel internalRecordingViewModel;

        private Boolean previewItemTagsDetected;
        private Boolean isDownloadButtonEnabled;
        private Boolean isAddToQueueButtonEnabled;
        private Boolean isRecAllEpisodesEnabled;
        private Boolean isVideoPlaybackDetected;
        private Boolean isReadyToRecord;
        private Boolean isItemAlreadyInQueue;
        private Boolean isOtherFormatsButtonEnabled;
        private Boolean recFromBeginning;
        private String previewItemTitle = String.Empty;
        private String previewItemEpisodeName = String.Empty;
        private String previewItemEpisodeNumber = String.Empty;
        private String previewItemUrl = String.Empty;
        private String videoFrameSize = String.Empty;
        /// <summary>
        /// Unlike the other flags, this one starts true, and Clean leaves it and RecFromBeginning
        /// as they are.
        /// </summary>
        private Boolean recAllEpisodes = true;

        public String PreviewItemTitle { 
            get { return this.previewItemTitle; }
            set { SetAndNotify(ref this.previewItemTitle, value); }
        }

        /// <summary>
        /// Holds the bare detected title, without the auto-detection prefix that PreviewItemTitle
        /// may carry; it raises no change notification.
        /// </summary>
        public String ItemTitle { get; private set; }

        public String PreviewItemEpisodeName { 
            get { return this.previewItemEpisodeName; } 
            set { SetAndNotify(ref this.previewItemEpisodeName, value); }
        }

        public String PreviewItemEpisodeNumber { 
            get { return this.previewItemEpisodeNumber; } 
            set { SetAndNotify(ref this.previewItemEpisodeNumber, value); }
        }

        public String PreviewItemUrl {
            get { return this.previewItemUrl; }
            set { SetAndNotify(ref this.previewItemUrl, value); }
        }
        
        public String VideoFrameSize {
            get { return this.videoFrameSize; }
            set { SetAndNotify(ref this.videoFrameSize, value); }
        }

        public Boolean PreviewItemTagsDetected { 
            get { return this.previewItemTagsDetected; }
            set { SetAndNotify(ref this.previewItemTagsDetected, value); }
        }

        public Boolean RecFromBeginning 
        {
            get { return this.recFromBeginning; }
            set { SetAndNotify(ref this.recFromBeginning, value); }
        }

        public Boolean RecAllEpisodes
        {
            get { return this.recAllEpisodes; }
            set { SetAndNotify(ref this.recAllEpisodes, value); }
        }

        public Boolean IsDownloadButtonEnabled { 
            get { return this.isDownloadButtonEnabled; }
            set { SetAndNotify(ref this.isDownloadButtonEnabled, value); }
        }

        public Boolean IsAddToQueueButtonEnabled { 
            get { return this.isAddToQueueButtonEnabled; }
            set { SetAndNotify(ref this.isAddToQueueButtonEnabled, value); }
        }

        public Boolean IsRecAllEpisodesEnabled
        {
            get { return this.isRecAllEpisodesEnabled; }
            set { SetAndNotify(ref this.isRecAllEpisodesEnabled, value); }
        }

        public Boolean IsItemAlreadyInQueue
        {
            get { return this.isItemAlreadyInQueue; }
            set { SetAndNotify(ref this.isItemAlreadyInQueue, value); }
        }

        public Boolean IsOtherFormatsButtonEnabled
        { 
            get { return this.isOtherFormatsButtonEnabled; }
            set { SetAndNotify(ref this.isOtherFormatsButtonEnabled, value); }
        }

        public Boolean IsVideoPlaybackDetected
        {
            get { return this.isVideoPlaybackDetected; }
            set { SetAndNotify(ref this.isVideoPlaybackDetected, value); }
        }

        public Boolean IsReadyToRecord
        {
            get { return this.isReadyToRecord; }
            set { SetAndNotify(ref this.isReadyToRecord, value); }
        }

        /// <summary>
        /// Set by HasDownloadingInfo and read by DownloadWithDefaultFormat; Clean does not reset
        /// it.
        /// </summary>
        public LinkDescription ActualLinkDescription { get; private set; }

        public QualitySelectionViewModel QualitySelection { get; private set;  }

        /// <summary>
        /// Written only by Clean and NotifyTagsDetected; it gates the add-to-queue button in
        /// UpdateAfterAddToQueue.
        /// </summary>
        public Boolean IsCurrentUrlGoodForBatchRecording { get; private set; }

        /// <summary>
        /// Read from the data model on every access, so a mode change is seen at the next check
        /// without resubscribing.
        /// </summary>
        private CaptureVideoRecordingMode VideoRecordingMode { 
            get { return this.internalRecordingViewModel.VideoDataModel.RecordingMode; }
        }

        public InternalRecordingPreviewPanelViewModel(InternalRecordingViewModel internalRecordingViewModel)
        {
            this.internalRecordingViewModel = internalRecordingViewModel;

            ((VideoSession)this.internalRecordingViewModel.VideoDataModel.SaveAllVideoSession).OnNewCurrentRecordingItemCreated += new VideoSession.NewCurrentRecordingItemCreated(VideoSession_OnNewCurrentRecordingItemCreated);
            ((VideoSession)this.internalRecordingViewModel.VideoDataModel.PickVideoSession).OnNewCurrentRecordingItemCreated += new VideoSession.NewCurrentRecordingItemCreated(VideoSession_OnNewCurrentRecordingItemCreated);

            // Runs after both subscriptions so the panel starts with the localized default titles
            // and the placeholder URL.
            this.Clean();
        }

        /// <summary>
        /// Fires for both the save-all and pick sessions. Clean runs before the dispatched work on
        /// every call, so each new recording item first resets the panel and the dispatched work
        /// fills it in afterwards.
        /// </summary>
        private async void VideoSession_OnNewCurrentRecordingItemCreated(CapturedItem capturedItem, CaptureSessionMethod sessionMethod)
        {
            // A null item or any other session method only resets the panel.
            if ((sessionMethod == CaptureSessionMethod.ExternalFileDownload) && (capturedItem != null))
            {
                // The item's URL is already shown, so the current tags are kept and nothing is
                // reset.
                if (this.SkipChangeTags(capturedItem.CoreItem.DownloadUrl))
                {
                    return;
                }

                this.Clean();
                // The link resolution and the panel update run through UIDispatcher, after Clean
                // has already emptied the panel.
                await UIDispatcher.BeginInvoke(new Action(
                    async delegate()
                    {
                        var coreItem = capturedItem.CoreItem;
                        if (await this.HasDownloadingInfo(coreItem.DownloadUrl))
                        {
                            // Passes false for batch suitability, so in batch recording mode the
                            // call clears the panel instead of showing the item.
                            this.NotifyTagsDetected(coreItem.Name, String.Empty, String.Empty, coreItem.DownloadUrl, coreItem.VideoFrameSize, false);
                        }
                    }
                ));
            }
            else
            {
                this.Clean();
            }
        }

        private async Task<Boolean> HasDownloadingInfo(String url)
        {
            // Resolves in preview mode; the result is kept for later downloads.
            this.ActualLinkDescription = await LinksResolver.GetLinkDescriptionAsync(url, (CommonAudioVideoDataModel)internalRecordingViewModel.VideoDataModel, ResolvingMode.Preview);

            if (this.ActualLinkDescription != null)
            {
                this.IsDownloadButtonEnabled = true;
                // With a null format list the null-conditional comparison is false, so the button
                // stays disabled.
                this.IsOtherFormatsButtonEnabled = this.ActualLinkDescription.AlternativeQualityFormats?.Count > 0;

                var ic = this.internalRecordingViewModel.ActiveVideoSession?.CurrentRecordingItem;
                var ci = internalRecordingViewModel.VideoDataModel;

                // A new selection is built only when a current recording item exists and there is
                // no selection yet or it belongs to a different URL; the same URL reuses the
                // existing one.
                if ((ic != null) && ((this.QualitySelection == null) || (!this.QualitySelection.CurrentItemId.Equals(url))))
                {
                    this.QualitySelection = new DownloadVideoQualitySelectionViewModel(ci, EncodingProfilesDataModel.Instance.ConversionSettings, url, ic, false);
                }
            }
            else
            {
                // Drops both values so a selection for an earlier link is not reused.
                this.ActualLinkDescription = null;
                this.QualitySelection = null;
           }

            // True only when both exist; a resolved link with no recording item and no earlier
            // selection still returns false.
            return (this.ActualLinkDescription != null) && (this.QualitySelection != null);
        }

        private Boolean SkipChangeTags(String newUrl)
        {
            // Case-sensitive match of two non-empty strings. After Clean the stored URL is the
            // placeholder text, so only that exact string would match.
            return !String.IsNullOrEmpty(this.PreviewItemUrl) && !String.IsNullOrEmpty(newUrl) && PreviewItemUrl.Equals(newUrl);
        }

        public void StartPreview(String url)
        {
            // Resets first so tags from the previous page are not shown for the new one; with no
            // capture browser, only the reset happens.
            this.StopPreview();
            internalRecordingViewModel.CaptureBrowser?.NavigateToUrl(url);
        }

        public void StopPreview()
        {
            this.Clean();
        }

        /// <summary>
        /// Restores every display field and flag except RecFromBeginning and RecAllEpisodes, and
        /// leaves ActualLinkDescription and QualitySelection in place.
        /// </summary>
        private void Clean()
        {
            this.IsReadyToRecord = false;
            this.PreviewItemTagsDetected = false;
            this.IsVideoPlaybackDetected = false;
            this.ItemTitle = GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_AutoDetection_UnknownTitle_Text");
            this.PreviewItemTitle = GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_AutoDetection_Title_Text");
            this.PreviewItemEpisodeName = String.Empty;
            this.PreviewItemEpisodeNumber = String.Empty;
            this.PreviewItemUrl = "source URL";
            this.VideoFrameSize = String.Empty;
            this.IsDownloadButtonEnabled = false;
            this.IsOtherFormatsButtonEnabled = false;
            this.IsAddToQueueButtonEnabled = false;
            this.IsRecAllEpisodesEnabled = false;
            this.IsItemAlreadyInQueue = false;            
            this.IsCurrentUrlGoodForBatchRecording = false;
        }

        private void NotifyTagsDetected(String title, String episodeName, String episodeNumber, String url, String frameSize, Boolean isUrlGoodForBatchRecording)
        {
            // In batch recording mode, only URLs flagged good for batch recording are shown;
            // anything else clears the panel.
            if ((isUrlGoodForBatchRecording == false) && (VideoRecordingMode == CaptureVideoRecordingMode.BatchRecording))
            {
                this.Clean();
                return;
            }

            // An empty URL leaves the current panel state untouched.
            if (!String.IsNullOrEmpty(url))
            {
                this.PreviewItemUrl = url;
                // Example: title "Pilot" gives just "Pilot" once playback is detected in playback
                // mode; otherwise it gives the auto-detection text, " - ", then "Pilot".
                this.PreviewItemTitle = this.IsVideoPlaybackDetected && (VideoRecordingMode == CaptureVideoRecordingMode.RecordingByPlayback) ? title : GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_AutoDetection_Title_Text") + " - " + title;
                this.ItemTitle = title;
                this.PreviewItemEpisodeName = episodeName;
                this.PreviewItemEpisodeNumber = episodeNumber;
                this.PreviewItemUrl = url;
                this.VideoFrameSize = frameSize;
                this.IsCurrentUrlGoodForBatchRecording = isUrlGoodForBatchRecording;
                this.PreviewItemTagsDetected = true;
                // This must follow the field updates: SetReadyToRecord reads the tags flag, and
                // UpdateAfterAddToQueue reads the URL and the batch flag.
                this.SetReadyToRecord();
                this.UpdateAfterAddToQueue();
            }
        }

        private void NotifyPlayingInfoChanged(WebView2CapturePlayingInfo playingInfo)
        {
            // Once ready, playback changes are ignored, so a pause does not undo readiness.
            if ((this.VideoRecordingMode == CaptureVideoRecordingMode.RecordingByPlayback) && (!this.IsReadyToRecord))
            {
                this.IsVideoPlaybackDetected = playingInfo.IsPlaying;

                if (!this.PreviewItemTagsDetected)
                {
                    // The title changes only while no tags are known; otherwise the tag-based
                    // title stays.
                    this.PreviewItemTitle = this.IsVideoPlaybackDetected ? GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_VideoPlaybackDetected_Title_Text") : GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_AutoDetection_Title_Text");
                }

                this.SetReadyToRecord();
            }
        }

        private void SetReadyToRecord()
        {
            // One-way latch: it only moves from false to true, and only when both playback and
            // tags are detected in playback mode.
            if (this.IsReadyToRecord == false)
            {
                this.IsReadyToRecord = this.IsVideoPlaybackDetected && this.PreviewItemTagsDetected && (this.VideoRecordingMode == CaptureVideoRecordingMode.RecordingByPlayback);
            }
        }

        public void UpdateAfterAddToQueue()
        {
            // Looks up the queue by the shown URL. It is public so callers can refresh the button
            // after queuing an item.
            this.IsItemAlreadyInQueue = this.internalRecordingViewModel.QueueRecording.ContainsItemInQueue(this.PreviewItemUrl);
            this.IsAddToQueueButtonEnabled = this.IsCurrentUrlGoodForBatchRecording && this.PreviewItemTagsDetected && (!this.IsItemAlreadyInQueue);
        }

        public void NotifyUrlChanged(String url)
        {
            // The URL itself is not used; any navigation resets the panel.
            this.Clean();
        }

        public void NotifyPlayingInfoChanged(IWebView2EventsBindings sender, WebView2PlayingInfoEventType playingInfoEventType)
        {
            // Browser events count only while there is an active session that does not support
            // direct link download.
            if (this.internalRecordingViewModel.HasActiveSessionInfo && !this.internalRecordingViewModel.ActiveSessionInfo.SupportDirectLinkDownload)
            {
                if (sender is WebView2CaptureEventsBindings captureWebViewEventsBindings)
                {
                    // GetPlayingInfo fills this caller-created object; other binding types are
                    // ignored.
                    WebView2CapturePlayingInfo playingInfo = new WebView2CapturePlayingInfo();
                    captureWebViewEventsBindings.GetPlayingInfo(playingInfo);
                    this.NotifyPlayingInfoChanged(playingInfo);
                }
            }
        }

        public void NotifyTagsDetected(IWebView2EventsBindings sender)
        {
            if (this.internalRecordingViewModel.HasActiveSessionInfo && !this.internalRecordingViewModel.ActiveSessionInfo.SupportDirectLinkDownload)
            {
                if (sender is WebView2CaptureEventsBindings captureWebViewEventsBindings)
                {
                    WebView2CaptureTags tags = new WebView2CaptureTags();
                    captureWebViewEventsBindings.GetTags(tags);

                    // Exact match against the movie constant. Movies disable the all-episodes
                    // option and carry no episode name or number.
                    if (String.Equals(tags.ContentType, CaptureContentType_Movie))
                    {
                        this.IsRecAllEpisodesEnabled = false;
                        this.NotifyTagsDetected(tags.Title, String.Empty, String.Empty, tags.Url, String.Empty, tags.IsUrlGoodForBatchRecording);
                    }
                    else
                    {
                        this.IsRecAllEpisodesEnabled = true;

                        String seasonEpisodeIndex = String.Empty;

                        String movieTitle = tags.Title;
                        String videoTitle = tags.EpisodeTitle;

                        // Both numbers must be non-zero; for example, season 2, episode 5 gives
                        // "S2:E5", while season 0 leaves the index empty.
                        if ((tags.SeasonNumber != 0) && (tags.EpisodeNumber != 0))
                        {
                            seasonEpisodeIndex = String.Format("S{0}:E{1}", tags.SeasonNumber, tags.EpisodeNumber);
                        }

                        // The episode title becomes the displayed title, and the series title goes
                        // into the episode-name slot.
                        this.NotifyTagsDetected(videoTitle, movieTitle, seasonEpisodeIndex, tags.Url, String.Empty, tags.IsUrlGoodForBatchRecording);
                    }
                }
            }
        }

        public void DownloadWithDefaultFormat()
        {
            // Does nothing unless a selection, a link description and at least one alternative
            // format exist.
            if ((this.QualitySelection != null) && (this.ActualLinkDescription != null) && (this.ActualLinkDescription.AlternativeQualityFormats != null) && (this.ActualLinkDescription.AlternativeQualityFormats.Count > 0))
            {
                var qualityItemList = this.QualitySelection.GetQualityItemList(this.ActualLinkDescription.AlternativeQualityFormats);

                // Downloads every item marked selected, which may be none or several.
                for (int i = 0; i < qualityItemList.Count; i++)
                {
                    if (qualityItemList[i].IsSelected)
                    {
                        this.QualitySelection.DownloadItem(qualityItemList[i]);
                    }
                }
            }
        }

        public void VideoPlaybackDetected()
        {
            // Sets readiness directly, without the playback, tag and mode conditions that
            // SetReadyToRecord checks.
            this.IsReadyToRecord = true;
        }
    }
}
