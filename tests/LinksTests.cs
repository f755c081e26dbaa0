using ZenroRa.Shared.DownloadLinks;
using System.Linq;
using Xunit;

namespace ZenroRa.Tests
{
    public class LinksTests
    {
        [Fact]
        public void UniqueLinksComeFromPastedTextWithCrLfAndRepeats()
        {
            var links = LinksResolver.GetUniqueLinks("https://a.example/1\r\nhttps://b.example/2\r\n\r\nhttps://a.example/1\n");

            Assert.Equal(new[] { "https://a.example/1", "https://b.example/2" }, links.OrderBy(l => l));
        }
    }
}
