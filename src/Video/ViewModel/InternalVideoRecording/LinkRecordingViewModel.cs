/*
 * Decides whether a link's site supports internal recording and, when asked, keeps the link and
 * its site hint so the view can offer recording by link. A link is resolved to a site hint source
 * key, and the key to a CaptureSessionInfo, through LinksResolver and the capture data model. A
 * supported result stores the state only when setLinkInfo is true. An unsupported one always
 * clears it.
 */
using ZenroRa.Shared.DownloadLinks;
using Capture;
using ManagedInterfaces;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class LinkRecordingViewModel : BindableObject
    {
        private ICaptureDataModel captureDataModel;
        private bool canRecordByLink;

        public CaptureSessionInfo SiteHintInfo { get; private set; }

        public string Link { get; private set; } = string.Empty;

        public bool CanRecordByLink
        {
            get
            {
                return canRecordByLink;
            }
            set
            {
                SetAndNotify(ref canRecordByLink, value);
            }
        }

        public LinkRecordingViewModel(ICaptureDataModel captureDataModel)
        {
            this.captureDataModel = captureDataModel;
        }

        public bool IsInternalRecordingSupportedByLink(string link, bool setLinkInfo = false)
        {
            // The source key is resolved first and the check is passed on, so both entry points
            // share one rule.
            string siteHintSourceKey = LinksResolver.GetSiteHintSourceKey(link, captureDataModel);
            return IsInternalRecordingSupportedBySourceKey(link, siteHintSourceKey, setLinkInfo);
        }

        public bool IsInternalRecordingSupportedBySourceKey(string link, string siteHintSourceKey, bool setLinkInfo = false)
        {
            CaptureSessionInfo siteHintInfo = LinksResolver.GetSiteHint(false, siteHintSourceKey, captureDataModel);
            if (siteHintInfo != null && siteHintInfo.IsInternalRecordingSupported)
            {
                // Without setLinkInfo, a supported link returns true and leaves any earlier stored
                // link and hint as they were.
                if (setLinkInfo)
                {
                    SetLinkInfo(link, siteHintInfo);
                    CanRecordByLink = true;
                }

                return true;
            }

            // A failed check clears state stored by an earlier successful call, which also turns
            // CanRecordByLink off.
            Clean();
            return false;
        }

        public void Clean()
        {
            Link = string.Empty;
            SiteHintInfo = null;
            CanRecordByLink = false;
        }

        private void SetLinkInfo(string link, CaptureSessionInfo siteHintInfo)
        {
            Link = link;
            SiteHintInfo = siteHintInfo;
            // This writes into the hint object returned by the resolver, so the detected URL is
            // kept on that shared instance.
            SiteHintInfo.DetectedSiteUrl = link;
        }
    }
}
