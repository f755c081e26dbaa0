/*
 * Forwards queued recording requests for one InternalRecordingViewModel to the video data model's
 * QueuedMode object. The constructor stores the parent's data model and that queue.
 * StartQueueRecording hands the queue the parent's capture browser and two callbacks, and the end
 * callback stops the parent's recording.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Capture;
using ManagedInterfaces;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class InternalQueueRecordingViewModel
    {
        private InternalRecordingViewModel internalRecording;
        private ICaptureVideoDataModel videoDataModel;
        private CaptureVideoQueuedRecording videoQueuedRecording;

        public InternalQueueRecordingViewModel(InternalRecordingViewModel internalRecording)
        {
            this.internalRecording = internalRecording;
            videoDataModel = internalRecording.VideoDataModel;
            videoQueuedRecording = videoDataModel.QueuedMode;
        }

        private void QueueRecordingStarted()
        {
        }

        /// <summary>
        /// Runs when the queue finishes and stops recording on the parent view model.
        /// </summary>
        private void QueueRecordingEnded()
        {
            internalRecording.StopRecording();
        }

        public async Task AddToQueue(string url, string title, string portalName, bool checkIfUserLoggedIn)
        {
            await videoQueuedRecording.AddItemToQueueAsync(url, title, portalName, checkIfUserLoggedIn);
        }

        public bool ContainsItemInQueue(string url)
        {
            // HasQueuedItems is checked before the items are scanned. Urls match only by exact,
            // case-sensitive string equality.
            return videoQueuedRecording.HasQueuedItems && videoQueuedRecording.QueuedItems.Any(q => q.Url.Equals(url));
        }

        public void StartQueueRecording(VideoSession videoSession, string browserId, LaunchParams launchParams)
        {
            // The private methods are passed as the start and end callbacks, which links the
            // queue's lifetime to the parent's recording.
            videoDataModel.QueuedMode.Start(videoSession, browserId, launchParams, internalRecording.CaptureBrowser, QueueRecordingStarted, QueueRecordingEnded);
        }

        public void StopQueueRecording()
        {
            videoDataModel.QueuedMode.Stop();
        }
    }
}
