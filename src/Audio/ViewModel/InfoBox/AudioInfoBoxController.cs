/*
 * Drives the audio capture info box: it picks the box's mode and texts, pulls per-site stored
 * hints through AudioSettingsManager, and asks InfoBoxSettingsExtractor for the warning and option
 * layout that matches three critical settings (remote control, high speed, tags from streaming
 * service). It then mirrors that layout into AudioInfoBoxOptions for the view. NeedToShowInfoBox
 * and NeedToShowInfoBoxForChangedSettings set Mode first and then refresh, and option setup does
 * nothing until the refreshed AudioInfoBox is non-null. A changed selection goes back through
 * ChangeRecordingOption, which recomputes the critical settings and refreshes again.
 * ApplySelectedSettings writes the chosen options and DoNotShowAgain into the site settings and
 * saves them.
 */
using TormeraComponents;
using Capture;
using ManagedInterfaces;
using ZenroRa.Audio.Model.InfoBox;
using ZenroRa.Audio.ViewModel.RecordingSession;
using ZenroRa.Shared.InfoBox;
using BelsaTra.Utils;
using System.Collections.Generic;

namespace ZenroRa.Audio.ViewModel.InfoBox
{
    public class AudioInfoBoxController : InfoBoxController
    {
        /// <summary>
        /// Layout returned by InfoBoxSettingsExtractor for the current critical settings; null
        /// means the box is not filled and most methods below do nothing.
        /// </summary>
        private AudioInfoBoxSettings audioInfoBox;
        public AudioInfoBoxSettings AudioInfoBox { get { return audioInfoBox; } set { SetAndNotify(ref audioInfoBox, value); } }

        /// <summary>
        /// Created only in the three capture modes, so it stays null in other modes; the methods
        /// that dereference it check those modes or run only after a refresh in them.
        /// </summary>
        private AudioInfoBoxOptions audioInfoBoxOptions;
        public AudioInfoBoxOptions AudioInfoBoxOptions { get { return audioInfoBoxOptions; } set { SetAndNotify(ref audioInfoBoxOptions, value); } }

        public AudioSiteHintsSettingsManager AudioSettingsManager { get; }

        public AudioInfoBoxCommands Commands { get; }

        /// <summary>
        /// Lazily loaded display labels for FillActiveCriticalSettings; an empty value means the
        /// resource has not been fetched yet.
        /// </summary>
        private string remoteControlCriticalSetting = string.Empty;
        private string highSpeedCriticalSetting = string.Empty;
        private string tagsFromStreamingServiceCriticalSetting = string.Empty;

        public AudioInfoBoxController(InfoBoxInputSettings settings) : base(settings)
        {
            // AudioSettingsManager must be set before LoadInfoBox, because UnpackSiteHintSettings
            // reads it during that call.
            IsAudio = true;
            AudioSettingsManager = settings.AudioSettingsManager;
            LoadInfoBox();

            // In preview and start-up modes no options object or commands are built, so Commands
            // is null there.
            if (Mode == InfoBoxMode.Capture || Mode == InfoBoxMode.ChangeOngoingCapture || Mode == InfoBoxMode.ChangeOngoingQueueCapture)
            {
                AudioInfoBoxOptions = new AudioInfoBoxOptions();
                Commands = new AudioInfoBoxCommands(this);
            }
        }

        /// <summary>
        /// Sets the agreement button text by mode: the record label for Capture and ChangeStartUp,
        /// the OK label for ongoing changes and previews, and empty text for any other mode.
        /// </summary>
        public override void LoadInfoBox()
        {
            base.LoadInfoBox();
            UnpackSiteHintSettings();

            switch (Mode)
            {
                case InfoBoxMode.Capture:
                case InfoBoxMode.ChangeStartUp:
                    SetAgreementText(GUIUtils.GetStringResource("CaptureSession_Action_Record"));
                    break;
                case InfoBoxMode.ChangeOngoingCapture:
                case InfoBoxMode.ChangeOngoingQueueCapture:
                case InfoBoxMode.PreviewInstructions:
                case InfoBoxMode.PreviewProtection:
                    SetAgreementText(GUIUtils.GetStringResource("CaptureSession_Action_Ok"));
                    break;
                default:
                    SetAgreementText(string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Copies the site's stored DoNotShowAgain flag; if the manager or the extracted settings
        /// are null, the current value is kept.
        /// </summary>
        private void UnpackSiteHintSettings()
        {
            var siteHintSettings = AudioSettingsManager?.ExtractSettings(SourceName, true);
            if (siteHintSettings != null)
            {
                DoNotShowAgain = siteHintSettings.InfoBoxSettings.DoNotShowAgain;
            }
        }

        /// <summary>
        /// Mode and SourceType are set first because the refresh, the option setup and the header
        /// all branch on them.
        /// </summary>
        public override bool NeedToShowInfoBox(InfoBoxMode infoBoxMode, CaptureSessionMethod sessionType)
        {
            Mode = infoBoxMode;
            SourceType = sessionType;

            // ChangeOngoingCapture always refreshes. Otherwise a site marked DoNotShowAgain skips
            // the refresh, and the returned visibility is whatever IsInfoBoxVisible already held.
            if (Mode == InfoBoxMode.ChangeOngoingCapture
                || !DoNotShowAgain //case when specific site doesn't have DoNotShowAgain flag
               )
            {
                RefreshInfoBox();
                // Runs after the refresh because it needs the new AudioInfoBox and its Show flags.
                SetInitialRecordingOptions();
            }

            return IsInfoBoxVisible;
        }

        /// <summary>
        /// Used when the critical settings change during queue capture. The caller passes the three
        /// flags directly, and in this mode the options section is turned off and no initial
        /// selection is made.
        /// </summary>
        public bool NeedToShowInfoBoxForChangedSettings(bool remoteControl, bool highSpeed, bool tagsFromStreamingService)
        {
            Mode = InfoBoxMode.ChangeOngoingQueueCapture;
            RefreshAudioInfoBox(remoteControl, highSpeed, tagsFromStreamingService);
            return IsInfoBoxVisible;
        }

        /// <summary>
        /// Derives the three critical flags from stored site settings in the capture modes and
        /// leaves them false in any other mode. Example: stored mode DragAndDrop,
        /// IsNormalRecordingSpeed false, tags on, not a direct link, gives (true, true, true).
        /// </summary>
        public override void RefreshInfoBox()
        {
            var selectedRecordingOption = false;
            var isHighspeed = false;
            var tagsFromStreamingService = false;

            if (Mode == InfoBoxMode.Capture || Mode == InfoBoxMode.ChangeOngoingCapture || Mode == InfoBoxMode.ChangeOngoingQueueCapture)
            {
                var siteHintSettings = AudioSettingsManager?.ExtractSettings(SourceName, false);
                // Drag and drop only counts as remote control when the download is not a direct
                // link.
                selectedRecordingOption = siteHintSettings.RecordingMode == RecordingModeType.DragAndDrop && !DirectLinkDownload;
                isHighspeed = !siteHintSettings.IsNormalRecordingSpeed;
                tagsFromStreamingService = siteHintSettings.IsTagsFromStreamingService;
            }

            RefreshAudioInfoBox(selectedRecordingOption, isHighspeed, tagsFromStreamingService);
        }

        /// <summary>
        /// Queue capture gets a fixed settings-changed title. Otherwise the title depends on
        /// SourceType and is formatted with SourceName, and any other source type leaves the header
        /// empty.
        /// </summary>
        public override void SetInfoBoxHeader()
        {
            string header = string.Empty;

            if (Mode == InfoBoxMode.ChangeOngoingQueueCapture)
            {
                header = GUIUtils.GetStringResource("Capture_InfoBox_SettingsChanged_Title_Text");
            }
            else
            {
                switch (SourceType)
                {
                    case CaptureSessionMethod.LinkDownload:
                        header = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_DownloadFromSource_Title_Text"), SourceName);
                        break;
                    case CaptureSessionMethod.StreamCapture:
                    case CaptureSessionMethod.InternalBrowserCapture:
                        header = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_RecordSource_Title_Text"), SourceName);
                        break;
                    default:
                        break;
                }
            }

            InfoBoxHeader = header;
        }

        /// <summary>
        /// Builds the critical settings, fetches the matching layout for SiteSourceKey, and, when
        /// one comes back, updates options, the critical-settings text, warnings and visibility.
        /// base.RefreshInfoBox runs even when the layout is null.
        /// </summary>
        public void RefreshAudioInfoBox(bool remoteControl, bool highSpeed, bool tagsFromStreamingService)
        {
            var criticalSettings = new AudioRecordingSettings
            {
                RemoteControl = remoteControl,
                HighSpeed = highSpeed,
                TagsFromStreamingService = tagsFromStreamingService
            };

            AudioInfoBox = InfoBoxSettingsExtractor.GetSettingsForAudio(SiteSourceKey, criticalSettings);

            if (IsInfoBoxFilled())
            {
                EnablePossibleRecordingOptions();
                FillActiveCriticalSettings(remoteControl, highSpeed, tagsFromStreamingService);
                ActualWarningSections = AudioInfoBox.WarningSections;
                IsInfoBoxVisible = AudioInfoBox.ShowWarningPanel;
            }
            base.RefreshInfoBox();
        }

        /// <summary>
        /// Outside Capture and ChangeOngoingCapture, or with no layout, the options section is
        /// switched off.
        /// </summary>
        private void EnablePossibleRecordingOptions()
        {
            // first we compare recording options that site has with those who are possible in current config
            // and make appropriate session options enabled/disabled
            if (IsInfoBoxFilled() && (Mode == InfoBoxMode.Capture || Mode == InfoBoxMode.ChangeOngoingCapture))
            {
                // For direct links, only the two direct-link options are enabled, and the options
                // section is always possible here because DirectLinkDownload is true in this
                // branch.
                if (DirectLinkDownload)
                {
                    AudioInfoBoxOptions.IsRecordWhilePlayingOptionEnabled = true;
                    AudioInfoBoxOptions.IsLoadViaDragAndDropOptionEnabled = true;
                    IsOptionsSectionPossible = DirectLinkDownload;
                    return;
                }

                AudioInfoBoxOptions.IsBackgroundRecordingOptionEnabled = AudioInfoBox.ShowBackgroundRecordingOption;
                AudioInfoBoxOptions.IsDragAndDropOptionEnabled = AudioInfoBox.ShowDragAndDropOption;
                AudioInfoBoxOptions.IsNormalSpeedOptionEnabled = AudioInfoBox.ShowNormalSpeedOption;
                AudioInfoBoxOptions.IsHighSpeedOptionEnabled = AudioInfoBox.ShowHighSpeedOption;
                AudioInfoBoxOptions.IsTaggingByTormeraEnabled = AudioInfoBox.ShowTaggingByTormeraOption;
                AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceEnabled = AudioInfoBox.ShowTaggingByOriginalStreamingServiceOption;

                // The section is offered when the layout shows at least one of the six options.
                IsOptionsSectionPossible = AudioInfoBox.ShowBackgroundRecordingOption || AudioInfoBox.ShowDragAndDropOption
                    || AudioInfoBox.ShowNormalSpeedOption || AudioInfoBox.ShowHighSpeedOption
                    || AudioInfoBox.ShowTaggingByTormeraOption || AudioInfoBox.ShowTaggingByOriginalStreamingServiceOption;
            }
            else
            {
                IsOptionsSectionPossible = false;
            }
        }

        /// <summary>
        /// Seeds the Selected flags from stored site settings, in the same two modes as
        /// EnablePossibleRecordingOptions; a flag is selected only when its option is shown.
        /// </summary>
        private void SetInitialRecordingOptions()
        {
            if (IsInfoBoxFilled() && (Mode == InfoBoxMode.Capture || Mode == InfoBoxMode.ChangeOngoingCapture))
            {
                var settings = AudioSettingsManager?.ExtractSettings(SourceName, false);

                if (DirectLinkDownload)
                {
                    // Stored modes other than RecordAll and DragAndDrop select neither direct-link
                    // option.
                    switch (settings.RecordingMode)
                    {
                        case RecordingModeType.RecordAll:
                            AudioInfoBoxOptions.IsRecordWhilePlayingOptionSelected = true;
                            break;
                        case RecordingModeType.DragAndDrop:
                            AudioInfoBoxOptions.IsLoadViaDragAndDropOptionSelected = true;
                            break;
                    }
                    return;
                }

                // workaround for proper selection
                if (!AudioInfoBox.ShowBackgroundRecordingOption && !AudioInfoBox.ShowDragAndDropOption)
                {
                    settings.RecordingMode = RecordingModeType.DragAndDrop;
                    AudioInfoBoxOptions.IsBackgroundRecordingOptionSelected = true;
                }
                else
                {
                    // If the stored mode is neither RecordAll nor DragAndDrop, or the matching
                    // option is hidden, neither recording flag is selected.
                    AudioInfoBoxOptions.IsBackgroundRecordingOptionSelected = settings.RecordingMode == RecordingModeType.RecordAll && AudioInfoBox.ShowBackgroundRecordingOption;
                    AudioInfoBoxOptions.IsDragAndDropOptionSelected = settings.RecordingMode == RecordingModeType.DragAndDrop && AudioInfoBox.ShowDragAndDropOption;
                }

                // high-speed records are not allowed for regular users
                if (!TormeraKernelBase.FeaturesValidator.isFeatureAllowed(EnumTormeraFeatures.HighSpeedRecording, false) || (!AudioInfoBox.ShowNormalSpeedOption && !AudioInfoBox.ShowHighSpeedOption))
                {
                    settings.IsNormalRecordingSpeed = true;
                    AudioInfoBoxOptions.IsNormalSpeedOptionSelected = true;
                }
                else
                {
                    AudioInfoBoxOptions.IsNormalSpeedOptionSelected = settings.IsNormalRecordingSpeed && AudioInfoBox.ShowNormalSpeedOption;
                    AudioInfoBoxOptions.IsHighSpeedOptionSelected = !settings.IsNormalRecordingSpeed && AudioInfoBox.ShowHighSpeedOption;
                }

                // With no tagging option shown, tagging falls back to Tormera tags.
                if (!AudioInfoBox.ShowTaggingByTormeraOption && !AudioInfoBox.ShowTaggingByOriginalStreamingServiceOption)
                {
                    settings.IsTagsFromStreamingService = false;
                    AudioInfoBoxOptions.IsTaggingByTormeraSelected = true;
                }
                else
                {
                    // A tagging flag is selected only if its option is shown, so a stored choice
                    // whose option is hidden selects nothing.
                    AudioInfoBoxOptions.IsTaggingByTormeraSelected = !settings.IsTagsFromStreamingService && AudioInfoBox.ShowTaggingByTormeraOption;
                    AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceSelected = settings.IsTagsFromStreamingService && AudioInfoBox.ShowTaggingByOriginalStreamingServiceOption;
                }
            }
        }

        /// <summary>
        /// Called after the user changes a choice. It recomputes the three critical flags from the
        /// current selection so the warnings match it.
        /// </summary>
        public void ChangeRecordingOption()
        {
            if (IsInfoBoxFilled())
            {
                // critical settings all needs to be updated
                var remoteControl = AudioInfoBoxOptions.IsDragAndDropOptionSelected && !DirectLinkDownload;
                var highSpeed = AudioInfoBoxOptions.IsHighSpeedOptionSelected;
                var tagsFromStreamingService = AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceSelected;

                RefreshAudioInfoBox(remoteControl, highSpeed, tagsFromStreamingService);

                // If the refresh returned no layout, the refresh skipped this step, and this call
                // then turns the options section off.
                EnablePossibleRecordingOptions();
            }

        }

        /// <summary>
        /// Writes the user's choices and DoNotShowAgain into the site settings without saving them;
        /// ApplySelectedSettings does the save.
        /// </summary>
        public void SetChangedRecordingOptions()
        {
            if (IsInfoBoxFilled())
            {
                var siteHintSettings = AudioSettingsManager?.ExtractSettings(SourceName, false);
                siteHintSettings.InfoBoxSettings.DoNotShowAgain = DoNotShowAgain;

                if (DirectLinkDownload)
                {
                    if (AudioInfoBoxOptions.IsRecordWhilePlayingOptionSelected)
                    {
                        siteHintSettings.RecordingMode = RecordingModeType.RecordAll;
                    }
                    else if (AudioInfoBoxOptions.IsLoadViaDragAndDropOptionSelected)
                    {
                        siteHintSettings.RecordingMode = RecordingModeType.DragAndDrop;
                    }
                    return;
                }

                // With no recording option shown, RecordAll is stored; otherwise an unselected
                // background flag means DragAndDrop.
                if (!AudioInfoBox.ShowBackgroundRecordingOption && !AudioInfoBox.ShowDragAndDropOption)
                {
                    siteHintSettings.RecordingMode = RecordingModeType.RecordAll;
                }
                else
                {
                    siteHintSettings.RecordingMode = AudioInfoBoxOptions.IsBackgroundRecordingOptionSelected ? RecordingModeType.RecordAll : RecordingModeType.DragAndDrop;
                }

                // With no speed option shown, normal speed is stored; otherwise an unselected
                // normal flag means high speed.
                if (!AudioInfoBox.ShowNormalSpeedOption && !AudioInfoBox.ShowHighSpeedOption)
                {
                    siteHintSettings.IsNormalRecordingSpeed = true;
                }
                else
                {
                    siteHintSettings.IsNormalRecordingSpeed = AudioInfoBoxOptions.IsNormalSpeedOptionSelected;
                }

                if (!AudioInfoBox.ShowTaggingByTormeraOption && !AudioInfoBox.ShowTaggingByOriginalStreamingServiceOption)
                {
                    siteHintSettings.IsTagsFromStreamingService = false;
                }
                else
                {
                    siteHintSettings.IsTagsFromStreamingService = AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceSelected;
                }
            }
        }

        /// <summary>
        /// Builds a comma-separated list of quoted labels for the active flags, in the fixed order
        /// remote control, high speed, tags. Example: remote control and tags on give two quoted
        /// labels joined by ", ", and no active flag gives an empty string.
        /// </summary>
        private void FillActiveCriticalSettings(bool remoteControl, bool highSpeed, bool tagsFromStreamingService)
        {
            var criticalSettingsList = new List<string>();

            if (remoteControl)
            {
                // Each label is fetched from resources the first time it is needed and reused from
                // the field after that.
                remoteControlCriticalSetting = string.IsNullOrEmpty(remoteControlCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_RemoteControl_Text") : remoteControlCriticalSetting;
                criticalSettingsList.Add($"\"{remoteControlCriticalSetting}\"");
            }

            if (highSpeed)
            {
                highSpeedCriticalSetting = string.IsNullOrEmpty(highSpeedCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_HighSpeed_Text") : highSpeedCriticalSetting;
                criticalSettingsList.Add($"\"{highSpeedCriticalSetting}\"");
            }

            if (tagsFromStreamingService)
            {
                tagsFromStreamingServiceCriticalSetting = string.IsNullOrEmpty(tagsFromStreamingServiceCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_TagsFromStreamingService_Text") : tagsFromStreamingServiceCriticalSetting;
                criticalSettingsList.Add($"\"{tagsFromStreamingServiceCriticalSetting}\"");
            }

            ActiveCriticalSettings = string.Join(", ", criticalSettingsList);
        }

        /// <summary>
        /// Runs base handling first, then, in the three capture modes, stores the choices and saves
        /// the settings that ExtractSettings returns for SourceName.
        /// </summary>
        public override void ApplySelectedSettings()
        {
            base.ApplySelectedSettings();

            if (Mode == InfoBoxMode.Capture || Mode == InfoBoxMode.ChangeOngoingCapture || Mode == InfoBoxMode.ChangeOngoingQueueCapture)
            {
                SetChangedRecordingOptions();
                var siteHintSettings = AudioSettingsManager?.ExtractSettings(SourceName, false);
                AudioSettingsManager.SaveSettings(siteHintSettings, true);
            }
        }

        /// <summary>
        /// True once a refresh has produced a layout; the option methods use this as their guard.
        /// </summary>
        public override bool IsInfoBoxFilled()
        {
            return AudioInfoBox != null;
        }
    }
}
