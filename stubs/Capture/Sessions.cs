// Stand-in for the capture engine's sessions, recorded items and queue, and for the embedded capture
// browser (a renderer, not rebuilt): they keep in memory what they were told and started with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Capture
{
    public class CaptureSession
    {
        public bool IsSessionStarted { get; protected set; }
        public bool IsRecording { get; protected set; }

        public void StartCaptureSessionRecording() => this.IsRecording = true;

        public void stopCaptureSession()
        {
            this.IsRecording = false;
            this.IsSessionStarted = false;
        }
    }

    public class CapturedItemCore
    {
        public string Name { get; set; } = string.Empty;
        public string DownloadUrl { get; set; } = string.Empty;
        public string VideoFrameSize { get; set; } = string.Empty;
        /// <summary>
        /// The fragment being skipped now (an advertisement, an intro), empty when none.
        /// </summary>
        public string FragmentToSkip { get; private set; } = string.Empty;

        public void FragmentToSkipStarted(string fragmentTitle) => this.FragmentToSkip = fragmentTitle;

        public void FragmentToSkipStopped(string fragmentTitle) => this.FragmentToSkip = string.Empty;
    }

    public class CapturedItem
    {
        public CapturedItemCore CoreItem { get; set; } = new CapturedItemCore();
    }

    public class VideoSession : CaptureSession
    {
        public delegate void NewCurrentRecordingItemCreated(CapturedItem capturedItem, CaptureSessionMethod sessionMethod);

        private readonly CommonAudioVideoDataModel dataModel;
        private CapturedItem currentRecordingItem;

        public VideoSession(CommonAudioVideoDataModel dataModel, CaptureSessionMethod type)
        {
            this.dataModel = dataModel;
            this.Type = type;
        }

        public event NewCurrentRecordingItemCreated OnNewCurrentRecordingItemCreated;

        public CaptureSessionMethod Type { get; }
        public bool SessionActivatedByExternalLink { get; set; }
        public bool CanChangeRecordingSettings { get; set; } = true;
        public bool IsLockedWithRelatedMiniwindow { get; private set; }
        public Action SessionDisturbedEvent { get; private set; }
        public CaptureSessionInfo CurrentSessionInfo { get; private set; }
        public List<(CaptureSessionInfo SessionInfo, bool RunConfigurationWizard, bool StartRecording)> StartCalls { get; } =
            new List<(CaptureSessionInfo, bool, bool)>();

        /// <summary>
        /// Setting a new item tells the listeners about it; clearing the item means its recording
        /// finished, which the video data model reports.
        /// </summary>
        public CapturedItem CurrentRecordingItem
        {
            get => this.currentRecordingItem;
            set
            {
                bool finished = this.currentRecordingItem != null && value == null;
                this.currentRecordingItem = value;
                if (finished)
                {
                    (this.dataModel as CaptureVideoDataModel)?.NotifyActiveRecordingFinished();
                }
                else
                {
                    this.OnNewCurrentRecordingItemCreated?.Invoke(value, this.Type);
                }
            }
        }

        public bool HasActiveRecordingItems() => this.IsRecording && this.CurrentRecordingItem != null;

        public void LockActionsWithRelatedMiniwindow(bool lockActions) => this.IsLockedWithRelatedMiniwindow = lockActions;

        public void SetSessionDisturbedEvent(Action sessionDisturbed) => this.SessionDisturbedEvent = sessionDisturbed;

        /// <summary>
        /// Starts the session as the data model's active one, recording at once when asked.
        /// </summary>
        public void startCaptureSession(CaptureSessionInfo sessionInfo, bool runConfigurationWizard, bool startCaptureSessionRecording)
        {
            this.StartCalls.Add((sessionInfo, runConfigurationWizard, startCaptureSessionRecording));
            this.CurrentSessionInfo = sessionInfo;
            this.IsSessionStarted = true;
            this.IsRecording = startCaptureSessionRecording;
            this.dataModel.ActiveSession = this;
        }
    }

    public interface IPickVideoSession
    {
        bool WorkingInLiveStemingMode { get; }
        bool WorkingInInternalRecordingMode { get; set; }
    }

    public class PickVideoSession : VideoSession, IPickVideoSession
    {
        public PickVideoSession(CommonAudioVideoDataModel dataModel, CaptureSessionMethod type) : base(dataModel, type)
        {
        }

        public bool WorkingInLiveStemingMode { get; set; }
        public bool WorkingInInternalRecordingMode { get; set; }
    }

    public class QueuedItem
    {
        public string Url { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string PortalName { get; set; } = string.Empty;
        public List<SiteHintBrowser> CompatibleBrowsers { get; set; } = new List<SiteHintBrowser>();
    }

    public class QueuedItems : List<QueuedItem>
    {
        /// <summary>
        /// The browsers that can record the queued items, each once.
        /// </summary>
        public List<SiteHintBrowser> GetCompatibleBrowsers() => this.SelectMany(i => i.CompatibleBrowsers).Distinct().ToList();
    }

    public class CaptureVideoQueuedRecording
    {
        private readonly CommonAudioVideoDataModel dataModel;
        private Action queueEnded;

        public CaptureVideoQueuedRecording(CommonAudioVideoDataModel dataModel)
        {
            this.dataModel = dataModel;
        }

        public QueuedItems QueuedItems { get; } = new QueuedItems();
        public bool HasQueuedItems => this.QueuedItems.Count > 0;
        /// <summary>
        /// The engine's queue starts at once here, so it is never seen starting.
        /// </summary>
        public bool IsStarting => false;
        public bool IsStarted { get; private set; }
        public bool IsRunning => this.IsStarted;

        /// <summary>
        /// Queues the link with the browsers of the site named portalName.
        /// </summary>
        public Task AddItemToQueueAsync(string url, string title, string portalName, bool checkIfUserLoggedIn)
        {
            var site = this.dataModel.Sites.FirstOrDefault(s => s.SiteName == portalName);
            this.QueuedItems.Add(new QueuedItem { Url = url, Title = title, PortalName = portalName, CompatibleBrowsers = site?.Browsers ?? new List<SiteHintBrowser>() });
            return Task.CompletedTask;
        }

        public void Start(VideoSession videoSession, string browserId, LaunchParams launchParams, ICaptureBrowser captureBrowser, Action started, Action ended)
        {
            this.queueEnded = ended;
            this.IsStarted = true;
            started();
        }

        /// <summary>
        /// Drops the item being recorded; when none is left the queue has ended.
        /// </summary>
        public void SkipCurrentTrack()
        {
            if (this.HasQueuedItems)
            {
                this.QueuedItems.RemoveAt(0);
            }
            if (!this.HasQueuedItems && this.IsStarted)
            {
                this.IsStarted = false;
                this.queueEnded?.Invoke();
            }
        }

        public void Stop()
        {
            this.IsStarted = false;
        }
    }

    /// <summary>
    /// The embedded browser control that records a page.
    /// </summary>
    public interface ICaptureBrowser
    {
        bool AnyBrowsersCreated();
        bool IsCaptureBrowserCreated();
        bool AreCommandLineArgumentsEquals(string commandLine);
        void CreateCaptureBrowser(string commandLine, string javaScriptCode, string url);
        void CloseCaptureBrowser(bool closeEnvironment, bool waitForExit);
        void SetJSCode(string javaScriptCode);
        void RunJSCode(string javaScriptCode);
        void NavigateToUrl(string url);
        bool BrowserCanGoBack();
        bool BrowserCanGoForward();
        bool BrowserCanReload();
        void BrowserGoBack();
        void BrowserGoForward();
        void BrowserReload();
        void Reset();
    }

    /// <summary>
    /// Stand-in of the browser control: keeps whether a browser exists, its command line and script,
    /// the page it shows and the history. Reset gives up the capture page but keeps the browser.
    /// </summary>
    public class InMemoryCaptureBrowser : ICaptureBrowser
    {
        private readonly Stack<string> back = new Stack<string>();
        private readonly Stack<string> forward = new Stack<string>();
        private bool anyBrowserCreated;
        private bool captureBrowserCreated;

        public string CommandLine { get; private set; } = string.Empty;
        public string JavaScriptCode { get; private set; } = string.Empty;
        public string Url { get; private set; } = string.Empty;
        public int CreatedCount { get; private set; }

        public bool AnyBrowsersCreated() => this.anyBrowserCreated;

        public bool IsCaptureBrowserCreated() => this.captureBrowserCreated;

        public bool AreCommandLineArgumentsEquals(string commandLine) => this.CommandLine == commandLine;

        public void CreateCaptureBrowser(string commandLine, string javaScriptCode, string url)
        {
            this.anyBrowserCreated = true;
            this.captureBrowserCreated = true;
            this.CreatedCount++;
            this.CommandLine = commandLine ?? string.Empty;
            this.JavaScriptCode = javaScriptCode ?? string.Empty;
            this.ClearPage();
            if (!string.IsNullOrEmpty(url))
            {
                this.NavigateToUrl(url);
            }
        }

        public void CloseCaptureBrowser(bool closeEnvironment, bool waitForExit)
        {
            this.anyBrowserCreated = false;
            this.captureBrowserCreated = false;
            this.CommandLine = string.Empty;
            this.ClearPage();
        }

        public void SetJSCode(string javaScriptCode) => this.JavaScriptCode = javaScriptCode ?? string.Empty;

        public void RunJSCode(string javaScriptCode)
        {
        }

        public void NavigateToUrl(string url)
        {
            if (!string.IsNullOrEmpty(this.Url))
            {
                this.back.Push(this.Url);
            }
            this.forward.Clear();
            this.Url = url ?? string.Empty;
        }

        public bool BrowserCanGoBack() => this.back.Count > 0;

        public bool BrowserCanGoForward() => this.forward.Count > 0;

        public bool BrowserCanReload() => !string.IsNullOrEmpty(this.Url);

        public void BrowserGoBack()
        {
            if (this.BrowserCanGoBack())
            {
                this.forward.Push(this.Url);
                this.Url = this.back.Pop();
            }
        }

        public void BrowserGoForward()
        {
            if (this.BrowserCanGoForward())
            {
                this.back.Push(this.Url);
                this.Url = this.forward.Pop();
            }
        }

        public void BrowserReload()
        {
        }

        public void Reset()
        {
            this.captureBrowserCreated = false;
            this.ClearPage();
        }

        private void ClearPage()
        {
            this.Url = string.Empty;
            this.back.Clear();
            this.forward.Clear();
        }
    }
}
