/*
 * Exposes two bindable commands that switch the info box's recording speed between normal and
 * high. Each command wraps a parameterless method in a RelayCommand, and both lead into
 * SetRecordingSpeed. That method rewrites the pair of flags on the controller's
 * PluginInfoBoxOptions and then calls the controller's ChangeRecordingOption, so the controller
 * always sees the flags already updated.
 */
using ManagedInterfaces;

namespace ZenroRa.Plugins.InfoBox
{
    public class PluginInfoBoxCommands
    {
        /// <summary>
        /// Every command reads and writes the PluginInfoBoxOptions of this controller.
        /// </summary>
        private PluginInfoBoxController pluginInfoBox;

        public System.Windows.Input.ICommand SetNormalRecordingSpeedOptionCommand { get; private set; }
        public System.Windows.Input.ICommand SetHighRecordingSpeedOptionCommand { get; private set; }

        public PluginInfoBoxCommands(PluginInfoBoxController pluginInfoBox)
        {
            this.pluginInfoBox = pluginInfoBox;
            this.SetNormalRecordingSpeedOptionCommand = new RelayCommand(this.SetNormalRecordingSpeedOption);
            this.SetHighRecordingSpeedOptionCommand = new RelayCommand(this.SetHighRecordingSpeedOption);
        }

        private void ChangeRecordingOption()
        {
            this.pluginInfoBox.ChangeRecordingOption();
        }

        private void SetNormalRecordingSpeedOption()
        {
            this.SetRecordingSpeed(false);
        }

        private void SetHighRecordingSpeedOption()
        {
            this.SetRecordingSpeed(true);
        }

        /// <summary>
        /// The chosen flag is set to true and the other one cleared. The controller is then told the
        /// option changed.
        /// </summary>
        private void SetRecordingSpeed(bool toHighSpeed)
        {
            if (toHighSpeed)
            {
                this.pluginInfoBox.PluginInfoBoxOptions.IsHighSpeedOptionSelected = true;
                this.pluginInfoBox.PluginInfoBoxOptions.IsNormalSpeedOptionSelected = false;
            }
            else
            {
                this.pluginInfoBox.PluginInfoBoxOptions.IsNormalSpeedOptionSelected = true;
                this.pluginInfoBox.PluginInfoBoxOptions.IsHighSpeedOptionSelected = false;
            }

            // Runs only after both flags are written, so the controller is never called while both
            // speeds, or neither, are marked as selected.
            this.ChangeRecordingOption();
        }
    }
}
