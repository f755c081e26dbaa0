/*
 * Feeds the page-event bindings the calls a page would make: tag JSON, playback state changes,
 * time updates and a skip-fragment notice. It then checks both the values the bindings report
 * afterwards and the notifications raised on the shared event hub singleton. Handlers are attached
 * to that singleton before the calls and detached in the finally block, so a failed assertion
 * cannot leave them subscribed for later tests.
 */
using System.Collections.Generic;
using ManagedInterfaces;
using Xunit;
using ZenroRa.Shared.WebView2;

namespace ZenroRa.Tests
{
    public class PageEventsTests
    {
        [Fact]
        public void PageEventsReachTheBindingsAndTheEventHub()
        {
            var bindings = new WebView2CaptureEventsBindings();
            var events = new List<string>();
            // Every handler appends a label to one list, so the last assertion checks that each
            // call raised an event and also the order in which they came.
            WebView2EventsHandler.TagsAsJSONInWebView2Detected onTags = s => events.Add("tags");
            // The playing-info event carries a change type, and its name is recorded; that is why
            // the expected list holds names such as PlaybackStarted and TimeUpdated.
            WebView2EventsHandler.PlayingInfoInWebView2Changed onPlaying = (s, type) => events.Add(type.ToString());
            WebView2EventsHandler.FragmentToSkipStartedDelegate onSkip = (s, title) => events.Add("skip " + title);
            WebView2EventsHandler.Instance.OnTagsAsJSONInWebView2Detected += onTags;
            WebView2EventsHandler.Instance.OnPlayingInfoInWebView2Changed += onPlaying;
            WebView2EventsHandler.Instance.OnFragmentToSkipStarted += onSkip;
            try
            {
                bindings.TagsDetectedAsJson("{\"Url\":\"https://tube.com/e/5\",\"ContentType\":\"Series\",\"Title\":\"Show\",\"SeasonNumber\":2,\"EpisodeNumber\":5,\"EpisodeTitle\":\"Pilot\",\"IsUrlGoodForBatchRecording\":true}");
                var tags = new WebView2CaptureTags();
                Assert.True(bindings.GetTags(tags));
                Assert.Equal(("https://tube.com/e/5", "Series", "Show", 2, 5, "Pilot", true),
                    (tags.Url, tags.ContentType, tags.Title, tags.SeasonNumber, tags.EpisodeNumber, tags.EpisodeTitle, tags.IsUrlGoodForBatchRecording));

                // Empty input still raises a tag event and resets the tags to defaults (Movie,
                // Unknown title) instead of keeping the series tags read just before.
                bindings.TagsDetectedAsJson("");
                bindings.GetTags(tags);
                Assert.Equal(("Movie", "Unknown title"), (tags.ContentType, tags.Title));

                // Malformed JSON is treated like empty input: defaults, season 0 and batch flag
                // false. It still raises an event, which is the third "tags" entry.
                bindings.TagsDetectedAsJson("{not json");
                bindings.GetTags(tags);
                Assert.Equal(("Movie", "Unknown title", "Unknown title", 0, false), (tags.ContentType, tags.Title, tags.EpisodeTitle, tags.SeasonNumber, tags.IsUrlGoodForBatchRecording));

                bindings.PlaybackStarted();
                // Times are cut to whole seconds, not rounded: 12.9 is reported as 12 and 100.4 as
                // 100.
                bindings.TimeUpdated(12.9, 100.4);
                var playing = new WebView2CapturePlayingInfo();
                bindings.GetPlayingInfo(playing);
                Assert.Equal((true, 12, 100), (playing.IsPlaying, playing.CurrentTime, playing.Duration));
                bindings.PlaybackPaused();
                bindings.PlaybackStopped();
                bindings.GetPlayingInfo(playing);
                Assert.False(playing.IsPlaying);
                bindings.FragmentToSkipStarted("Intro");

                Assert.Equal(new[] { "tags", "tags", "tags", "PlaybackStarted", "TimeUpdated", "PlaybackPaused", "PlaybackStopped", "skip Intro" }, events);
            }
            finally
            {
                // Unsubscribing here keeps the singleton free of this test's handlers whether or
                // not the assertions passed.
                WebView2EventsHandler.Instance.OnTagsAsJSONInWebView2Detected -= onTags;
                WebView2EventsHandler.Instance.OnPlayingInfoInWebView2Changed -= onPlaying;
                WebView2EventsHandler.Instance.OnFragmentToSkipStarted -= onSkip;
            }
        }
    }
}
