/*
 * Exercises the audio info box that InfoBoxLauncher.CreateAudioInfoBox builds for one audio site
 * registered with the Engine, whose offer turns on every option. Each test first stores per-site
 * hints through AudioSiteHintsSettingsManager. It then builds a box and asks NeedToShowInfoBox or
 * NeedToShowInfoBoxForChangedSettings. Finally it checks the header, the critical-settings text
 * and the option flags. Some tests also apply the choice and read it back through a manager over
 * the same audio model. xUnit creates a new class instance for each Fact, so the engine, site and
 * manager are fresh in every test.
 */
using Capture;
using TormeraComponents;
using Xunit;
using ZenroRa.Audio.ViewModel.InfoBox;
using ZenroRa.Audio.ViewModel.RecordingSession;
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Tests
{
    public class AudioInfoBoxTests
    {
        private readonly Engine engine = new Engine();
        private readonly SiteSessionInfo site;
        private readonly AudioSiteHintsSettingsManager manager;

        public AudioInfoBoxTests()
        {
            // The site is registered as audio with StreamCapture. Its name "Tunes" matches the
            // SourceName that Store saves under and that ExtractSettings reads back.
            this.site = this.engine.AddSite(true, "tunes.com", "Tunes", CaptureSessionMethod.StreamCapture);
            // Every Show flag is on, so the offer itself disables no option. The direct-link test
            // can then show that disabled options come from the link mode.
            this.site.InfoBoxOffer = new AudioInfoBoxSettings
            {
                ShowBackgroundRecordingOption = true, ShowDragAndDropOption = true, ShowNormalSpeedOption = true,
                ShowHighSpeedOption = true, ShowTaggingByTormeraOption = true, ShowTaggingByOriginalStreamingServiceOption = true,
            };
            // The manager wraps engine.Audio and is handed to every box. What a box applies can
            // therefore be read back by any manager over that model.
            this.manager = new AudioSiteHintsSettingsManager(this.engine.Audio);
        }

        /// <summary>
        /// Shares the engine's InfoBoxSettings and this manager with the box. directLink sets
        /// SupportDirectLinkDownload, which turns the box to the two link options.
        /// </summary>
        private AudioInfoBoxController CreateBox(InfoBoxMode mode, bool directLink = false)
        {
            return InfoBoxLauncher.CreateAudioInfoBox(new InfoBoxInputSettings(InfoBoxType.VideoSource, mode)
            {
                SessionInfo = this.site, InfoBoxSettings = this.engine.Model.InfoBoxSettings,
                AudioSettingsManager = this.manager, SupportDirectLinkDownload = directLink,
            });
        }

        private void Store(RecordingModeType mode, bool tags = false, bool normalSpeed = true, bool doNotShowAgain = false)
        {
            var stored = new AudioSiteHintSettings { SourceName = "Tunes", RecordingMode = mode, IsTagsFromStreamingService = tags, IsNormalRecordingSpeed = normalSpeed };
            // DoNotShowAgain sits on the nested InfoBoxSettings, not on the hint itself, so it is
            // set after the initializer.
            stored.InfoBoxSettings.DoNotShowAgain = doNotShowAgain;
            this.manager.SaveSettings(stored, true);
        }

        [Fact]
        public void BoxIsFilledFromSiteSettingsAndApplyStoresTheChoice()
        {
            // DragAndDrop plus streaming-service tags give two critical settings. The box shows
            // them as two warning sections and as two quoted names joined with ", ".
            this.Store(RecordingModeType.DragAndDrop, tags: true);
            var box = this.CreateBox(InfoBoxMode.Capture);

            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.StreamCapture));
            Assert.Equal("Record Tunes", box.InfoBoxHeader);
            Assert.Equal("Click Record to go on.", box.AgreementText);
            Assert.Equal("\"Remote control\", \"Tags from the streaming service\"", box.ActiveCriticalSettings);
            Assert.Equal(2, box.ActualWarningSections.Count);
            Assert.True(box.IsOptionsSectionPossible);
            Assert.True(box.AudioInfoBoxOptions.IsDragAndDropOptionSelected);
            Assert.True(box.AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceSelected);

            // Moving from drag-and-drop to background recording, and from streaming-service tags
            // to Tormera tags, removes both critical settings.
            box.AudioInfoBoxOptions.IsDragAndDropOptionSelected = false;
            box.AudioInfoBoxOptions.IsBackgroundRecordingOptionSelected = true;
            box.AudioInfoBoxOptions.IsTaggingByOriginalStreamingServiceSelected = false;
            box.AudioInfoBoxOptions.IsTaggingByTormeraSelected = true;
            // The change command hides the box and recomputes the critical-settings text from the
            // current selection, which is now empty.
            box.Commands.ChangeRecordingOptionCommand.Execute(null);
            Assert.False(box.IsInfoBoxVisible);
            Assert.Equal(string.Empty, box.ActiveCriticalSettings);

            // Background recording is stored as RecordAll. Reading it through a new manager shows
            // it reached the config and was not only held in the first manager's cache.
            box.DoNotShowAgain = true;
            box.ApplySelectedSettings();
            var saved = new AudioSiteHintsSettingsManager(this.engine.Audio).ExtractSettings("Tunes");
            Assert.Equal(RecordingModeType.RecordAll, saved.RecordingMode);
            Assert.False(saved.IsTagsFromStreamingService);
            Assert.True(saved.IsNormalRecordingSpeed);
            Assert.True(saved.InfoBoxSettings.DoNotShowAgain);
        }

        [Fact]
        public void DirectLinkDownloadOffersOnlyTheTwoLinkOptions()
        {
            // Stored DragAndDrop maps to the load-via-drag-and-drop link option.
            this.Store(RecordingModeType.DragAndDrop);
            var box = this.CreateBox(InfoBoxMode.Capture, directLink: true);

            // NeedToShowInfoBox returns false for LinkDownload, yet the header is still set to
            // "Download from Tunes". Only the two link options are enabled.
            Assert.False(box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.LinkDownload));
            Assert.Equal("Download from Tunes", box.InfoBoxHeader);
            Assert.True(box.AudioInfoBoxOptions.IsRecordWhilePlayingOptionEnabled && box.AudioInfoBoxOptions.IsLoadViaDragAndDropOptionEnabled);
            Assert.False(box.AudioInfoBoxOptions.IsBackgroundRecordingOptionEnabled || box.AudioInfoBoxOptions.IsDragAndDropOptionEnabled);
            Assert.True(box.AudioInfoBoxOptions.IsLoadViaDragAndDropOptionSelected);

            // Picking record-while-playing stores RecordAll, read here as a copy through the box's
            // own manager.
            box.AudioInfoBoxOptions.IsLoadViaDragAndDropOptionSelected = false;
            box.AudioInfoBoxOptions.IsRecordWhilePlayingOptionSelected = true;
            box.ApplySelectedSettings();
            Assert.Equal(RecordingModeType.RecordAll, this.manager.ExtractSettings("Tunes", true).RecordingMode);
        }

        [Fact]
        public void DoNotShowAgainSkipsTheRefreshButNotForAnOngoingCapture()
        {
            // With DoNotShowAgain a plain capture skips the box and leaves the header empty.
            // Changing an ongoing capture still shows it, listing the stored DragAndDrop as
            // "Remote control".
            this.Store(RecordingModeType.DragAndDrop, doNotShowAgain: true);
            var box = this.CreateBox(InfoBoxMode.Capture);

            Assert.False(box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.StreamCapture));
            Assert.Equal(string.Empty, box.InfoBoxHeader);
            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.ChangeOngoingCapture, CaptureSessionMethod.StreamCapture));
            Assert.Equal("\"Remote control\"", box.ActiveCriticalSettings);
        }

        [Fact]
        public void ChangedSettingsShowTheSettingsChangedBoxWithEveryCriticalSetting()
        {
            // Nothing is stored here. With all three changed flags true, the box is "Settings
            // changed" and lists three critical settings. With all three false, no box is needed.
            var box = this.CreateBox(InfoBoxMode.ChangeOngoingQueueCapture);

            Assert.True(box.NeedToShowInfoBoxForChangedSettings(true, true, true));
            Assert.Equal("Settings changed", box.InfoBoxHeader);
            Assert.Equal("\"Remote control\", \"High speed\", \"Tags from the streaming service\"", box.ActiveCriticalSettings);
            Assert.False(box.NeedToShowInfoBoxForChangedSettings(false, false, false));
        }

        [Fact]
        public void HighSpeedIsPreselectedOnlyWhenTheLicenceAllowsIt()
        {
            // Stored high speed is not preselected while the licence feature is missing; normal
            // speed is chosen instead.
            this.Store(RecordingModeType.RecordAll, normalSpeed: false);
            var box = this.CreateBox(InfoBoxMode.Capture);
            box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.StreamCapture);
            Assert.True(box.AudioInfoBoxOptions.IsNormalSpeedOptionSelected);
            Assert.False(box.AudioInfoBoxOptions.IsHighSpeedOptionSelected);

            // AllowedByTest is static and shared by the process, so it is cleared in finally to
            // keep the feature from reaching other tests.
            TormeraKernelBase.FeaturesValidator.AllowedByTest.Add(EnumTormeraFeatures.HighSpeedRecording);
            try
            {
                // The hints are stored again and a new box is built, so the preselection is
                // computed with the feature allowed.
                this.Store(RecordingModeType.RecordAll, normalSpeed: false);
                box = this.CreateBox(InfoBoxMode.Capture);
                box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.StreamCapture);
                Assert.True(box.AudioInfoBoxOptions.IsHighSpeedOptionSelected);
                Assert.False(box.AudioInfoBoxOptions.IsNormalSpeedOptionSelected);
            }
            finally
            {
                TormeraKernelBase.FeaturesValidator.AllowedByTest.Clear();
            }
        }
    }
}
