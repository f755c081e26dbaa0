/*
 * Builds plugin info boxes from registered plugins and checks header, description, option
 * preselection and what applying a box writes back to the plugins. Each test gets a fresh engine
 * with two known sites and an empty plugin registry. AddPlugin names a plugin, ties it to a site
 * key, gives it panel settings and registers it. CreateBox then hands a plugin list to the
 * launcher with direct link download on.
 */
using System.Collections.Generic;
using Capture;
using ManagedInterfaces;
using Xunit;
using ZenroRa.Plugins;
using ZenroRa.Plugins.InfoBox;
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Tests
{
    public class PluginInfoBoxTests
    {
        /// <summary>
        /// Panel JSON that turns on the warning panel and both speed options, used as the default
        /// settings for every plugin added through AddPlugin.
        /// </summary>
        private const string Panel = "{\"ShowWarningPanel\":true,\"ShowNormalSpeedOption\":true,\"ShowHighSpeedOption\":true}";

        private readonly Engine engine = new Engine();
        private readonly PluginsOperations operations = new PluginsOperations();

        public PluginInfoBoxTests()
        {
            // The sites must be known to the engine model so that GetPluginsFromInfo can map
            // dropped links to site keys and from there to plugins.
            this.engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording);
            this.engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.VideoRecording);
        }

        private T AddPlugin<T>(T plugin, string name, string sourceKey) where T : PluginManaged
        {
            plugin.PluginName = name;
            plugin.AssociatedSourceKey = sourceKey;
            // The same panel is stored under both values of the boolean argument, with an empty
            // mode id, so whichever lookup the box makes finds settings.
            plugin.SetInfoboxSettings(false, string.Empty, Panel);
            plugin.SetInfoboxSettings(true, string.Empty, Panel);
            this.operations.Plugins.Add(plugin);
            return plugin;
        }

        private static PluginInfoBoxController CreateBox(InfoBoxMode mode, List<IPluginManaged> plugins)
        {
            return InfoBoxLauncher.CreatePluginInfoBox(new InfoBoxInputSettings(InfoBoxType.Plugin, mode) { Plugins = plugins, SupportDirectLinkDownload = true });
        }

        [Fact]
        public void PluginsOfDroppedLinksGiveTheMultiSourceBoxAndApplyWritesEveryPlugin()
        {
            this.AddPlugin(new PluginManaged(), "Clips plugin", "clips.com");
            // This plugin gets capture plus content-retrieving-mode functionalities, and the test
            // expects it to be chosen as RecordingModesPlugin over the plain one.
            var tube = this.AddPlugin(new PluginManaged { Functionalities = EnumPluginFunctionality.VIDEO_CAPTURE | EnumPluginFunctionality.PluginContentRetrievingModes }, "Tube plugin", "tube.com");
            tube.ContentRetrievingModeId = "playlist";
            // Replaces the panel for the "playlist" mode id, the mode this plugin has just
            // selected.
            tube.SetInfoboxSettings(false, "playlist", "{\"ShowWarningPanel\":true}");

            var plugins = PluginsOperationsHelper.GetPluginsFromInfo("https://clips.com/a\r\nhttps://www.tube.com/b", this.operations, this.engine.Model);
            var box = CreateBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, plugins);

            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, CaptureSessionMethod.unknown));
            Assert.True(box.IsMultiPluginSelection);
            Assert.Equal("Download from websites", box.InfoBoxHeader);
            // Plugin names appear in link order, joined by a comma, under a generic header because
            // more than one plugin is selected.
            Assert.Equal("Load content from Clips plugin, Tube plugin.", box.InfoBoxDescription);
            Assert.Same(tube, box.RecordingModesPlugin);
            Assert.True(box.PluginInfoBoxOptions.IsContentRetrievingModes && box.IsOptionsSectionPossible);

            // With DoNotShowAgain set, applying marks every plugin in the list to always use the
            // selected settings, not only the recording-modes plugin.
            box.DoNotShowAgain = true;
            box.ApplySelectedSettings();
            Assert.All(plugins, p => Assert.True(p.AlwaysUseSelectedInfoBoxSettings));
        }

        [Fact]
        public void LocalPlayerSpeedIsPreselectedAndTheSpeedCommandsRefreshTheBox()
        {
            // A local player plugin at its default speed should come up with normal speed
            // preselected.
            var player = this.AddPlugin(new LocalPlayerPluginManaged(), "Player", "clips.com");
            var box = CreateBox(InfoBoxMode.PluginRecordingOptions, new List<IPluginManaged> { player });

            Assert.True(box.NeedToShowInfoBox(InfoBoxMode.PluginRecordingOptions, CaptureSessionMethod.unknown));
            Assert.Equal("Connect Player", box.InfoBoxHeader);
            Assert.True(box.PluginInfoBoxOptions.IsNormalSpeedOptionSelected);
            Assert.False(box.PluginInfoBoxOptions.IsHighSpeedOptionSelected);

            box.Commands.SetHighRecordingSpeedOptionCommand.Execute(null);
            // Selecting high speed lists it, quoted, among the active critical settings; going
            // back to normal speed empties that text again.
            Assert.Equal("\"High speed\"", box.ActiveCriticalSettings);
            box.Commands.SetNormalRecordingSpeedOptionCommand.Execute(null);
            Assert.False(box.PluginInfoBoxOptions.IsHighSpeedOptionSelected);
            Assert.Equal(string.Empty, box.ActiveCriticalSettings);

            // Setting the speed to 2 before building a new box makes high speed preselected, so
            // preselection follows the plugin's current speed.
            player.RecordingSpeed.Speed = 2;
            box = CreateBox(InfoBoxMode.PluginRecordingOptions, new List<IPluginManaged> { player });
            box.NeedToShowInfoBox(InfoBoxMode.PluginRecordingOptions, CaptureSessionMethod.unknown);
            Assert.True(box.PluginInfoBoxOptions.IsHighSpeedOptionSelected);
            Assert.False(box.PluginInfoBoxOptions.IsNormalSpeedOptionSelected);
        }

        [Fact]
        public void WebsiteModeWithOnlyLocalPlayersHasNoBoxAndBadJsonGivesAnEmptyOne()
        {
            var player = this.AddPlugin(new LocalPlayerPluginManaged(), "Player", "clips.com");
            // In website mode a list holding only a local player plugin produces no box at all:
            // NeedToShowInfoBox is false and PluginInfoBox stays null.
            var box = CreateBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, new List<IPluginManaged> { player });
            Assert.False(box.NeedToShowInfoBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, CaptureSessionMethod.unknown));
            Assert.Null(box.PluginInfoBox);

            var plugin = this.AddPlugin(new PluginManaged(), "Clips plugin", "clips.com");
            // With unreadable panel JSON the box object still exists and has a header, but
            // NeedToShowInfoBox reports false.
            plugin.SetInfoboxSettings(false, string.Empty, "{not json");
            box = CreateBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, new List<IPluginManaged> { plugin });
            Assert.False(box.NeedToShowInfoBox(InfoBoxMode.PluginLoadContentAndRecordingOptions, CaptureSessionMethod.unknown));
            Assert.NotNull(box.PluginInfoBox);
            Assert.Equal("Connect Clips plugin", box.InfoBoxHeader);
        }
    }
}
