/*
 * Tests LinksResolver and UrlChecker. LinksResolver splits pasted text into unique links, finds
 * site hints by link or source key, and classifies links by domain. It also resolves link
 * descriptions from a model's LinkDescriptions. UrlChecker validates and normalises typed
 * addresses.
 */
using ZenroRa.Shared.DownloadLinks;
using System.Linq;
using System.Threading.Tasks;
using Capture;
using TormeraComponents;
using Xunit;

namespace ZenroRa.Tests
{
    public class LinksTests
    {
        [Fact]
        public void UniqueLinksComeFromPastedTextWithCrLfAndRepeats()
        {
            // CRLF, LF and the blank line between them are split apart, and the repeated a.example
            // link is kept once. The result is sorted so the test does not depend on the order
            // returned.
            var links = LinksResolver.GetUniqueLinks("https://a.example/1\r\nhttps://b.example/2\r\n\r\nhttps://a.example/1\n");

            Assert.Equal(new[] { "https://a.example/1", "https://b.example/2" }, links.OrderBy(l => l));
        }

        [Fact]
        public void SiteIsFoundByLinkWithTheComToLinkRetry()
        {
            var engine = new Engine();
            var clips = engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording);
            // music.com is registered, but the site's key is music.link. Finding Music from a
            // music.com link therefore needs the com-to-link retry.
            var music = new SiteSessionInfo { GroupName = "Music", SiteSourceKey = "music.link" };
            engine.Audio.Sites.Add(music);
            engine.Model.DomainRecognizer.RegisterDomain("music.com", "music.com");

            Assert.Same(clips, LinksResolver.GetSiteHintByLink(false, "https://www.clips.com/v/1", engine.Model, false));
            Assert.Null(clips.SiteUrl);
            Assert.Same(music, LinksResolver.GetSiteHintByLink(true, "https://music.com/a", engine.Model, true));
            Assert.Equal("https://music.com/a", music.SiteUrl);
            // A video site is not found when the audio list is searched.
            Assert.Null(LinksResolver.GetSiteHintByLink(true, "https://clips.com/v/1", engine.Model, false));
            Assert.True(LinksResolver.IsSiteHintBySourceKeyExist(false, "clips.com", engine.Model));
            // A null source key gives false.
            Assert.False(LinksResolver.IsSiteHintBySourceKeyExist(false, null, engine.Model));
        }

        [Fact]
        public void LinkTypeFollowsTheDomainOfTheLink()
        {
            var engine = new Engine();
            var clips = engine.AddSite(false, "clips.com", "Clips", CaptureSessionMethod.VideoRecording, directDownload: true);
            engine.AddSite(false, "tube.com", "Tube", CaptureSessionMethod.VideoRecording);

            // A direct-download domain gives DirectLink. Another registered domain gives
            // StreamRecording, even with an m. prefix. An unregistered domain, or a null site,
            // gives Unknown.
            Assert.Equal(LinkType.DirectLink, LinksResolver.GetLinkType("https://clips.com/v/1", engine.Model));
            Assert.Equal(LinkType.StreamRecording, LinksResolver.GetLinkType("https://m.tube.com/v/1", engine.Model));
            Assert.Equal(LinkType.Unknown, LinksResolver.GetLinkType("https://unknown.org/", engine.Model));
            Assert.Equal(LinkType.DirectLink, LinksResolver.GetLinkType(clips, engine.Model));
            Assert.Equal(LinkType.Unknown, LinksResolver.GetLinkType((SiteSessionInfo)null, engine.Model));
        }

        [Fact]
        public async Task LinkDescriptionsAreResolvedAsynchronously()
        {
            var engine = new Engine();
            // The one alternative quality format makes this description valid; the same URL
            // without formats is not valid.
            var description = new LinkDescription { Url = "https://clips.com/v/1", AlternativeQualityFormats = { new AlternativeQualityFormat { VideoWidth = 1280 } } };
            engine.Video.LinkDescriptions[description.Url] = description;
            engine.Audio.LinkDescriptions[description.Url] = description;

            var resolved = await LinksResolver.GetLinkDescriptionAsync(description.Url, engine.Video, ResolvingMode.Preview);
            Assert.Same(description, resolved);
            Assert.True(LinksResolver.IsLinkDescriptionValid(resolved));
            Assert.False(LinksResolver.IsLinkDescriptionValid(new LinkDescription { Url = description.Url }));
            Assert.Null(await LinksResolver.GetLinkDescriptionAsync("https://clips.com/v/2", engine.Video, ResolvingMode.Preview));

            // Two links are asked for but only the first has a description, so the result holds
            // just that one.
            var several = await LinksResolver.GetMultipeLinksDescriptionAsync(description.Url + "\r\nhttps://clips.com/v/2", engine.Audio, ResolvingMode.Full);
            Assert.Same(description, Assert.Single(several));
        }

        [Fact]
        public void UrlCheckerMarksGoodAndBadAddressesAndKeepsTheNormalForm()
        {
            var good = new UrlChecker(" clips.com/v/1 ");
            Assert.True(good.IsUrlCorrect);
            Assert.Equal("http://clips.com/v/1", good.Url);

            var bad = new UrlChecker("not a url");
            Assert.False(bad.IsUrlCorrect);
            // An invalid address is kept exactly as typed.
            Assert.Equal("not a url", bad.Url);

            // Setting Url checks it again. A bare host gains a trailing slash.
            bad.Url = "https://tube.com";
            Assert.True(bad.IsUrlCorrect);
            Assert.Equal("https://tube.com/", bad.Url);
        }
    }
}
