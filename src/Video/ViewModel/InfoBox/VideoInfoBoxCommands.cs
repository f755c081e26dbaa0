/*
 * Exposes one bindable command whose execution forwards straight to the info box controller's
 * ChangeRecordingOption, so the info box UI can change the recording option through a command
 * binding.
 */
using ManagedInterfaces;
using System.Windows.Input;

namespace ZenroRa.Video.ViewModel.InfoBox
{
    public class VideoInfoBoxCommands
    {
        private VideoInfoBoxController videoInfoBox;

        public ICommand ChangeRecordingOptionCommand { get; private set; }

        public VideoInfoBoxCommands(VideoInfoBoxController videoInfoBox)
        {
            this.videoInfoBox = videoInfoBox;

            ChangeRecordingOptionCommand = new RelayCommand(ChangeRecordingOption);
        }

        public void ChangeRecordingOption()
        {
            videoInfoBox.ChangeRecordingOption();
        }
    }
}
