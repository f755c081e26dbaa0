/*
 * Maps links to site hints, link types and link descriptions through the capture data models. The
 * async wrappers run the synchronous data model calls on the thread pool. A site hint lookup goes
 * from URL to source key through DomainRecognizer, then to the audio or video FindSite. If that
 * finds nothing, it retries once with ".com" replaced by ".link". Link type uses the same source
 * key together with IsDirectDownloadSupported.
 */
using Capture;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelsaTra.Utils;

namespace ZenroRa.Shared.DownloadLinks
{
    public static class LinksResolver
    {
        /// <summary>
        /// Task.Run moves the blocking resolve off the caller's thread; any exception it throws
        /// surfaces at the await.
        /// </summary>
        public static async Task<List<LinkDescription>> GetMultipeLinksDescriptionAsync(string link, ICaptureAudioDataModel audioDataModel, ResolvingMode resolvingMode)
        {
            var linksDescription = await Task.Run(() => audioDataModel.GetMultipeLinksDescription(link, resolvingMode));
            return linksDescription;
        }
        public static async Task<LinkDescription> GetLinkDescriptionAsync(string link, CommonAudioVideoDataModel audioVideoDataModel, ResolvingMode resolvingMode)
        {
            var linkDescription = await Task.Run(() => audioVideoDataModel.GetLinkDescription(link, resolvingMode));
            return linkDescription;
        }
        public static bool IsSiteHintBySourceKeyExist(bool isAudio, string siteHintSourceKey, ICaptureDataModel captureDataModel)
        {
            return GetSiteHint(isAudio, siteHintSourceKey, captureDataModel) != null;
        }

        /// <summary>
        /// With changeSiteUrl set, the found hint object itself has its SiteUrl overwritten with
        /// the link.
        /// </summary>
        public static SiteSessionInfo GetSiteHintByLink(bool isAudio, string link, ICaptureDataModel captureDataModel, bool changeSiteUrl = false)
        {
            var sourceKey = LinksResolver.GetSiteHintSourceKey(link, captureDataModel);
            var siteHint = LinksResolver.GetSiteHint(isAudio, sourceKey, captureDataModel);
            if (changeSiteUrl && siteHint != null)
            {
                siteHint.SiteUrl = link;
            }
            return siteHint;
        }

        public static string GetSiteHintSourceKey(string url, ICaptureDataModel captureDataModel)
        {
            var siteHintSourceKey = captureDataModel.DomainRecognizer.GetSiteHintSourceKey(url);
            return siteHintSourceKey;
        }

        public static SiteSessionInfo GetSiteHint(bool isAudio, string siteHintSourceKey, ICaptureDataModel captureDataModel)
        {
            var siteHint = isAudio ? captureDataModel.AudioDataModel.FindSite(siteHintSourceKey) : captureDataModel.VideoDataModel.FindSite(siteHintSourceKey);
            // A null or empty key gives no hint and no retry.
            if (siteHint == null && !string.IsNullOrEmpty(siteHintSourceKey) && siteHintSourceKey.Contains(".com"))
            {
                // Replace changes every ".com"; for example "video.com" becomes "video.link" for
                // the second FindSite.
                var siteHintSourceKey2 = siteHintSourceKey.Replace(".com", ".link");
                siteHint = isAudio ? captureDataModel.AudioDataModel.FindSite(siteHintSourceKey2) : captureDataModel.VideoDataModel.FindSite(siteHintSourceKey2);
            }
            return siteHint;
        }

        /// <summary>
        /// Valid means non-null, a non-empty Url and at least one alternative quality format.
        /// </summary>
        public static bool IsLinkDescriptionValid(LinkDescription linkDescription)
        {
            return linkDescription != null && !string.IsNullOrEmpty(linkDescription.Url) && linkDescription.AlternativeQualityFormats != null && linkDescription.AlternativeQualityFormats.Count > 0;
        }

        /// <summary>
        /// A null or empty source key gives Unknown; otherwise the result is DirectLink if the
        /// domain supports direct download, else StreamRecording.
        /// </summary>
        public static LinkType GetLinkType(string url, ICaptureDataModel captureDataModel)
        {
            var sourceKey = GetSiteHintSourceKey(url, captureDataModel);
            if (!string.IsNullOrEmpty(sourceKey))
            {
                var isDirectLink = captureDataModel.DomainRecognizer.IsDirectDownloadSupported(sourceKey);
                if (!isDirectLink)
                {
                    return LinkType.StreamRecording;
                }
                return LinkType.DirectLink;
            }
            return LinkType.Unknown;
        }

        /// <summary>
        /// Same rule as the URL overload, keyed on the hint's own SiteSourceKey.
        /// </summary>
        public static LinkType GetLinkType(SiteSessionInfo siteHint, ICaptureDataModel captureDataModel)
        {
            if (siteHint != null && !string.IsNullOrEmpty(siteHint.SiteSourceKey))
            {
                var isDirectLink = captureDataModel.DomainRecognizer.IsDirectDownloadSupported(siteHint.SiteSourceKey);
                if (!isDirectLink)
                {
                    return LinkType.StreamRecording;
                }
                return LinkType.DirectLink;
            }
            return LinkType.Unknown;
        }

        /// <summary>
        /// Splits on CR and LF with empty entries removed, so "a\r\nb\na" gives "a" and "b". Lines
        /// are not trimmed, so "a " and "a" stay distinct. HashSet does not promise to keep input
        /// order.
        /// </summary>
        public static List<string> GetUniqueLinks(string info)
        {
            var links = new List<string>();
            if (!string.IsNullOrEmpty(info))
            {
                links = new HashSet<string>(info.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries)).ToListIfNeeded();
            }
            return links;
        }
    }
}
