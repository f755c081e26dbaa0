/*
 * Collects the installed, unprotected browsers named by the capture sites of the video data model,
 * with duplicates removed.
 */
using System.Collections.Generic;
using System.Linq;
using Capture;

namespace ZenroRa.Shared.Browsers
{
    public static class CompatibleBrowsersHelper
    {
        public static List<SiteHintBrowser> GetUniqueBrowsersFromAllVideoSiteHints(ICaptureVideoDataModel videoDataModel)
        {
            var browsers = new HashSet<SiteHintBrowser>();

            // The data model must be a CommonAudioVideoDataModel, otherwise this cast throws
            // InvalidCastException.
            var sites = ((CommonAudioVideoDataModel)videoDataModel).GetCaptureSites();
            if(sites.Any())
            {
                foreach(var site in sites)
                {
                    // The HashSet merges browsers that SiteHintBrowser's equality treats as the
                    // same, and the order of the returned list is unspecified.
                    browsers.UnionWith(GetSiteHintBrowsers(site));
                }
            }

            return browsers.ToList();
        }


        private static List<SiteHintBrowser> GetSiteHintBrowsers(SiteSessionInfo siteHint)
        {
            // A null site, or one with a null or empty browser list, contributes nothing.
            if (siteHint != null && siteHint.Browsers != null && siteHint.Browsers.Any())
            {
                return siteHint.Browsers.Where(browser => browser.IsInstalled && !browser.IsProtected).ToList();
            }
            else
                return new List<SiteHintBrowser>();
        }
    }
}
