/*
 * Checks how dropped text is mapped to plugins and which recording option flags
 * PluginRecordingOptions derives from a local player plugin and from a plain one.
 */
using Capture;
using ManagedInterfaces;
using Xunit;
using ZenroRa.Plugins;

namespace ZenroRa.Tests
{
    public class PluginsTests
    {
        [Fact]
        public void DroppedTextGivesTheEnabledVideoCapturePluginsOfItsKnownSites()
        {
            var engine = new Engine();
            engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording);
            engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.VideoRecording);
            engine.AddSite(false, "radio.com", "Radio", CaptureSessionMethod.VideoRecording);
            var operations = new PluginsOperations();
            var clips = new PluginManaged { PluginName = "Clips", AssociatedSourceKey = "clips.com" };
            var tube = new LocalPlayerPluginManaged { PluginName = "Tube", AssociatedSourceKey = "tube.com" };
            operations.Plugins.Add(clips);
            operations.Plugins.Add(tube);
            operations.Plugins.Add(new PluginManaged { PluginName = "Radio", AssociatedSourceKey = "radio.com", IsEnabled = false });

            // Five links: the first two match enabled plugins, the radio plugin is disabled,
            // unknown.org is no known site and the repeated first link adds no duplicate, which
            // gives a count of 2.
            var plugins = PluginsOperationsHelper.GetPluginsFromInfo(
                "https://clips.com/a\r\nhttps://tube.com/b\r\nhttps://radio.com/c\r\nhttps://unknown.org/d\r\nhttps://clips.com/a", operations, engine.Model);

            Assert.Equal(2, plugins.Count);
            Assert.Contains(clips, plugins);
            Assert.Contains(tube, plugins);
            // Empty text returns an empty list, not null.
            Assert.Empty(PluginsOperationsHelper.GetPluginsFromInfo(string.Empty, operations, engine.Model));
        }

        [Fact]
        public void RecordingOptionsOfALocalPlayerPluginAndOfAPlainOne()
        {
            // A local player that supports different speeds and has one quality profile gets both
            // the speed and the quality flags, but no content retrieving modes.
            var player = new LocalPlayerPluginManaged { SupportsDifferentRecordingSpeeds = true, RecordingQualityProfiles = { "high" } };
            var local = new PluginRecordingOptions(player);
            Assert.True(local.IsLocalPlayerPlugin);
            Assert.Same(player, local.Plugin);
            Assert.True(local.HasRecordingSpeedOptions && local.HasRecordingQualityProfiles);
            Assert.False(local.HasContentRetrievingModes);

            // A plain plugin with one content retrieving mode reports only that flag; the speed
            // and quality flags stay off for it.
            var plain = new PluginRecordingOptions(new PluginManaged { ContentRetrievingModes = { "playlist" } });
            Assert.False(plain.IsLocalPlayerPlugin);
            Assert.False(plain.HasRecordingSpeedOptions || plain.HasRecordingQualityProfiles);
            Assert.True(plain.HasContentRetrievingModes);
        }
    }
}
