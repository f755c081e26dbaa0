/*
 * Holds bindable flags for the plugin info box: which speed option is selected, which speed
 * options are enabled, and whether content retrieving modes are offered. Every setter goes through
 * SetAndNotify so bound views refresh, and all flags start false until the controller writes them.
 */
using ManagedInterfaces;

namespace ZenroRa.Plugins.InfoBox
{
    public class PluginInfoBoxOptions : BindableObject
    {
        /// <summary>
        /// The two selection flags are independent fields; the controller's initial selection sets
        /// at most one of them true.
        /// </summary>
        private bool isNormalSpeedOptionSelected = false;
        public bool IsNormalSpeedOptionSelected
        {
            get => isNormalSpeedOptionSelected;
            set => SetAndNotify(ref isNormalSpeedOptionSelected, value);
        }

        private bool isHighSpeedOptionSelected = false;
        public bool IsHighSpeedOptionSelected
        {
            get => isHighSpeedOptionSelected;
            set => SetAndNotify(ref isHighSpeedOptionSelected, value);
        }

        private bool isNormalSpeedOptionEnabled = false;
        public bool IsNormalSpeedOptionEnabled
        {
            get => isNormalSpeedOptionEnabled;
            set => SetAndNotify(ref isNormalSpeedOptionEnabled, value);
        }

        private bool isHighSpeedOptionEnabled = false;
        public bool IsHighSpeedOptionEnabled
        {
            get => isHighSpeedOptionEnabled;
            set => SetAndNotify(ref isHighSpeedOptionEnabled, value);
        }

        /// <summary>
        /// Set by the controller only in load-content mode, true when a plugin with content
        /// retrieving modes was found.
        /// </summary>
        private bool isContentRetrievingModes = false;
        public bool IsContentRetrievingModes
        {
            get => isContentRetrievingModes;
            set => SetAndNotify(ref isContentRetrievingModes, value);
        }
    }
}
