/*
 * Covers the internal recording view models and the capture-browser helper. The control panel
 * derives time info from WebView2 events. The shield view model forwards calls to a window handed
 * in. Link checks run against sites with internal recording. The capture browser is created,
 * recreated or navigated. The two nested classes either ignore calls or record them, so the
 * event-type check and the forwarding order can be observed.
 */
using System.Collections.Generic;
using Capture;
using ManagedInterfaces;
using Xunit;
using ZenroRa.Shared.WebView2;
using ZenroRa.Video.ViewModel.InternalVideoRecording;

namespace ZenroRa.Tests
{
    public class InternalRecordingTests
    {
        /// <summary>
        /// Implements no members. It shows that events other than WebView2CaptureEventsBindings
        /// leave TimeInfo unchanged.
        /// </summary>
        private class OtherBindings : IWebView2EventsBindings
        {
        }

        /// <summary>
        /// Records each call as a short string, so the test can compare the exact order of
        /// forwarded calls.
        /// </summary>
        private class ShieldWindow : IInternalRecordingShieldWindow
        {
            public List<string> Calls { get; } = new List<string>();
            public void ShowWindow() => this.Calls.Add("show");
            public void CloseWindow() => this.Calls.Add("close");
            public void ActivateShield() => this.Calls.Add("shield");
            public void DeactivateShield() => this.Calls.Add("unshield");
            public void ActivateFullscreen(bool activate) => this.Calls.Add("fullscreen " + activate);
            public void ActivateEventsDetection(bool activate) => this.Calls.Add("events " + activate);
            public void ChangeLocationAndSize() => this.Calls.Add("move");
        }

        [Fact]
        public void ControlPanelComputesThePositionAndTheFormattedDuration()
        {
            var video = new CaptureVideoDataModel();
            var panel = new InternalRecordingControlPanelViewModel(video);
            var bindings = new WebView2CaptureEventsBindings();

            // Current 30 of duration 125 gives a position of 30 * 100 / 125 = 24 percent. 125
            // seconds formats as 00:02:05.
            bindings.TimeUpdated(30, 125);
            panel.NotifyTimeUpdated(bindings);
            Assert.Equal((30, 125, 24, "00:02:05"), (panel.TimeInfo.Current, panel.TimeInfo.Duration, panel.TimeInfo.PositionPercent, panel.TimeInfo.FormatedDuration));

            // With duration 0 the position is 0 and the formatted duration 00:00:00.
            bindings.TimeUpdated(5, 0);
            panel.NotifyTimeUpdated(new OtherBindings());
            Assert.Equal(30, panel.TimeInfo.Current);
            panel.NotifyTimeUpdated(bindings);
            Assert.Equal((5, 0, "00:00:00"), (panel.TimeInfo.Current, panel.TimeInfo.PositionPercent, panel.TimeInfo.FormatedDuration));

            // The panel reports the session started on the video model it was built with.
            var session = (VideoSession)video.GetCaptureSession(CaptureSessionMethod.anyscreen);
            session.startCaptureSession(new CaptureSessionInfo(), false, false);
            Assert.Same(session, panel.ActiveVideoSession);
        }

        [Fact]
        public void ShieldWindowCommandsReachTheWindowHandedInAndCloseResetsTheState()
        {
            var shield = new InternalRecordingShieldWindowViewModel();
            // ShowWindow before SetShieldWindow leaves IsCreated false.
            shield.ShowWindow();
            Assert.False(shield.IsCreated());

            var window = new ShieldWindow();
            shield.SetShieldWindow(window);
            shield.ShowWindow();
            shield.ActivateShield();
            shield.ActivateFullscreen(true);
            shield.ActivateEventsDetection(false);
            shield.ChangeLocationAndSize();
            shield.DeactivateShield();
            // The flags are set just before closing so the test can see CloseWindow reset them:
            // these three go to false and the events-block panel goes back to true.
            shield.IsShieldWindowActive = shield.IsControlPanelActive = shield.IsFullscreenActivated = true;
            shield.IsEventsBlockPanelActive = false;
            shield.CloseWindow();

            Assert.Equal(new[] { "show", "shield", "fullscreen True", "events False", "move", "unshield", "close" }, window.Calls);
            Assert.False(shield.IsCreated());
            Assert.False(shield.IsShieldWindowActive || shield.IsControlPanelActive || shield.IsFullscreenActivated);
            Assert.True(shield.IsEventsBlockPanelActive);
        }

        [Fact]
        public void LinkRecordingAcceptsLinksOfSitesWithInternalRecording()
        {
            var engine = new Engine();
            // Only Tube supports internal recording; Clips is the negative case.
            var tube = engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.anyscreen);
            tube.IsInternalRecordingSupported = true;
            engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.anyscreen);
            var linkRecording = new LinkRecordingViewModel(engine.Model);

            // Without the second argument the check succeeds but CanRecordByLink stays false. With
            // true, it is set, the site hint is kept and the link is stored on the site as
            // DetectedSiteUrl.
            Assert.True(linkRecording.IsInternalRecordingSupportedByLink("https://tube.com/v/1"));
            Assert.False(linkRecording.CanRecordByLink);
            Assert.True(linkRecording.IsInternalRecordingSupportedByLink("https://tube.com/v/1", true));
            Assert.True(linkRecording.CanRecordByLink);
            Assert.Same(tube, linkRecording.SiteHintInfo);
            Assert.Equal("https://tube.com/v/1", tube.DetectedSiteUrl);

            // A site without internal recording clears the previous result: CanRecordByLink false,
            // SiteHintInfo null and Link empty.
            Assert.False(linkRecording.IsInternalRecordingSupportedByLink("https://clips.com/v/1"));
            Assert.False(linkRecording.CanRecordByLink);
            Assert.Null(linkRecording.SiteHintInfo);
            Assert.Equal(string.Empty, linkRecording.Link);
        }

        [Fact]
        public void CaptureBrowserIsCreatedRecreatedForNewArgumentsOrNavigated()
        {
            // NoSandbox in LaunchParams becomes --no-sandbox on the command line.
            var siteBrowser = new SiteHintBrowser { Id = "WebView2", JavascriptCodeToInject = "hook();", LaunchParams = new LaunchParams { NoSandbox = true } };
            var browser = new InMemoryCaptureBrowser();

            // The first call creates the browser and keeps the same LaunchParams object as
            // PreLaunchParams.
            InternalBrowserOperations.CreateCaptureBrowser(siteBrowser, browser, "https://tube.com/a");
            Assert.Equal((1, "--no-sandbox", "hook();", "https://tube.com/a"), (browser.CreatedCount, browser.CommandLine, browser.JavaScriptCode, browser.Url));
            Assert.Same(siteBrowser.LaunchParams, siteBrowser.PreLaunchParams);

            // LaunchParams are unchanged, so only the script and URL change. CreatedCount stays 1
            // and the browser navigates, which lets it go back.
            siteBrowser.JavascriptCodeToInject = "hook2();";
            InternalBrowserOperations.CreateCaptureBrowser(siteBrowser, browser, "https://tube.com/b");
            Assert.Equal((1, "hook2();", "https://tube.com/b"), (browser.CreatedCount, browser.JavaScriptCode, browser.Url));
            Assert.True(browser.BrowserCanGoBack());

            // New LaunchParams differ from PreLaunchParams, so the browser is created a second
            // time with the added flag. No URL is given, so Url is empty.
            siteBrowser.LaunchParams = new LaunchParams { NoSandbox = true, ForceFullHD = true };
            InternalBrowserOperations.CreateCaptureBrowser(siteBrowser, browser);
            Assert.Equal((2, "--no-sandbox --force-fullhd", string.Empty), (browser.CreatedCount, browser.CommandLine, browser.Url));

            // After Reset the browser is created again even with unchanged parameters, bringing
            // the count to 3.
            browser.Reset();
            InternalBrowserOperations.CreateCaptureBrowser(siteBrowser, browser, "https://tube.com/c");
            Assert.Equal(3, browser.CreatedCount);
        }
    }
}
