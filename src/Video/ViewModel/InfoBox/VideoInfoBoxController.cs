/*
 * Video info box controller that reads per-site hint settings, asks InfoBoxSettingsExtractor for
 * the box content and turns both into visibility, warning sections, critical-setting text and
 * recording-mode options. The constructor loads the settings and normalizes them for direct link
 * downloads. NeedToShowInfoBox then refreshes the content unless the box is suppressed, and
 * ApplySelectedSettings writes the suppression flags and chosen mode back and saves. Those writes
 * edit the object ExtractSettings returns, and a later ExtractSettings call supplies the object
 * that is saved, so they reach storage only when both calls return the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using TormeraComponents;
using ZenroRa.Shared;
using ZenroRa.Shared.InfoBox;
using ZenroRa.Shared.SiteHintSettings;
using ZenroRa.Video.Model.InfoBox;
using ZenroRa.Video.ViewModel.RecordingSession;
using Capture;
using log4net;
using ManagedInterfaces;
using BelsaTra.Utils;

namespace ZenroRa.Video.ViewModel.InfoBox
{
  public class VideoInfoBoxController : InfoBoxController
  {
    /// <summary>
    /// The three label fields cache localized critical-setting names, loaded on first use and
    /// reused afterwards.
    /// </summary>
    private VideoInfoBoxSettings videoInfoBox;
    private VideoInfoBoxOptions videoInfoBoxOptions;
    private string forceFullHDCriticalSetting = string.Empty;
    private string highSpeedCriticalSetting = string.Empty;
    private string enable6chAudioCriticalSetting = string.Empty;

    public VideoSiteHintsSettingsManager VideoSettingsManager { get; }

    public VideoInfoBoxSettings VideoInfoBox
    {
      get => this.videoInfoBox;
      set => this.SetAndNotify<VideoInfoBoxSettings>(ref this.videoInfoBox, value, nameof (VideoInfoBox));
    }

    public VideoInfoBoxOptions VideoInfoBoxOptions
    {
      get => this.videoInfoBoxOptions;
      set => this.SetAndNotify<VideoInfoBoxOptions>(ref this.videoInfoBoxOptions, value, nameof (VideoInfoBoxOptions));
    }

    public VideoInfoBoxCommands Commands { get; }

    /// <summary>
    /// Settings are unpacked before the options exist, which is why nothing in LoadInfoBox or
    /// UnpackSiteHintSettings touches VideoInfoBoxOptions.
    /// </summary>
    public VideoInfoBoxController(InfoBoxInputSettings settings)
      : base(settings)
    {
      this.IsAudio = false;
      this.VideoSettingsManager = settings.VideoSettingsManager;
      this.LoadInfoBox();
      // Options and commands are created here only for modes that can show recording choices;
      // NeedToShowInfoBox creates the options for a box built in another mode.
      if (this.Mode != InfoBoxMode.QuestionWithCheckbox && this.Mode != InfoBoxMode.RecordingInfo && this.Mode != InfoBoxMode.RecordingModeSettingsChangedInfo)
        return;
      this.VideoInfoBoxOptions = new VideoInfoBoxOptions();
      this.Commands = new VideoInfoBoxCommands(this);
    }

    /// <summary>
    /// Agreement button text by mode: Next for QuestionWithCheckbox, Record for Confirmation, Ok
    /// for the four info modes, and empty for any other.
    /// </summary>
    public override void LoadInfoBox()
    {
      base.LoadInfoBox();
      this.UnpackSiteHintSettings();
      switch (this.Mode)
      {
        case InfoBoxMode.QuestionWithCheckbox:
          this.SetAgreementText(GUIUtils.GetStringResource("CaptureSession_Action_Next"));
          break;
        case InfoBoxMode.Confirmation:
          this.SetAgreementText(GUIUtils.GetStringResource("CaptureSession_Action_Record"));
          break;
        case InfoBoxMode.RecordingInfo:
        case InfoBoxMode.RecordingModeSettingsChangedInfo:
        case InfoBoxMode.QualitySettingsChangedInfo:
        case InfoBoxMode.RecordingSessionInfo:
          this.SetAgreementText(GUIUtils.GetStringResource("CaptureSession_Action_Ok"));
          break;
        default:
          this.SetAgreementText(string.Empty);
          break;
      }
    }

    private void UnpackSiteHintSettings()
    {
      // Unlike the other lookups this passes true; with no manager or no stored settings nothing
      // is unpacked and DoNotShowAgain keeps its current value.
      VideoSiteHintSettings siteHintsSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, true);
      if (siteHintsSettings == null)
        return;
      this.ApplyDoNotShowAgainState();
      // Only direct link downloads normalize the stored settings; the save below runs only when
      // something was actually changed.
      if (!this.DirectLinkDownload)
        return;
      bool changed = false;
      // Browse and load needs the internal recorder, so without it the stored choice falls back to
      // RecordAll.
      if (siteHintsSettings.RecordingMode == RecordingModeType.BrowseAndLoad && !this.SessionInfo.IsInternalRecordingSupported)
      {
        siteHintsSettings.RecordingMode = RecordingModeType.RecordAll;
        changed = true;
      }
      // For example, a stored high-speed flag with the others off still clears all three, so a
      // direct link download's stored settings end with every critical option off.
      if (siteHintsSettings.IsRunningWithForcedFullHDEnabled || siteHintsSettings.IsHighRecordingSpeedEnabled || siteHintsSettings.IsRecordingSurroundSoundEnabled)
      {
        siteHintsSettings.IsRunningWithForcedFullHDEnabled = false;
        siteHintsSettings.IsHighRecordingSpeedEnabled = false;
        siteHintsSettings.IsRecordingSurroundSoundEnabled = false;
        changed = true;
      }
      if (!changed)
        return;
      this.VideoSettingsManager.SaveSettings(siteHintsSettings, false);
    }

    /// <summary>
    /// A suppressed box is skipped except in RecordingInfo mode; when it is skipped, the returned
    /// IsInfoBoxVisible is whatever an earlier refresh left. For example, DoNotShowAgain true with
    /// mode Confirmation returns the old value without reading settings.
    /// </summary>
    public override bool NeedToShowInfoBox(InfoBoxMode infoBoxMode, CaptureSessionMethod sessionType)
    {
      this.Mode = infoBoxMode;
      this.SourceType = sessionType;
      // A box built for a mode without recording choices gets its options when a later mode needs
      // them.
      this.VideoInfoBoxOptions = this.VideoInfoBoxOptions ?? new VideoInfoBoxOptions();
      if (this.Mode == InfoBoxMode.RecordingInfo || !this.DoNotShowAgain)
      {
        this.RefreshInfoBox();
        this.SetInitialRecordingOptions();
      }
      return this.IsInfoBoxVisible;
    }

    public override void RefreshInfoBox()
    {
      bool forceFullHD = false;
      bool highSpeed = false;
      bool enable6chAudio = false;
      // Only the three modes that can show recording choices read the stored critical flags; every
      // other mode refreshes as if all three were off.
      if (this.Mode == InfoBoxMode.QuestionWithCheckbox || this.Mode == InfoBoxMode.RecordingInfo || this.Mode == InfoBoxMode.RecordingModeSettingsChangedInfo)
      {
        VideoSiteHintSettings siteHintsSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, false);
        forceFullHD = siteHintsSettings.IsRunningWithForcedFullHDEnabled;
        highSpeed = siteHintsSettings.IsHighRecordingSpeedEnabled;
        enable6chAudio = siteHintsSettings.IsRecordingSurroundSoundEnabled;
      }
      this.RefreshVideoInfoBox(forceFullHD, highSpeed, enable6chAudio);
    }

    /// <summary>
    /// Other modes use a source title formatted with SourceName for link downloading or video
    /// recording, and an empty header for any other session method.
    /// </summary>
    public override void SetInfoBoxHeader()
    {
      string str = string.Empty;
      switch (this.Mode)
      {
        case InfoBoxMode.RecordingModeSettingsChangedInfo:
          str = GUIUtils.GetStringResource("Capture_InfoBox_SettingsChanged_Title_Text");
          break;
        default:
          if (this.SourceType == CaptureSessionMethod.LinkDownloading)
          {
            str = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_DownloadFromSource_Title_Text"), (object) this.SourceName);
            break;
          }
          if (this.SourceType == CaptureSessionMethod.VideoRecording)
          {
            str = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_RecordSource_Title_Text"), (object) this.SourceName);
            break;
          }
          break;
      }
      this.InfoBoxHeader = str;
    }

    public void RefreshVideoInfoBox(bool forceFullHD, bool highSpeed, bool enable6chAudio)
    {
      VideoRecordingSettings recordingSettings = new VideoRecordingSettings()
      {
        ForceFullHD = forceFullHD,
        HighSpeed = highSpeed,
        Enable6chAudio = enable6chAudio
      };
      // When the extractor returns null, the options, critical text, warnings and visibility keep
      // their old values, but the base refresh still runs.
      this.VideoInfoBox = InfoBoxSettingsExtractor.GetSettingsForVideo(this.SiteSourceKey, recordingSettings);
      if (this.IsInfoBoxFilled())
      {
        List<WarningSection> warningSections = this.VideoInfoBox.WarningSections;
        this.EnablePossibleRecordingOptions();
        this.FillActiveCriticalSettings(forceFullHD, highSpeed, enable6chAudio);
        this.ActualWarningSections = warningSections;
        this.IsInfoBoxVisible = this.VideoInfoBox.ShowWarningPanel;
      }
      base.RefreshInfoBox();
    }

    /// <summary>
    /// Enabling only happens for direct link downloads in QuestionWithCheckbox or RecordingInfo; in
    /// other cases flags set by an earlier refresh are left as they were.
    /// </summary>
    private void EnablePossibleRecordingOptions()
    {
      if (!this.IsInfoBoxFilled())
        return;
      if (this.Mode == InfoBoxMode.QuestionWithCheckbox || this.Mode == InfoBoxMode.RecordingInfo)
      {
        if (this.DirectLinkDownload)
        {
          // Browse and load stays disabled when the internal recorder is missing, matching the
          // RecordAll fallback in UnpackSiteHintSettings.
          this.VideoInfoBoxOptions.IsBrowseAndLoadOptionEnabled = this.SessionInfo.IsInternalRecordingSupported;
          this.VideoInfoBoxOptions.IsRecordAllVideosOptionEnabled = true;
          this.VideoInfoBoxOptions.IsSelectVideoToRecordOptionEnabled = true;
          this.VideoInfoBoxOptions.IsDragAndDropOptionEnabled = true;
          // Inside this branch DirectLinkDownload is true, so this always makes the options
          // section possible.
          this.IsOptionsSectionPossible = this.DirectLinkDownload;
        }
      }
    }

    private void SetInitialRecordingOptions()
    {
      if (!this.IsInfoBoxFilled())
        return;
      if (this.Mode == InfoBoxMode.QuestionWithCheckbox || this.Mode == InfoBoxMode.RecordingInfo)
      {
        if (!this.DirectLinkDownload)
          return;
        // With no manager the null-conditional chain yields a null mode, which matches no case.
        // Setting one flag never clears another, so a flag left from an earlier call can remain
        // true.
        switch (this.VideoSettingsManager?.ExtractSettings(this.SourceName, false).RecordingMode)
        {
          case RecordingModeType.DragAndDrop:
            this.VideoInfoBoxOptions.IsDragAndDropOptionSelected = true;
            break;
          case RecordingModeType.BrowseAndLoad:
            this.VideoInfoBoxOptions.IsBrowseAndLoadOptionSelected = true;
            break;
          case RecordingModeType.RecordAll:
            this.VideoInfoBoxOptions.IsRecordAllVideosOptionSelected = true;
            break;
          case RecordingModeType.SelectToRecord:
            this.VideoInfoBoxOptions.IsSelectVideoToRecordOptionSelected = true;
            break;
        }
      }
    }

    public void ChangeRecordingOption()
    {
    }

    private void SetChangedRecordingOptions()
    {
      // Suppression choices are recorded for three modes, but the recording mode only for
      // QuestionWithCheckbox and RecordingInfo.
      if (this.IsInfoBoxFilled() && (this.Mode == InfoBoxMode.QuestionWithCheckbox || this.Mode == InfoBoxMode.RecordingInfo || this.Mode == InfoBoxMode.QualitySettingsChangedInfo))
        this.SaveDoNotShowAgainState();
      if (!this.IsInfoBoxFilled() || this.Mode != InfoBoxMode.QuestionWithCheckbox && this.Mode != InfoBoxMode.RecordingInfo)
        return;
      VideoSiteHintSettings hintSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, false);
      // The first selected flag wins: with RecordAll and DragAndDrop both true the mode becomes
      // RecordAll; with none selected the stored mode is unchanged.
      if (this.VideoInfoBoxOptions.IsBrowseAndLoadOptionSelected)
        hintSettings.RecordingMode = RecordingModeType.BrowseAndLoad;
      else if (this.VideoInfoBoxOptions.IsRecordAllVideosOptionSelected)
        hintSettings.RecordingMode = RecordingModeType.RecordAll;
      else if (this.VideoInfoBoxOptions.IsSelectVideoToRecordOptionSelected)
        hintSettings.RecordingMode = RecordingModeType.SelectToRecord;
      else if (this.VideoInfoBoxOptions.IsDragAndDropOptionSelected)
        hintSettings.RecordingMode = RecordingModeType.DragAndDrop;
    }

    /// <summary>
    /// Builds a comma-separated list of quoted labels in a fixed order: full HD, high speed,
    /// surround sound. With full HD and surround on, the result is those two quoted labels joined
    /// by a comma and a space; with none on, it is an empty string.
    /// </summary>
    private void FillActiveCriticalSettings(bool forceFullHD, bool highSpeed, bool enable6chAudio)
    {
      List<string> stringList = new List<string>();
      if (forceFullHD)
      {
        this.forceFullHDCriticalSetting = string.IsNullOrEmpty(this.forceFullHDCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_ForceFullHD_Text") : this.forceFullHDCriticalSetting;
        stringList.Add("\"" + this.forceFullHDCriticalSetting + "\"");
      }
      if (highSpeed)
      {
        this.highSpeedCriticalSetting = string.IsNullOrEmpty(this.highSpeedCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_HighSpeed_Text") : this.highSpeedCriticalSetting;
        stringList.Add("\"" + this.highSpeedCriticalSetting + "\"");
      }
      if (enable6chAudio)
      {
        this.enable6chAudioCriticalSetting = string.IsNullOrEmpty(this.enable6chAudioCriticalSetting) ? GUIUtils.GetStringResource("Capture_InfoBox_CriticalSettings_RecordSurroundSound_Text") : this.enable6chAudioCriticalSetting;
        stringList.Add("\"" + this.enable6chAudioCriticalSetting + "\"");
      }
      this.ActiveCriticalSettings = string.Join(", ", (IEnumerable<string>) stringList);
    }

    /// <summary>
    /// The base class applies its part first; the three modes that record choices then update the
    /// settings object and save it with true, unlike the save with false in UnpackSiteHintSettings.
    /// </summary>
    public override void ApplySelectedSettings()
    {
      base.ApplySelectedSettings();
      if (this.Mode != InfoBoxMode.QuestionWithCheckbox && this.Mode != InfoBoxMode.RecordingInfo && this.Mode != InfoBoxMode.QualitySettingsChangedInfo)
        return;
      this.SetChangedRecordingOptions();
      VideoSiteHintSettings siteHintsSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, false);
      this.VideoSettingsManager.SaveSettings(siteHintsSettings, true);
    }

    public override bool IsInfoBoxFilled() => this.VideoInfoBox != null;

    /// <summary>
    /// For direct link downloads in QualitySettingsChangedInfo mode, either stored flag suppresses
    /// the box; every other case reads DoNotShowAgain alone. For example, setting only the
    /// copy-paste flag suppresses the quality notice but not RecordingInfo.
    /// </summary>
    private void ApplyDoNotShowAgainState()
    {
      VideoSiteHintSettings siteHintsSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, false);
      if (siteHintsSettings == null)
        return;
      SiteHintInfoBoxSettings hintInfoBoxSettings = siteHintsSettings.InfoBoxSettings;
      if (this.DirectLinkDownload)
        this.DoNotShowAgain = this.Mode != InfoBoxMode.QualitySettingsChangedInfo ? hintInfoBoxSettings.DoNotShowAgain : (hintInfoBoxSettings.DoNotShowAgain || hintInfoBoxSettings.DoNotShowAgainForCopyPasteLink);
      else
        this.DoNotShowAgain = siteHintsSettings.InfoBoxSettings.DoNotShowAgain;
    }

    /// <summary>
    /// Mirrors ApplyDoNotShowAgainState: the quality notice writes the copy-paste flag and other
    /// modes write the general flag. It only edits the object; ApplySelectedSettings performs the
    /// save.
    /// </summary>
    private void SaveDoNotShowAgainState()
    {
      VideoSiteHintSettings siteHintsSettings = this.VideoSettingsManager?.ExtractSettings(this.SourceName, false);
      if (siteHintsSettings == null)
        return;
      SiteHintInfoBoxSettings hintInfoBoxSettings = siteHintsSettings.InfoBoxSettings;
      if (this.Mode == InfoBoxMode.QualitySettingsChangedInfo)
        hintInfoBoxSettings.DoNotShowAgainForCopyPasteLink = this.DoNotShowAgain;
      else
        hintInfoBoxSettings.DoNotShowAgain = this.DoNotShowAgain;
    }
  }
}
