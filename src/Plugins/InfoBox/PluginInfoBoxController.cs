/*
 * Drives the plugin variant of the info box in two modes: recording options for a local-player
 * plugin, and content loading with recording options for other plugins. Loading picks the
 * local-player plugin or a plugin with content retrieving modes and derives the do-not-show-again
 * state. NeedToShowInfoBox sets mode and source type, then the refresh asks one chosen plugin for
 * its info-box settings as JSON for a high-speed flag and capture method id. It maps the result
 * onto warnings, visibility, enabled options and critical-setting text. ChangeRecordingOption
 * repeats the refresh for the user's selection, and ApplySelectedSettings writes the
 * do-not-show-again choice to every plugin.
 */
using ManagedInterfaces;
using BelsaTra.Utils;
using System.Collections.Generic;
using System.Linq;
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Plugins.InfoBox
{
    public class PluginInfoBoxController : InfoBoxController
    {
        public List<IPluginManaged> Plugins { get; private set; }
        /// <summary>
        /// Set only in load-content mode, to the first plugin reporting content retrieving modes.
        /// </summary>
        public IPluginManaged RecordingModesPlugin { get; private set; }

        private PluginInfoBoxSettings pluginInfoBox = null;
        public PluginInfoBoxSettings PluginInfoBox
        {
            get => pluginInfoBox;
            set => SetAndNotify(ref pluginInfoBox, value);
        }

        private PluginInfoBoxOptions pluginInfoBoxOptions = null;
        public PluginInfoBoxOptions PluginInfoBoxOptions
        {
            get => pluginInfoBoxOptions;
            set => SetAndNotify(ref pluginInfoBoxOptions, value);
        }

        private bool isMultiPluginSelection = false;
        public bool IsMultiPluginSelection
        {
            get => isMultiPluginSelection;
            private set => SetAndNotify(ref isMultiPluginSelection, value);
        }

        public PluginInfoBoxCommands Commands { get; }

        /// <summary>
        /// Set only in recording-options mode, to the first local-player plugin. It stays null when
        /// that plugin is not an ILocalPlayerPluginManaged.
        /// </summary>
        private ILocalPlayerPluginManaged localPlayerPlugin = null;
        /// <summary>
        /// Caches the localized high-speed label after its first lookup.
        /// </summary>
        private string highSpeedCriticalSetting = string.Empty;

        public PluginInfoBoxController(InfoBoxInputSettings settings) : base(settings)
        {
            Plugins = settings.Plugins;
            IsAudio = true;

            LoadInfoBox();

            // Options and commands are created only in these two modes and stay null in any other.
            if (Mode == Capture.InfoBoxMode.PluginRecordingOptions || Mode == Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions)
            {
                PluginInfoBoxOptions = new PluginInfoBoxOptions();
                Commands = new PluginInfoBoxCommands(this);
            }
        }

        public override void LoadInfoBox()
        {
            base.LoadInfoBox();

            // True with two or more plugins, which selects the generic title in SetInfoBoxHeader.
            IsMultiPluginSelection = Plugins.Any() && Plugins.Count > 1;

            SetLocalPlayerPlugin(Plugins);
            SetPluginsWithContentRetrievingModes(Plugins);
            SetDoNotShowAgainSettings(Plugins);
            if (Mode == Capture.InfoBoxMode.PluginRecordingOptions)
            {
                SetAgreementText(GUIUtils.GetStringResource("PluginDialogs_Button_Connect"));
            }
            else
            {
                SetAgreementText(string.Empty);
            }
        }
        private void SetLocalPlayerPlugin(List<IPluginManaged> plugins)
        {
            if (Mode == Capture.InfoBoxMode.PluginRecordingOptions)
            {
                localPlayerPlugin = plugins.FirstOrDefault(p => p.HasPluginFunctionality(EnumPluginFunctionality.PluginLocalPlayer)) as ILocalPlayerPluginManaged;
            }
        }
        private void SetPluginsWithContentRetrievingModes(List<IPluginManaged> plugins)
        {
            if (Mode == Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions)
            {
                RecordingModesPlugin = plugins.Where(p => p.HasPluginFunctionality(EnumPluginFunctionality.PluginContentRetrievingModes)).FirstOrDefault();
            }
        }
        private void SetDoNotShowAgainSettings(List<IPluginManaged> plugins)
        {
            switch (Mode)
            {
                case Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions:
                    // Folder plugins are all plugins without local-player functionality. The flag
                    // becomes true only if every one of them always uses saved settings, and it is
                    // left as it was when there are none.
                    List<IPluginManaged> folderPlugins = Plugins.Where(p => !p.HasPluginFunctionality(EnumPluginFunctionality.PluginLocalPlayer)).ToList();
                    if (folderPlugins.Any())
                    {
                        DoNotShowAgain = folderPlugins.All(p => p.AlwaysUseSelectedInfoBoxSettings);
                    }
                    break;
                case Capture.InfoBoxMode.PluginRecordingOptions:
                    // With no local-player plugin this falls back to false.
                    DoNotShowAgain = localPlayerPlugin?.AlwaysUseSelectedInfoBoxSettings ?? false;
                    break;
                default:
                    break;
            }
        }

        private bool GetHighSpeedOption()
        {
            if (localPlayerPlugin == null || Mode != Capture.InfoBoxMode.PluginRecordingOptions)
            {
                return false;
            }

            // High speed means a speed factor above 1; for example 1 gives false and 2 gives true.
            return localPlayerPlugin.RecordingSpeed.Speed > 1;
        }
        private string GetCaptureMethodIdOption()
        {
            if (RecordingModesPlugin == null || Mode != Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions)
            {
                return string.Empty;
            }

            return RecordingModesPlugin.ContentRetrievingModeId;
        }

        public override bool NeedToShowInfoBox(Capture.InfoBoxMode infoBoxMode, Capture.CaptureSessionMethod sessionType)
        {
            // Mode and source type are set first because every helper below branches on Mode.
            Mode = infoBoxMode;
            SourceType = sessionType;

            RefreshInfoBox();
            // Initial selection follows the refresh, so it reads the settings just fetched for the
            // plugin's current speed.
            SetInitialRecordingOptions();

            return IsInfoBoxVisible;
        }
        public override void RefreshInfoBox()
        {
            bool highSpeed = GetHighSpeedOption();
            string methodId = GetCaptureMethodIdOption();

            RefreshPluginInfoBox(highSpeed, methodId);
        }
        public override void SetInfoBoxHeader()
        {
            InfoBoxHeader = IsMultiPluginSelection ?
                GUIUtils.GetStringResource("Capture_InfoBox_DownloadFromWebsites_Title_Text") :
                string.Format(GUIUtils.GetStringResource("Capture_InfoBox_ConnectPlugin_Title_Text"), SourceName);
        }
        public override void SetInfoBoxDescription()
        {
            string description = string.Empty;

            switch (Mode)
            {
                case Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions:
                    description = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_LoadFromSource_Description_Format"), SourceName);
                    break;
                case Capture.InfoBoxMode.PluginRecordingOptions:
                    description = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_ConnectPlugin_Description_Format"), SourceName);
                    break;
            }

            InfoBoxDescription = description;
        }
        public void RefreshPluginInfoBox(bool highSpeed, string captureMethodId)
        {
            // A null result leaves the options and warnings untouched, but the base refresh below
            // still runs.
            PluginInfoBox = GetSettingsForPlugin(highSpeed, captureMethodId);

            if (IsInfoBoxFilled())
            {
                EnablePossibleRecordingOptions();
                FillActiveCriticalSettings(highSpeed);

                base.ActualWarningSections = PluginInfoBox.WarningSections;
                base.IsInfoBoxVisible = PluginInfoBox.ShowWarningPanel;
            }

            base.RefreshInfoBox();
        }
        private PluginInfoBoxSettings GetSettingsForPlugin(bool highSpeed, string captureMethodId)
        {
            IPluginManaged plugin = null;
            if (Mode == Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions)
            {
                // Returns null, leaving the box unfilled, when every plugin is a local player, and
                // so also for an empty list.
                if (Plugins.All(p => p.HasPluginFunctionality(EnumPluginFunctionality.PluginLocalPlayer)))
                {
                    return null;
                }

                // Chooses by priority: a plugin with content retrieving modes, then one whose name
                // contains "youtube" in any case, then the first non-local-player plugin.
                plugin = Plugins.Where(p => p.HasPluginFunctionality(EnumPluginFunctionality.PluginContentRetrievingModes))
                    .FirstOrDefault() ?? Plugins.FirstOrDefault(p => p.PluginName.ToLower().Contains("youtube")) ??
                    Plugins.FirstOrDefault(p => !p.HasPluginFunctionality(EnumPluginFunctionality.PluginLocalPlayer));
            }
            else if (Mode == Capture.InfoBoxMode.PluginRecordingOptions)
            {
                // The first plugin is taken regardless of its functionality.
                plugin = Plugins.First();
            }

            PluginInfoBoxSettings pluginInfoBox = new PluginInfoBoxSettings();
            string infoBoxString = plugin.GetInfoboxSettings(highSpeed, captureMethodId);
            // Empty text keeps the default settings, and a parse failure or null result is
            // replaced by defaults, so a plugin that was found always yields a non-null object.
            if (!string.IsNullOrEmpty(infoBoxString))
            {
                try
                {
                    pluginInfoBox = fastJSON.JSON.Instance.ToObject<PluginInfoBoxSettings>(infoBoxString);
                }
                catch
                { }
                finally
                {
                    if (pluginInfoBox == null)
                    {
                        pluginInfoBox = new PluginInfoBoxSettings();
                    }
                }
            }

            return pluginInfoBox;
        }

        private void EnablePossibleRecordingOptions()
        {
            if (IsInfoBoxFilled())
            {
                switch (Mode)
                {
                    case Capture.InfoBoxMode.PluginRecordingOptions:
                        PluginInfoBoxOptions.IsNormalSpeedOptionEnabled = PluginInfoBox.ShowNormalSpeedOption;
                        PluginInfoBoxOptions.IsHighSpeedOptionEnabled = PluginInfoBox.ShowHighSpeedOption;
                        break;
                    case Capture.InfoBoxMode.PluginLoadContentAndRecordingOptions:
                        PluginInfoBoxOptions.IsContentRetrievingModes = RecordingModesPlugin != null;
                        break;
                    default:
                        break;
                }

                // True when any option exists; for example, load-content mode with a modes plugin
                // gives true even if both speed flags are false.
                IsOptionsSectionPossible = PluginInfoBox.ShowNormalSpeedOption ||
                    PluginInfoBox.ShowHighSpeedOption ||
                    PluginInfoBoxOptions.IsContentRetrievingModes;
            }
        }
        private void SetInitialRecordingOptions()
        {
            if (IsInfoBoxFilled() && Mode == Capture.InfoBoxMode.PluginRecordingOptions)
            {
                bool highSpeed = GetHighSpeedOption();

                // An option is selected only if the plugin shows it, so high speed on a plugin
                // that hides that option leaves neither selected.
                PluginInfoBoxOptions.IsNormalSpeedOptionSelected = !highSpeed && PluginInfoBox.ShowNormalSpeedOption;
                PluginInfoBoxOptions.IsHighSpeedOptionSelected = highSpeed && PluginInfoBox.ShowHighSpeedOption;
            }
        }
        public void ChangeRecordingOption()
        {
            if (IsInfoBoxFilled())
            {
                // Uses the user's selected speed, not the plugin's current speed as the initial
                // refresh does.
                bool highSpeed = PluginInfoBoxOptions.IsHighSpeedOptionSelected;
                string methodId = GetCaptureMethodIdOption();
                RefreshPluginInfoBox(highSpeed, methodId);

                EnablePossibleRecordingOptions();
            }
        }
        public void SetChangedRecordingOptions()
        {
            if (IsInfoBoxFilled())
            {
                // The choice is written to every plugin, including ones not used to build the
                // settings.
                Plugins.ForEach(p =>
                {
                    p.AlwaysUseSelectedInfoBoxSettings = DoNotShowAgain;
                });
            }
        }

        private void FillActiveCriticalSettings(bool highSpeed)
        {
            List<string> activeCriticalSettings = new List<string>();

            if (highSpeed)
            {
                // The resource string is looked up once and then reused from the field.
                highSpeedCriticalSetting = string.IsNullOrEmpty(highSpeedCriticalSetting) ?
                    GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_HighSpeed_Text") :
                    highSpeedCriticalSetting;
                // The label is quoted and entries are joined with ", "; without high speed the
                // result is an empty string.
                activeCriticalSettings.Add("\"" + highSpeedCriticalSetting + "\"");
            }

            this.ActiveCriticalSettings = string.Join(", ", activeCriticalSettings);
        }

        public override void ApplySelectedSettings()
        {
            // The base applies its settings before the plugins receive the do-not-show-again flag.
            base.ApplySelectedSettings();
            SetChangedRecordingOptions();
        }
        public override bool IsInfoBoxFilled()
        {
            // "Filled" means plugin settings were obtained; every option method checks this first.
            return PluginInfoBox != null;
        }
    }
}
