/*
 * Holds the state of the recording control panel: whether it is shown, and playback time that is
 * refreshed from WebView2 capture events. NotifyTimeUpdated copies the player's duration and
 * position into TimeInfo and derives the percentage and the formatted duration from them.
 * ShowPanel and HidePanel change only the visibility flag, which raises change notifications
 * through SetAndNotify.
 */
using ZenroRa.Shared.WebView2;
using ZenroRa.Video.Model.InternalVideoRecording;
using Capture;
using ManagedInterfaces;
using System;
using CommonAudioVideoDataModel = Capture.CommonAudioVideoDataModel;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class InternalRecordingControlPanelViewModel : BindableObject
    {
        private bool isPanelVisible = false;
        public bool IsPanelVisible
        {
            get
            {
                return isPanelVisible;
            }
            set
            {
                SetAndNotify(ref isPanelVisible, value);
            }
        }

        public VideoTimeInfo TimeInfo { get; private set; } = new VideoTimeInfo();
        public ICaptureVideoDataModel VideoDataModel { get; }
        /// <summary>
        /// The cast assumes the data model is a CommonAudioVideoDataModel. The result is null when
        /// the active session is not a VideoSession.
        /// </summary>
        public VideoSession ActiveVideoSession { get => ((CommonAudioVideoDataModel)VideoDataModel).ActiveSession as VideoSession; }

        /// <summary>
        /// This buffer is reused and refilled on each time notification instead of being allocated
        /// each time.
        /// </summary>
        private WebView2CapturePlayingInfo playingInfo = new WebView2CapturePlayingInfo();

        public InternalRecordingControlPanelViewModel(ICaptureVideoDataModel videoDataModel)
        {
            VideoDataModel = videoDataModel;
        }

        public void ShowPanel()
        {
            IsPanelVisible = true;
        }

        public void HidePanel()
        {
            IsPanelVisible = false;
        }

        public void NotifyTimeUpdated(IWebView2EventsBindings sender)
        {
            // Senders of any other bindings type are ignored.
            if (sender is WebView2CaptureEventsBindings webView2CaptureBindings)
            {
                webView2CaptureBindings.GetPlayingInfo(playingInfo);
                // TimeInfo is rewritten only when the duration or position changed, so repeated
                // events with the same values change nothing.
                if (TimeInfo.Duration != playingInfo.Duration || TimeInfo.Current != playingInfo.CurrentTime)
                {
                    TimeInfo.Duration = playingInfo.Duration;
                    TimeInfo.Current = playingInfo.CurrentTime;
                    // Example: a duration of 200 and a position of 50 give (100 * 50) / 200 = 25.
                    // A zero duration gives 0 and avoids the division.
                    TimeInfo.PositionPercent = TimeInfo.Duration > 0 ? (100 * TimeInfo.Current) / TimeInfo.Duration : 0;
                    // The "c" format gives constant TimeSpan text, so 125 seconds becomes
                    // "00:02:05".
                    TimeInfo.FormatedDuration = TimeSpan.FromSeconds(TimeInfo.Duration).ToString("c");
                }
            }
        }
    }
}
