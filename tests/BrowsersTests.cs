/*
 * Tests the browser wrappers. CompatibleBrowser wraps one SiteHintBrowser and reports its launch
 * and running-state flags. CompatibleBrowsersHelper collects usable browsers across every video
 * site's hint list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Capture;
using Xunit;
using ZenroRa.Shared.Browsers;

namespace ZenroRa.Tests
{
    public class BrowsersTests
    {
        [Fact]
        public void CompatibleBrowserReportsRunningStateAndStartsWithTheDefaults()
        {
            // An empty RecordingSpeeds list makes SupportsRecordingSpeeds false.
            var browser = new CompatibleBrowser(new SiteHintBrowser { Id = "chrome", IsInstalled = true, RecordingSpeeds = new List<double>() });
            Assert.False(browser.IsRunning || browser.IsRunningWithNoSandbox);
            Assert.False(browser.SupportsRecordingSpeeds);

            // Start copies the URL, restart and maximized into the browser's LaunchParams and
            // leaves FullScreen off. Of the running-state flags, only no-sandbox and
            // video-recordable turn on.
            Assert.True(browser.Start("https://clips.com/", restart: true, maximized: true));
            Assert.True(browser.IsRunning && browser.IsRunningWithNoSandbox && browser.IsRunningWithVideoRecordable);
            Assert.False(browser.IsRunningWithForcedFullHD || browser.IsRunningWithEnabledSurroundSound || browser.IsRunningWithHighSpeedVideoRecordingSupported
                || browser.IsRunningWithAdvancedSplitting || browser.IsRunningWithSubtitlesWorkaroundApplied);
            Assert.Equal("https://clips.com/", browser.Browser.LaunchParams.Url);
            Assert.True(browser.Browser.LaunchParams.Maximized && browser.Browser.LaunchParams.Restart && !browser.Browser.LaunchParams.FullScreen);

            var changed = new List<string>();
            // NotifyStates raises PropertyChanged for the running-state properties, among them the
            // first and the subtitles one checked here.
            browser.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            browser.NotifyStates();
            Assert.Contains("IsRunning", changed);
            Assert.Contains("IsRunningWithSubtitlesWorkaroundApplied", changed);
        }

        [Fact]
        public void UniqueBrowsersOfAllSitesAreTheInstalledUnprotectedOnes()
        {
            var engine = new Engine();
            var chrome = new SiteHintBrowser { Id = "chrome", IsInstalled = true };
            var firefox = new SiteHintBrowser { Id = "firefox", IsInstalled = true };
            var protectedBrowser = new SiteHintBrowser { Id = "edge", IsInstalled = true, IsProtected = true };
            var missing = new SiteHintBrowser { Id = "opera" };
            // Chrome appears on two sites but is returned once. Edge is dropped as protected and
            // opera as not installed. Radio has no browser list and adds nothing, leaving two
            // browsers.
            engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording).Browsers = new List<SiteHintBrowser> { chrome, protectedBrowser };
            engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.VideoRecording).Browsers = new List<SiteHintBrowser> { chrome, firefox, missing };
            engine.AddSite(false, "radio.com", "Radio", CaptureSessionMethod.VideoRecording);

            var browsers = CompatibleBrowsersHelper.GetUniqueBrowsersFromAllVideoSiteHints(engine.Video);

            Assert.Equal(2, browsers.Count);
            Assert.Contains(chrome, browsers);
            Assert.Contains(firefox, browsers);
        }
    }
}
