/*
 * Holds the bindable flags behind the audio info box's recording choices. For each option, one
 * flag says whether it may be picked (Enabled) and one says whether it is picked (Selected). Every
 * setter goes through SetAndNotify of BindableObject. AudioInfoBoxController sets the Enabled
 * flags from the site layout, seeds the Selected flags, and later reads the Selected flags back to
 * store recording mode, speed and tagging.
 */
using ManagedInterfaces;

namespace ZenroRa.Audio.Model.InfoBox
{
    public class AudioInfoBoxOptions : BindableObject
    {
        /// <summary>
        /// The first six Selected flags form three pairs: background recording or drag and drop,
        /// normal or high speed, and tagging by Tormera or by the streaming service. Nothing here
        /// keeps a pair exclusive. When storing, the controller reads one flag per pair: an
        /// unselected background flag means DragAndDrop, an unselected normal flag means high
        /// speed, and the streaming-service flag alone decides tagging.
        /// </summary>
        private bool isBackgroundRecordingOptionSelected;
        public bool IsBackgroundRecordingOptionSelected { get { return isBackgroundRecordingOptionSelected; } set { SetAndNotify(ref isBackgroundRecordingOptionSelected, value); } }

        private bool isDragAndDropOptionSelected;
        public bool IsDragAndDropOptionSelected { get { return isDragAndDropOptionSelected; } set { SetAndNotify(ref isDragAndDropOptionSelected, value); } }

        private bool isNormalSpeedOptionSelected;
        public bool IsNormalSpeedOptionSelected { get { return isNormalSpeedOptionSelected; } set { SetAndNotify(ref isNormalSpeedOptionSelected, value); } }

        private bool isHighSpeedOptionSelected;
        public bool IsHighSpeedOptionSelected { get { return isHighSpeedOptionSelected; } set { SetAndNotify(ref isHighSpeedOptionSelected, value); } }

        private bool isTaggingByTormeraSelected;
        public bool IsTaggingByTormeraSelected { get { return isTaggingByTormeraSelected; } set { SetAndNotify(ref isTaggingByTormeraSelected, value); } }

        private bool isTaggingByOriginalStreamingServiceSelected;
        public bool IsTaggingByOriginalStreamingServiceSelected { get { return isTaggingByOriginalStreamingServiceSelected; } set { SetAndNotify(ref isTaggingByOriginalStreamingServiceSelected, value); } }

        /// <summary>
        /// The controller copies these six Enabled flags from the matching Show flags of its
        /// AudioInfoBox, and only in Capture and ChangeOngoingCapture modes.
        /// </summary>
        private bool isBackgroundRecordingOptionEnabled;
        public bool IsBackgroundRecordingOptionEnabled { get { return isBackgroundRecordingOptionEnabled; } set { SetAndNotify(ref isBackgroundRecordingOptionEnabled, value); } }

        private bool isDragAndDropOptionEnabled;
        public bool IsDragAndDropOptionEnabled { get { return isDragAndDropOptionEnabled; } set { SetAndNotify(ref isDragAndDropOptionEnabled, value); } }

        private bool isNormalSpeedOptionEnabled;
        public bool IsNormalSpeedOptionEnabled { get { return isNormalSpeedOptionEnabled; } set { SetAndNotify(ref isNormalSpeedOptionEnabled, value); } }

        private bool isHighSpeedOptionEnabled;
        public bool IsHighSpeedOptionEnabled { get { return isHighSpeedOptionEnabled; } set { SetAndNotify(ref isHighSpeedOptionEnabled, value); } }

        private bool isTaggingByTormeraEnabled;
        public bool IsTaggingByTormeraEnabled { get { return isTaggingByTormeraEnabled; } set { SetAndNotify(ref isTaggingByTormeraEnabled, value); } }

        private bool isTaggingByOriginalStreamingServiceEnabled;
        public bool IsTaggingByOriginalStreamingServiceEnabled { get { return isTaggingByOriginalStreamingServiceEnabled; } set { SetAndNotify(ref isTaggingByOriginalStreamingServiceEnabled, value); } }

        /// <summary>
        /// The controller uses this pair only for direct link downloads, where it replaces the six
        /// options above, and it only ever sets these two Enabled flags to true.
        /// </summary>
        private bool isRecordWhilePlayingOptionEnabled;
        public bool IsRecordWhilePlayingOptionEnabled { get { return isRecordWhilePlayingOptionEnabled; } set { SetAndNotify(ref isRecordWhilePlayingOptionEnabled, value); } }

        private bool isLoadViaDragAndDropOptionEnabled;
        public bool IsLoadViaDragAndDropOptionEnabled { get { return isLoadViaDragAndDropOptionEnabled; } set { SetAndNotify(ref isLoadViaDragAndDropOptionEnabled, value); } }

        /// <summary>
        /// For direct links, record while playing stores RecordAll and load via drag and drop
        /// stores DragAndDrop; with neither selected, the stored mode is left as it was.
        /// </summary>
        private bool isRecordWhilePlayingOptionSelected;
        public bool IsRecordWhilePlayingOptionSelected { get { return isRecordWhilePlayingOptionSelected; } set { SetAndNotify(ref isRecordWhilePlayingOptionSelected, value); } }

        private bool isLoadViaDragAndDropOptionSelected;
        public bool IsLoadViaDragAndDropOptionSelected { get { return isLoadViaDragAndDropOptionSelected; } set { SetAndNotify(ref isLoadViaDragAndDropOptionSelected, value); } }
    }
}
