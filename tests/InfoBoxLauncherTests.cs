/*
 * Checks that InfoBoxLauncher's launch helpers return true, letting the caller go on, when no
 * dialog is needed. The entry points covered are a URL, a copy-paste link and a plugin
 * drag-and-drop. Unknown domains, invalid text and an unmatched type are included.
 */
using Capture;
using ManagedInterfaces;
using Xunit;
using ZenroRa.Shared.InfoBox;
using ZenroRa.Video.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class InfoBoxLauncherTests
    {
        private readonly Engine engine = new Engine();

        [Fact]
        public void LaunchersGoOnWithoutADialogWhenNoneIsNeeded()
        {
            // Clips is registered as a direct-download domain, which the copy-paste launch below
            // relies on.
            var site = this.engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording, directDownload: true);
            var manager = new VideoSiteHintsSettingsManager(this.engine.Video);

            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForUrl(InfoBoxType.VideoSite, InfoBoxMode.Confirmation, "clips.com/a", this.engine.Model));
            Assert.True(InfoBoxLauncher.CreateAndLaunchVideoInfoBoxForCopyPasteLink("https://clips.com/a", this.engine.Model, manager));
            // The copy-paste box took the link as a direct download and cleared the site's demanding options.
            Assert.False(manager.ExtractSettings("Clips", true).IsRunningWithForcedFullHDEnabled);

            // The plugin's AssociatedSourceKey is clips.com, matching the dragged link. With
            // AlwaysUseSelectedInfoBoxSettings set, the launch returns true without a box.
            var operations = new PluginsOperations();
            operations.Plugins.Add(new PluginManaged { PluginName = "Clips plugin", AssociatedSourceKey = "clips.com", AlwaysUseSelectedInfoBoxSettings = true });
            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForDragAndDropInfo("https://clips.com/a", InfoBoxType.Plugin,
                InfoBoxMode.PluginLoadContentAndRecordingOptions, operations, this.engine.Model));

            // A plugin that has not opted out gets a box in the mode asked for; its settings ask for no panel.
            operations.Plugins[0].AlwaysUseSelectedInfoBoxSettings = false;
            // The JSON settings turn the warning panel off.
            operations.Plugins[0].SetInfoboxSettings(false, string.Empty, "{\"ShowWarningPanel\":false}");
            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForDragAndDropInfo("https://clips.com/a", InfoBoxType.Plugin,
                InfoBoxMode.PluginLoadContentAndRecordingOptions, operations, this.engine.Model));
        }

        [Fact]
        public void UnknownOrInvalidLinksGoOnWithoutABox()
        {
            // Each case returns true: an unregistered domain, text that is not a URL, and a
            // registered domain asked for as a Plugin with no plugin operations given.
            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForUrl(InfoBoxType.VideoSource, InfoBoxMode.Capture, "https://unknown.org/a", this.engine.Model));
            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForUrl(InfoBoxType.VideoSite, InfoBoxMode.Capture, "not a url", this.engine.Model));
            Assert.True(InfoBoxLauncher.CreateAndLaunchInfoBoxForUrl(InfoBoxType.Plugin, InfoBoxMode.Capture, "https://clips.com/a", this.engine.Model));
        }
    }
}
