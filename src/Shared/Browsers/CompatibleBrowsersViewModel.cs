/*
 * Builds the list of browsers a capture session may record with and keeps the user's choice in
 * sync with the video data model and config. Construction gathers SiteHintBrowsers from the
 * session and wraps each one as a CompatibleBrowser. It then exposes them through a view grouped
 * by IsInternal and applies the configured preselection. Every selection path ends in
 * SelectBrowser(CompatibleBrowser), which stores the browser id and the internal or external type
 * on the data model and saves the id in config as the last selected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using TormeraComponents;
using Capture;
using ManagedInterfaces;

namespace ZenroRa.Shared.Browsers
{
    public class CompatibleBrowsersViewModel : BindableObject
    {
        private CaptureSessionInfo captureSessionInfo;
        private ICaptureVideoDataModel videoDataModel;
        private ICaptureVideoConfig config;

        private CollectionView browsersView;
        private CompatibleBrowser selectedBrowser;

        public CollectionView BrowsersView
        {
            get
            {
                return this.browsersView;
            }
            set
            {
                this.SetAndNotify(ref this.browsersView, value, "BrowsersView");
            }
        }

        public CompatibleBrowser SelectedBrowser
        {
            get
            {
                return this.selectedBrowser;
            }
            private set
            {
                this.SetAndNotify(ref this.selectedBrowser, value, "SelectedBrowser");
            }
        }

        /// <summary>
        /// Computed on each read, but when the selection changes, only the name SelectedBrowser is
        /// notified.
        /// </summary>
        public bool HasSelectedBrowser
        {
            get
            {
                return this.SelectedBrowser != null;
            }
        }

        public bool IsSelectedBrowserInternal
        {
            get
            {
                return this.SelectedBrowser != null && this.SelectedBrowser.IsInternal;
            }
        }

        public List<CompatibleBrowser> Browsers { get; } = new List<CompatibleBrowser>();

        public CompatibleBrowsersViewModel(ICaptureVideoDataModel videoDataModel, CaptureSessionInfo captureSessionInfo)
        {
            this.captureSessionInfo = captureSessionInfo;
            this.videoDataModel = videoDataModel;
            this.config = videoDataModel.Config;
            this.Init();
        }

        private void Init()
        {
            foreach (var browser in this.GetBrowsers(this.videoDataModel, this.captureSessionInfo))
            {
                this.Browsers.Add(new CompatibleBrowser(browser));
            }

            // The default view is shared by every binding to the same Browsers list, so the
            // grouping added below applies to all of them.
            this.BrowsersView = CollectionViewSource.GetDefaultView(this.Browsers) as CollectionView;

            var sortDescription = new PropertyGroupDescription("IsInternal");
            // Naming the groups true and then false creates both groups in that order, so internal
            // browsers are listed first.
            sortDescription.GroupNames.Add(true);
            sortDescription.GroupNames.Add(false);
            this.BrowsersView.GroupDescriptions.Add(sortDescription);

            // handle preselect browser
            this.PreselectBrowser();
        }

        private List<SiteHintBrowser> GetBrowsers(ICaptureVideoDataModel videoDataModel, CaptureSessionInfo captureSessionInfo)
        {
            var browsers = new List<SiteHintBrowser>();

            // A null session yields an empty list.
            if (captureSessionInfo != null)
            {
                var internalBrowser = captureSessionInfo.InternalBrowser;
                if(internalBrowser != null)
                {
                    // Overwrites the install flag on the session's own internal-browser object
                    // with the WebView2 install state, so the check below and any later reads of
                    // that object see this value.
                    internalBrowser.IsInstalled = TormeraInfo.Instance.IsWebView2Installed;

                    if (internalBrowser.IsInstalled && !internalBrowser.IsProtected)
                    {
                        browsers.Add(captureSessionInfo.InternalBrowser);
                    }
                }

                // Only one further source is used: the queued items when recording is queued;
                // otherwise the session's explicit browser list without protected browsers;
                // otherwise, when the source key is AdaptiveStreaming (compared case-sensitively),
                // the browsers of all video site hints.
                if(captureSessionInfo.IsQueuedRecording)
                {
                    browsers.AddRange(videoDataModel.QueuedMode.QueuedItems.GetCompatibleBrowsers());
                }
                else if(captureSessionInfo.Browsers != null)
                {
                    browsers.AddRange(captureSessionInfo.Browsers.Where(browser => !browser.IsProtected));
                }
                else if(string.Equals(captureSessionInfo.SiteSourceKey, "AdaptiveStreaming"))
                {
                    browsers.AddRange(CompatibleBrowsersHelper.GetUniqueBrowsersFromAllVideoSiteHints(videoDataModel));
                }
            }

            return browsers;
        }

        private bool PreselectBrowser()
        {
            // Selects only when the configured id matches a listed browser; otherwise nothing is
            // selected and nothing is written to the data model or config.
            var browser = this.GetCompatibleBrowserById(this.config.PreselectedBrowserId);
            if(browser != null)
            {
                this.SelectBrowser(browser);
                return true;
            }

            return false;
        }

        private CompatibleBrowser GetCompatibleBrowserById(string browserId)
        {
            // Returns the first browser whose id is identical under ordinal comparison; an unknown
            // id gives null.
            return this.Browsers.FirstOrDefault(b => b.Id == browserId);
        }



        /// <summary>
        /// Priority order: the installed internal browser, then the last selected browser, then the
        /// system default, then the first in the list. With an empty list the selection is left
        /// unchanged.
        /// </summary>
        public void SelectRecommendedBrowserForRecording()
        {
            if (this.SelectInternalBrowser())
                return;

            if (this.SelectLastSelectedBrowser())
                return;

            if (this.SelectDefaultBrowser())
                return;

            if (this.Browsers.Count > 0)
                this.SelectBrowser(this.Browsers[0]);
        }

        private void SaveLastSelectedBrowser()
        {
            // When no browser is selected, an empty string is saved.
            this.config.LastSelectedBrowserId = this.SelectedBrowser?.Id ?? string.Empty;
        }

        private bool SetSelectedBrowserId(string browserId)
        {
            this.videoDataModel.SetSelectedBrowserId(browserId);
            return true;
        }

        public bool SelectInternalBrowser()
        {
            var browser = this.Browsers.FirstOrDefault(b => b.IsInternal && b.IsInstalled);
            if (browser != null)
            {
                this.SelectBrowser(browser);
                return true;
            }

            return false;
        }

        private bool SelectDefaultBrowser()
        {
            var browser = this.Browsers.FirstOrDefault(b => b.IsDefault);
            if (browser != null)
            {
                this.SelectBrowser(browser);
                return true;
            }

            return false;
        }

        private bool SelectLastSelectedBrowser()
        {
            var browser = this.GetCompatibleBrowserById(this.config.LastSelectedBrowserId);
            if(browser != null)
            {
                this.SelectBrowser(browser);
                return true;
            }

            return false;
        }

        public void SelectBrowser(string browserId)
        {
            // An unknown id selects null: the selection is cleared, an empty id and the EXTERNAL
            // type go to the data model, and an empty last-selected id is saved.
            this.SelectBrowser(this.GetCompatibleBrowserById(browserId));
        }

        public void SelectBrowser(CompatibleBrowser browser)
        {
            if (this.SelectedBrowser == null || this.SelectedBrowser != browser)
            {
                this.SelectedBrowser = browser;
            }

            // These writes run even when the same browser is selected again, so the data model and
            // config are refreshed on every call.
            this.SetSelectedBrowserId(this.SelectedBrowser?.Id ?? string.Empty);
            // Example: selecting the internal browser sends INTERNAL, while any other browser, or
            // none, sends EXTERNAL.
            this.videoDataModel.SetVideoRecordingBrowserType(
                this.SelectedBrowser != null && this.SelectedBrowser.IsInternal ? VideoRecordingBrowserType.INTERNAL : VideoRecordingBrowserType.EXTERNAL
            );

            this.SaveLastSelectedBrowser();
        }

        public bool ContainsBrowserWithId(string browserId)
        {
            return this.Browsers.Any(b => b.Id == browserId);
        }
    }
}
