/*
 * Builds info boxes for a Clips site with direct download, internal recording and a warning panel.
 * The tests check headers and texts per mode, which recording mode options are offered and
 * preselected, and what ApplySelectedSettings stores. The manager is built on the engine's video
 * model, and a second manager on the same model reads the saved settings back.
 */
using Capture;
using Xunit;
using ZenroRa.Shared.InfoBox;
using ZenroRa.Video.ViewModel.InfoBox;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class VideoInfoBoxTests
    {
        private readonly Engine engine = new Engine();
        private readonly SiteSessionInfo site;
        private readonly VideoSiteHintsSettingsManager manager;

        public VideoInfoBoxTests()
        {
            this.site = this.engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording, directDownload: true);
            this.site.IsInternalRecordingSupported = true;
            this.site.InfoBoxOffer.ShowWarningPanel = true;
            this.manager = new VideoSiteHintsSettingsManager(this.engine.Video);
        }

        private VideoInfoBoxController CreateBox(InfoBoxMode mode, bool directLink = true)
        {
            return InfoBoxLauncher.CreateVideoInfoBox(new InfoBoxInputSettings(InfoBoxType.VideoSite, mode)
            {
                SessionInfo = this.site, InfoBoxSettings = this.engine.Model.InfoBoxSettings,
                VideoSettingsManager = this.manager, SupportDirectLinkDownload = directLink,
            });
        }

        private void Store(RecordingModeType mode)
        {
            // Saves a recording mode with forced full HD switched off, so that option does not
            // show up among the critical settings.
            this.manager.SaveSettings(new VideoSiteHintSettings { SourceName = "Clips", RecordingMode = mode, IsRunningWithForcedFullHDEnabled = false }, true);
        }

        [Fact]
        public void DirectLinkBoxOffersAndPreselectsTheStoredModeAndApplyStoresModeAndFlag()
        {
            this.Store(RecordingModeType.SelectToRecord);
            var box = this.CreateBox(InfoBoxMode.QuestionWithCheckbox);

            // The stored SelectToRecord mode is preselected, and with internal recording both
            // browse-and-load and drag-and-drop are offered.
            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.QuestionWithCheckbox, CaptureSessionMethod.VideoRecording));
            Assert.Equal("Record Clips", box.InfoBoxHeader);
            Assert.Equal("Click Next to go on.", box.AgreementText);
            Assert.True(box.IsOptionsSectionPossible);
            Assert.True(box.VideoInfoBoxOptions.IsBrowseAndLoadOptionEnabled && box.VideoInfoBoxOptions.IsDragAndDropOptionEnabled);
            Assert.True(box.VideoInfoBoxOptions.IsSelectVideoToRecordOptionSelected);

            // The choice is changed to drag and drop with DoNotShowAgain set; applying stores both
            // the mode and the flag.
            box.VideoInfoBoxOptions.IsSelectVideoToRecordOptionSelected = false;
            box.VideoInfoBoxOptions.IsDragAndDropOptionSelected = true;
            box.DoNotShowAgain = true;
            box.ApplySelectedSettings();

            var saved = new VideoSiteHintsSettingsManager(this.engine.Video).ExtractSettings("Clips");
            Assert.Equal(RecordingModeType.DragAndDrop, saved.RecordingMode);
            Assert.True(saved.InfoBoxSettings.DoNotShowAgain);

            saved.InfoBoxSettings.DoNotShowAgain = false;
            this.manager.SaveSettings(saved, true);
            // The box is built in Confirmation mode but asked about QuestionWithCheckbox; once the
            // flag is cleared it shows and preselects the stored drag-and-drop mode.
            box = this.CreateBox(InfoBoxMode.Confirmation);
            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.QuestionWithCheckbox, CaptureSessionMethod.VideoRecording));
            Assert.True(box.VideoInfoBoxOptions.IsDragAndDropOptionSelected);
        }

        [Fact]
        public void DirectLinkFallsBackToRecordAllWithoutInternalRecordingAndClearsDemandingOptions()
        {
            // Without internal recording, a stored BrowseAndLoad mode is rewritten to RecordAll,
            // and high speed and forced full HD are cleared in storage, so no critical settings
            // remain.
            this.site.IsInternalRecordingSupported = false;
            this.manager.SaveSettings(new VideoSiteHintSettings { SourceName = "Clips", RecordingMode = RecordingModeType.BrowseAndLoad, IsHighRecordingSpeedEnabled = true }, true);

            var box = this.CreateBox(InfoBoxMode.QuestionWithCheckbox);
            box.NeedToShowInfoBox(InfoBoxMode.QuestionWithCheckbox, CaptureSessionMethod.VideoRecording);

            var stored = this.manager.ExtractSettings("Clips", true);
            Assert.Equal(RecordingModeType.RecordAll, stored.RecordingMode);
            Assert.False(stored.IsHighRecordingSpeedEnabled || stored.IsRunningWithForcedFullHDEnabled);
            Assert.False(box.VideoInfoBoxOptions.IsBrowseAndLoadOptionEnabled);
            Assert.True(box.VideoInfoBoxOptions.IsRecordAllVideosOptionSelected);
            Assert.Equal(string.Empty, box.ActiveCriticalSettings);
        }

        [Fact]
        public void StreamRecordingWarnsOfTheStoredDemandingOptions()
        {
            this.site.InfoBoxOffer.ShowWarningPanel = false;
            this.manager.SaveSettings(new VideoSiteHintSettings { SourceName = "Clips", IsRecordingSurroundSoundEnabled = true }, true);
            // Here the warning panel and direct link download are off; link downloading gives a
            // download header and no options section.
            var box = this.CreateBox(InfoBoxMode.RecordingInfo, directLink: false);

            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.RecordingInfo, CaptureSessionMethod.LinkDownloading));
            Assert.Equal("Download from Clips", box.InfoBoxHeader);
            // Force Full HD is listed though only surround sound was saved, which matches Store
            // having to switch it off explicitly.
            Assert.Equal("\"Force Full HD\", \"Surround sound\"", box.ActiveCriticalSettings);
            Assert.False(box.IsOptionsSectionPossible);
        }

        [Fact]
        public void QualityChangePromptKeepsItsOwnDoNotShowAgainFlag()
        {
            this.Store(RecordingModeType.RecordAll);
            var box = this.CreateBox(InfoBoxMode.QualitySettingsChangedInfo);
            box.NeedToShowInfoBox(InfoBoxMode.QualitySettingsChangedInfo, CaptureSessionMethod.VideoRecording);
            // For the quality prompt, DoNotShowAgain is stored as the copy-paste-link flag and the
            // main flag is left alone. Each new box reads the flag that belongs to its own mode.
            box.DoNotShowAgain = true;
            box.ApplySelectedSettings();

            var flags = this.manager.ExtractSettings("Clips", true).InfoBoxSettings;
            Assert.True(flags.DoNotShowAgainForCopyPasteLink);
            Assert.False(flags.DoNotShowAgain);
            Assert.True(this.CreateBox(InfoBoxMode.QualitySettingsChangedInfo).DoNotShowAgain);
            Assert.False(this.CreateBox(InfoBoxMode.QuestionWithCheckbox).DoNotShowAgain);
        }
    }
}
