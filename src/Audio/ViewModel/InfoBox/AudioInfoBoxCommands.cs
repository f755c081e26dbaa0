/*
 * Exposes three bindable commands that forward to an AudioInfoBoxController. One asks the
 * controller to recompute its recording option. The other two pick normal or high recording speed
 * by writing the pair of selection flags on the controller's options and then triggering that same
 * recompute. A high-speed request first passes a feature check and falls back to normal speed when
 * the feature is not allowed.
 */
using TormeraComponents;
using ManagedInterfaces;
using System.Windows;
using System.Windows.Input;

namespace ZenroRa.Audio.ViewModel.InfoBox
{
    public class AudioInfoBoxCommands
    {
        public ICommand ChangeRecordingOptionCommand { get; private set; }
        public ICommand SetNormalRecordingSpeedOptionCommand { get; private set; }
        public ICommand SetHighRecordingSpeedOptionCommand { get; private set; }

        private AudioInfoBoxController audioInfoBox;

        public AudioInfoBoxCommands(AudioInfoBoxController audioInfoBox)
        {
            this.audioInfoBox = audioInfoBox;

            ChangeRecordingOptionCommand = new RelayCommand(ChangeRecordingOption, null);
            SetNormalRecordingSpeedOptionCommand = new RelayCommand(SetNormalRecordingSpeedOption, null);
            SetHighRecordingSpeedOptionCommand = new RelayCommand(SetHighRecordingSpeedOption, null);
        }

        private void ChangeRecordingOption()
        {
            audioInfoBox.ChangeRecordingOption();
        }
        private void SetNormalRecordingSpeedOption()
        {
            SetRecordingSpeed(toHighSpeed: false);
        }
        private void SetHighRecordingSpeedOption()
        {
            SetRecordingSpeed(toHighSpeed: true);
        }

        private void SetRecordingSpeed(bool toHighSpeed)
        {
            if (toHighSpeed)
            {
                // The requested features are combined as flags and cast to the feature enum. The
                // owner window is the controller's linked window, or the application's main window
                // when none is linked.
                if (!TormeraKernelBase.FeaturesValidator.isFeatureAllowed((EnumTormeraFeatures)(EnumTormeraFeaturesCaptureMinor.ioBoostedAudio |
                    EnumTormeraFeaturesCaptureMinor.ioHighSpeedRecordingForAllFileFormats), true, audioInfoBox.LinkedWindow ?? Application.Current.MainWindow))
                {
                    // A denied high-speed request becomes a normal-speed one rather than being
                    // ignored, so one of the two flags is still set below.
                    toHighSpeed = false;
                }
            }

            if (toHighSpeed)
            {
                // Both flags are written in each branch so exactly one ends up selected, whatever
                // the earlier state was.
                audioInfoBox.AudioInfoBoxOptions.IsHighSpeedOptionSelected = true;
                audioInfoBox.AudioInfoBoxOptions.IsNormalSpeedOptionSelected = false;
            }
            else
            {
                audioInfoBox.AudioInfoBoxOptions.IsNormalSpeedOptionSelected = true;
                audioInfoBox.AudioInfoBoxOptions.IsHighSpeedOptionSelected = false;
            }

            // Runs only after the flags are written, so the controller reads the new selection.
            ChangeRecordingOption();
        }
    }
}
