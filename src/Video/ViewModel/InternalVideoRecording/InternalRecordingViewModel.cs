/*
 * Coordinates video recording inside an embedded browser. InternalRecordingViewModel owns the
 * panel, window, queue and navigation view models, moves RecordingState between Inactive, Preview,
 * NormalRecording and QueueRecording, and relays browser player events to the preview and control
 * panels. Callers must supply the browser-control and window factories through
 * SetFuncGetNewCaptureBrowserControl and SetFuncGetNewInternalRecordingWindow before any path that
 * creates them. Preview is entered through StartPreview, usually via StartBrowsing or
 * StartBrowsingByLink, and recording through RecordNow or RecordQueueNow; CancelPreview and
 * StopRecording return to Inactive. When the data model reports a finished recording, a background
 * countdown stops recording unless it ended meanwhile or active items remain.
 * BrowserNavigationComponent mirrors the shared capture browser's URL and button state, and
 * BrowserHoldersViewModel moves the single browser control between holders.
 */
using ManagedInterfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZenroRa.Shared.CaptureOperations;
using BelsaTra.Utils;
using TormeraComponents.TaskDialogs;
using ZenroRa.Video.Model.Enums;
using Capture;
using ZenroRa.Shared.DownloadLinks;
using DataContracts.Enums;
using ZenroRa.Shared.WebView2;
using ZenroRa.Video.ViewModel.RecordingSession;
using Utils.Win;
namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    /// <summary>
    /// The child view models built in the constructor receive this instance and call back into it,
    /// for example BrowserNavigationComponent reads CaptureBrowser and PreviewPanel from it.
    /// </summary>
    public class InternalRecordingViewModel : ManagedInterfaces.BindableObject
    {
        /// <summary>
        /// Countdown used after a finished recording in single-video mode; SetAutoStopTimeOut picks
        /// between this and the all-episodes value.
        /// </summary>
        private const int AutoStopVideoRecordingAfterTimeout = 20000; //20 seconds;
        /// <summary>
        /// Used only when all-episodes recording is both enabled and selected in the preview panel;
        /// 60000 ms gives sixty one-second checks.
        /// </summary>
        private const int AutoStopAllEpisodesRecordingAfterTimeout = 60000; //1 minute;

        /// <summary>
        /// Each auto-stop loop counts down its own copy in 1000 ms steps, so every finish event
        /// waits the whole period. Only SetAutoStopTimeOut changes it.
        /// </summary>
        private int autoStopTimeOut = AutoStopVideoRecordingAfterTimeout;
        /// <summary>
        /// Read by IsRecordingActive and StopAny to decide what is running; written only through
        /// RecordingState so bindings are notified.
        /// </summary>
        private InternalRecordingState recordingState;
        /// <summary>
        /// Set together with ActiveVideoSession in SetActiveSession; HasActiveRecordingItems tests
        /// it before touching the session.
        /// </summary>
        private bool hasActiveVideoSession = false;
        /// <summary>
        /// Set together with ActiveSessionInfo in SetActiveSessionInfo; the preview AddToQueue
        /// reads it to choose between the site name and an empty source name.
        /// </summary>
        private bool hasActiveSessionInfo = false;
        private ICaptureDataModel captureDataModel;
        private VideoSiteHintsSettingsManager settingsManager;
        private VideoSession activeVideoSession;
        private CaptureSessionInfo activeSessionInfo;
        /// <summary>
        /// Factory supplied by the view; it must be set before GetNewCaptureBrowserControl is
        /// called, because that method invokes it directly.
        /// </summary>
        private Func<UIElement> FuncGetNewCaptureBrowserControl = null;

        public ICaptureVideoDataModel VideoDataModel { get; private set; }
        public VideoRecordingBase VideoRecording { get; private set; }
        public InternalRecordingState RecordingState
        {
            get => recordingState;
            private set => SetAndNotify(ref recordingState, value);
        }

        public VideoSession ActiveVideoSession
        {
            get => activeVideoSession;
            private set => SetAndNotify(ref activeVideoSession, value);
        }
        public bool HasActiveVideoSession
        {
            get => hasActiveVideoSession;
            private set => SetAndNotify(ref hasActiveVideoSession, value);
        }
        public bool HasActiveSessionInfo
        {
            get => hasActiveSessionInfo;
            private set => SetAndNotify(ref hasActiveSessionInfo, value);
        }
        public CaptureSessionInfo ActiveSessionInfo
        {
            get => activeSessionInfo;
            private set => SetAndNotify(ref activeSessionInfo, value);
        }
        public LinkRecordingViewModel LinkRecording { get; }
        /// <summary>
        /// Set only by GetNewCaptureBrowserControl, to the created control when it implements
        /// ICaptureBrowser and to null otherwise; CancelPreview, ShowQueue, StopRecording and
        /// SetupSpecialBrowserSettings call it directly and so expect it to be set.
        /// </summary>
        public ICaptureBrowser CaptureBrowser { get; private set; } = null;
        public BrowserNavigationComponent BrowserNavigation { get; }
        public InternalQueueRecordingViewModel QueueRecording { get; }
        public InternalRecordingControlPanelViewModel ControlPanel { get; }
        public InternalRecordingPreviewPanelViewModel PreviewPanel { get; }
        public InternalRecordingWindowViewModel RecordingWindow { get; }
        public InternalRecordingShieldWindowViewModel ShieldWindow { get; }
        public BrowserHoldersViewModel BrowserHolders { get; }
        public InternalRecordingCommands Commands { get; }

        /// <summary>
        /// Builds every child view model first, then attaches the handlers, since each handler
        /// forwards to PreviewPanel, ControlPanel or ActiveVideoSession.
        /// </summary>
        public InternalRecordingViewModel(ICaptureDataModel captureDataModel, VideoSiteHintsSettingsManager settingsManager)
        {
            this.captureDataModel = captureDataModel;
            this.settingsManager = settingsManager;

            VideoDataModel = captureDataModel.VideoDataModel;
            VideoRecording = captureDataModel.VideoDataModel.VideoRecording;

            LinkRecording = new LinkRecordingViewModel(captureDataModel);
            BrowserNavigation = new BrowserNavigationComponent(this);
            QueueRecording = new InternalQueueRecordingViewModel(this);
            PreviewPanel = new InternalRecordingPreviewPanelViewModel(this);
            ControlPanel = new InternalRecordingControlPanelViewModel(VideoDataModel);
            RecordingWindow = new InternalRecordingWindowViewModel(this);
            ShieldWindow = new InternalRecordingShieldWindowViewModel();
            BrowserHolders = new BrowserHoldersViewModel(this);

            Commands = new InternalRecordingCommands(this);

            // Starts the auto-stop countdown in VideoDataModel_OnActiveRecordingFinished each time
            // the data model raises this event.
            VideoDataModel.OnActiveRecordingFinished += VideoDataModel_OnActiveRecordingFinished;

            // Detections from page scripts arrive through the process-wide WebView2EventsHandler
            // instance rather than through CaptureBrowser.
            WebView2EventsHandler.Instance.OnTagsAsJSONInWebView2Detected += WebView2EventsHandler_OnTagsAsJSONInWebView2Detected;
            WebView2EventsHandler.Instance.OnPlayingInfoInWebView2Changed += WebView2EventsHandler_OnPlayingInfoInWebView2Changed;
            WebView2EventsHandler.Instance.OnFragmentToSkipStarted += WebView2EventsHandler_OnFragmentToSkipStarted;
            WebView2EventsHandler.Instance.OnFragmentToSkipStopped += WebView2EventsHandler_OnFragmentToSkipStopped;
        }

        /// <summary>
        /// Forwards the tag detection, with its sender unchanged, to the preview panel.
        /// </summary>
        private void WebView2EventsHandler_OnTagsAsJSONInWebView2Detected(IWebView2EventsBindings sender)
        {
            PreviewPanel.NotifyTagsDetected(sender);
        }

        /// <summary>
        /// Routes player events: playback start, stop, pause and resume go to the preview panel, and
        /// playback time goes to the control panel.
        /// </summary>
        private void WebView2EventsHandler_OnPlayingInfoInWebView2Changed(IWebView2EventsBindings sender, WebView2PlayingInfoEventType playingInfoEventType)
        {
            // Event types not listed fall through the switch and are ignored.
            switch (playingInfoEventType)
            {
                case WebView2PlayingInfoEventType.PlaybackStarted:
                case WebView2PlayingInfoEventType.PlaybackStopped:
                case WebView2PlayingInfoEventType.PlaybackPaused:
                case WebView2PlayingInfoEventType.PlaybackResumed:
                    PreviewPanel.NotifyPlayingInfoChanged(sender, playingInfoEventType);
                    break;

                case WebView2PlayingInfoEventType.TimeUpdated:
                    ControlPanel.NotifyTimeUpdated(sender);
                    break;
            }
        }

        /// <summary>
        /// Does nothing while no video session is active, as in preview or before SetActiveSession.
        /// </summary>
        private void WebView2EventsHandler_OnFragmentToSkipStarted(IWebView2EventsBindings sender, string fragmentTitle)
        {
            if (ActiveVideoSession?.CurrentRecordingItem != null && ActiveVideoSession.CurrentRecordingItem.CoreItem != null)
            {
                ActiveVideoSession.CurrentRecordingItem.CoreItem.FragmentToSkipStarted(fragmentTitle);
            }
        }

        /// <summary>
        /// Same guard as the start handler: ignored unless the current recording item and its core
        /// item both exist.
        /// </summary>
        private void WebView2EventsHandler_OnFragmentToSkipStopped(IWebView2EventsBindings sender, string fragmentTitle)
        {
            if (ActiveVideoSession?.CurrentRecordingItem != null && ActiveVideoSession.CurrentRecordingItem.CoreItem != null)
            {
                ActiveVideoSession.CurrentRecordingItem.CoreItem.FragmentToSkipStopped(fragmentTitle);
            }
        }

        /// <summary>
        /// Runs the countdown on a thread-pool task, so the raising thread returns at once.
        /// Example: with autoStopTimeOut 20000 the loop waits twenty times 1000 ms, checking the
        /// state after each delay. After the full wait it stops only if recording is still active
        /// and the session reports no active recording items.
        /// </summary>
        private void VideoDataModel_OnActiveRecordingFinished()
        {
            Task.Run(async () =>
            {
                if (IsRecordingActive())
                {
                    var timeOut = autoStopTimeOut;
                    while (timeOut > 0)
                    {
                        await Task.Delay(1000);
                        timeOut -= 1000;

                        // Returns early when the state has left NormalRecording and
                        // QueueRecording, as after a manual stop, StopAny or another countdown
                        // that already stopped recording.
                        if (!IsRecordingActive()) return;
                    }

                    // If the session still has active recording items, the countdown simply ends
                    // and recording keeps running.
                    if (IsRecordingActive() && !HasActiveRecordingItems())
                    {
                        // StopRecording works on windows and bound properties, so it is marshalled
                        // from the background task back to the UI dispatcher.
                        await UIDispatcher.BeginInvoke(() =>
                        {
                            StopRecording();
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Replaces any previously supplied browser factory.
        /// </summary>
        public void SetFuncGetNewCaptureBrowserControl(Func<UIElement> func)
        {
            FuncGetNewCaptureBrowserControl = func;
        }

        /// <summary>
        /// Each call creates a new control and replaces CaptureBrowser; BrowserHoldersViewModel
        /// calls it only when no holder has a control to hand over.
        /// </summary>
        public UIElement GetNewCaptureBrowserControl()
        {
            UIElement control = FuncGetNewCaptureBrowserControl.Invoke();
            // The as cast leaves CaptureBrowser null when the factory returns a control that is
            // not an ICaptureBrowser.
            CaptureBrowser = control as ICaptureBrowser;

            return control;
        }

        /// <summary>
        /// Does nothing when the data model refuses to start. Otherwise it resolves session info
        /// from the link, falling back to the given info, and launches a session of that info's
        /// method; if no info or no VideoSession for that method is found, it logs an error and
        /// shows an OK error dialog.
        /// </summary>
        public void StartRecordingByLink(string link, CaptureSessionInfo optionalCustomSessionInfo)//CapctureSessionInfo that for sure supports Internal mode
        {
            if (VideoDataModel.CanStartRecording())
            {
                CaptureSessionInfo sessionInfo = LinksResolver.GetSiteHintByLink(false, link, captureDataModel) ?? optionalCustomSessionInfo;

                if (sessionInfo != null)
                {
                    var activeVideoSession = VideoDataModel.GetCaptureSession(sessionInfo.Method) as VideoSession;

                    if (activeVideoSession != null)
                    {
                        // The session counts as link-activated only when the site supports
                        // internal recording, and only then is the link kept as DetectedSiteUrl;
                        // otherwise the URL is set empty.
                        activeVideoSession.SessionActivatedByExternalLink = sessionInfo.IsInternalRecordingSupported;
                        sessionInfo.DetectedSiteUrl = (activeVideoSession.SessionActivatedByExternalLink) ? link : string.Empty;

                        VideoSessionLauncher.LaunchCaptureSession(activeVideoSession, sessionInfo, VideoDataModel, settingsManager, this);
                        LogHelper.Info("InternalRecording", "StartRecordingByLink", "Recording was initiated by link: " + link);
                        // Returning here skips the error path, which is reached only when the info
                        // or a matching session is missing.
                        return;
                    }
                }

                LogHelper.Error("InternalRecording", "StartRecordingByLink", "CaptureSessionInfo does not exists for incoming url: " + link);
                TaskDialog.ShowMessage(GUIUtils.GetStringResource("Capture_SessionInfoForUrlNotPresent_Text"), null, TormeraComponents.TaskDialogs.TaskDialogCommonButtons.OK,
                    TormeraComponents.TaskDialogs.TaskDialogIcon.Error, null);
            }
        }

        /// <summary>
        /// Unlike StartRecordingByLink, it does not check CanStartRecording and always stores the
        /// link as DetectedSiteUrl before entering preview; session info must resolve from the link
        /// or from the optional argument.
        /// </summary>
        public void StartBrowsingByLink(string link, CaptureSessionInfo optionalCustomSessionInfo)
        {
            CaptureSessionInfo sessionInfo = LinksResolver.GetSiteHintByLink(false, link, captureDataModel) ?? optionalCustomSessionInfo; //CapctureSessionInfo that for sure supports BrowseOnly mode
            sessionInfo.DetectedSiteUrl = link;
            SetActiveSessionInfo(sessionInfo);
            StartPreview();
            LogHelper.Info("InternalRecording", "StartBrowsingByLink", "Browsing was initiated by link: " + link);
        }

        /// <summary>
        /// A null or non-VideoSession active session clears ActiveVideoSession and its flag. The
        /// session info is replaced only when the session carries one, so an earlier
        /// ActiveSessionInfo otherwise stays.
        /// </summary>
        public void SetActiveSession()
        {
            ActiveVideoSession = VideoDataModel.ActiveSession as VideoSession;
            HasActiveVideoSession = ActiveVideoSession != null;

            if (ActiveVideoSession != null && ActiveVideoSession.CurrentSessionInfo != null)
            {
                SetActiveSessionInfo(ActiveVideoSession.CurrentSessionInfo);
            }
        }

        /// <summary>
        /// Null is accepted and clears HasActiveSessionInfo; the log then shows "Null" for the key.
        /// </summary>
        public void SetActiveSessionInfo(CaptureSessionInfo sessionInfo)
        {
            ActiveSessionInfo = sessionInfo;
            HasActiveSessionInfo = ActiveSessionInfo != null;

            LogHelper.Info("InternalRecording", "SetActiveSessionInfo", "CaptureSessionInfo with SiteSourceKey = " + (ActiveSessionInfo?.SiteSourceKey ?? "Null") + " was set");
        }

        /// <summary>
        /// Switches to the custom panel without making it visible and saves the scroll position,
        /// then marks Preview; no session or browser work happens here.
        /// </summary>
        public void StartPreview()
        {
            VideoDataModel.SetActivePanel(ActiveVideoPanel.Custom, makeVisible: false, saveScrollViewerPosition: true);

            RecordingState = InternalRecordingState.Preview;

            LogHelper.Info("InternalRecording", "StartPreview", "Preview mode was started");
        }

        /// <summary>
        /// Reverses StartPreview: it returns to the downloads panel, stops preview and blanks the
        /// browser. In NormalMode it also stops a started capture session, while in other modes the
        /// session is left running, before the browser is reset and the state becomes Inactive.
        /// </summary>
        public void CancelPreview()
        {
            VideoDataModel.SetActivePanel(ActiveVideoPanel.VideoMyDownloads, makeVisible: false, saveScrollViewerPosition: true);

            PreviewPanel.StopPreview();
            CaptureBrowser.NavigateToUrl(string.Empty);

            if (VideoDataModel.RecordingMode == CaptureVideoRecordingMode.NormalMode)
            {
                if (VideoDataModel.ActiveSession?.IsSessionStarted ?? false)
                {
                    VideoDataModel.ActiveSession.stopCaptureSession();
                }
            }

            CaptureBrowser.Reset();

            RecordingState = InternalRecordingState.Inactive;

            LogHelper.Info("InternalRecording", "CancelPreview", "Preview mode was canceled");
        }

        /// <summary>
        /// Same as StartBrowsingByLink without a link: the info keeps whatever DetectedSiteUrl it
        /// already has.
        /// </summary>
        public void StartBrowsing(CaptureSessionInfo sessionInfo)
        {
            SetActiveSessionInfo(sessionInfo);
            StartPreview();
            LogHelper.Info("InternalRecording", "StartBrowsing", "Browsing was initiated by SiteHint: " + sessionInfo.GroupName);
        }

        /// <summary>
        /// Order matters: the timeout is picked first from the preview panel's current choices, and
        /// RecordOneVideoMode must set ActiveSession before StartCaptureSessionRecording
        /// dereferences it. The browser script settings are sent only after the session has started
        /// and the panel has switched.
        /// </summary>
        public void RecordNow()
        {
            SetAutoStopTimeOut();

            PreviewPanel.StopPreview();
            ControlPanel.ShowPanel(); //provides the mode change to be visible;

            // Fixed to true, so on this path Mode is always Visible and the window always shows at
            // startup.
            bool makeVisibleAtStartup = true;
            RecordingWindow.Mode = makeVisibleAtStartup ? InternalRecordingWindowMode.Visible : InternalRecordingWindowMode.Hidden; //provides the window makeVisibleAtStartup parameter;
            RecordingWindow.ShowWindow(makeVisibleAtStartup);

            // The flag is inverted: RecAllEpisodes true passes recordOneVideoFromAllEpisodesSeason
            // false, and RecAllEpisodes false passes true.
            VideoDataModel.RecordOneVideoMode(recordOneVideoFromAllEpisodesSeason: !PreviewPanel.RecAllEpisodes); //!!! this call is important! which includes ActiveSession initialization (to internal capture browser);

            IPickVideoSession currentPickSession = VideoDataModel.ActiveSession as IPickVideoSession;
            // Only pick sessions working in live-streaming mode are switched to internal recording
            // mode; other sessions are left as they are.
            if (currentPickSession != null && currentPickSession.WorkingInLiveStemingMode)
            {
                currentPickSession.WorkingInInternalRecordingMode = true;
            }

            VideoDataModel.ActiveSession.StartCaptureSessionRecording();

            VideoDataModel.SetActivePanel(ActiveVideoPanel.VideoSearching, makeVisible: false, saveScrollViewerPosition: true);
            SetupSpecialBrowserSettings();

            RecordingState = InternalRecordingState.NormalRecording;

            LogHelper.Info("InternalRecording", "RecordNow", "Recording was started");
        }

        /// <summary>
        /// Refreshes ActiveVideoSession from the data model first, because that session is handed
        /// to the queue recorder. ActiveSessionInfo must already be set and carry an
        /// InternalBrowser, whose id and launch parameters start the queue. Unlike RecordNow, it
        /// does not call SetAutoStopTimeOut, so the last chosen timeout applies.
        /// </summary>
        public void RecordQueueNow()
        {
            SetActiveSession();

            PreviewPanel.StopPreview();
            ControlPanel.ShowPanel(); //provides the mode change to be visible;

            bool makeVisibleAtStartup = true;
            RecordingWindow.Mode = makeVisibleAtStartup ? InternalRecordingWindowMode.Visible : InternalRecordingWindowMode.Hidden; //provides the window makeVisibleAtStartup parameter;
            RecordingWindow.ShowWindow(makeVisibleAtStartup);

            var browser = ActiveSessionInfo.InternalBrowser;
            QueueRecording.StartQueueRecording(ActiveVideoSession, browser.Id, browser.LaunchParams);

            RecordingState = InternalRecordingState.QueueRecording;

            LogHelper.Info("InternalRecording", "RecordQueueNow", "Queue recording was started");
        }

        /// <summary>
        /// Leaves preview for the queue panel: it stops preview, blanks the browser, stops a
        /// started session in any mode and switches RecordingMode to QueueMode. RecordingState is
        /// not changed here.
        /// </summary>
        public void ShowQueue()
        {
            PreviewPanel.StopPreview();
            CaptureBrowser.NavigateToUrl(string.Empty);

            if (VideoDataModel.ActiveSession?.IsSessionStarted ?? false)
            {
                VideoDataModel.ActiveSession.stopCaptureSession();
            }

            VideoDataModel.RecordingMode = CaptureVideoRecordingMode.QueueMode;
            VideoDataModel.SetActivePanel(ActiveVideoPanel.Queue, makeVisible: false, saveScrollViewerPosition: true);

            LogHelper.Info("InternalRecording", "ShowQueue", "ShowQueue(...) was called");
        }

        /// <summary>
        /// The source name is the site name resolved from the URL, or empty when no site hint
        /// matches; the title is passed empty.
        /// </summary>
        public async Task AddToQueue(string url, bool checkIfUserLoggedIn)//for link
        {
            var recordingInfo = LinksResolver.GetSiteHintByLink(false, url, captureDataModel);
            string sourceName = recordingInfo?.SiteName ?? string.Empty;

            await QueueRecording.AddToQueue(url, string.Empty, sourceName, checkIfUserLoggedIn);
            PreviewPanel.UpdateAfterAddToQueue();//close playing and tags info

            LogHelper.Info("InternalRecording", "AddToQueue", "Add link to queue via Paste action: " + url);
        }

        /// <summary>
        /// Queues the item currently shown in preview, taking the URL and title from the preview
        /// panel and the site name from ActiveSessionInfo when it is set; the login check is always
        /// skipped.
        /// </summary>
        public async Task AddToQueue()//for preview
        {
            string url = PreviewPanel.PreviewItemUrl;
            string title = PreviewPanel.ItemTitle;
            string sourceName = HasActiveSessionInfo ? ActiveSessionInfo.SiteName : string.Empty;

            await QueueRecording.AddToQueue(url, title, sourceName, false);
            PreviewPanel.UpdateAfterAddToQueue();//close playing and tags info

            LogHelper.Info("InternalRecording", "AddToQueue", "Add link to queue via autodetection action: " + sourceName + ", " + title + ", " + url);
        }

        /// <summary>
        /// Shows the window first, then sets Mode, then shows the control panel; HideVideoPanel
        /// runs the same steps in reverse order.
        /// </summary>
        public void ViewVideoPanel()
        {
            RecordingWindow.InternalRecordingWindow.ActivateVisibilityMode(true);
            RecordingWindow.Mode = InternalRecordingWindowMode.Visible;
            ControlPanel.ShowPanel();

            LogHelper.Info("InternalRecording", "ViewVideoPanel", "Make VideoPanel visible");
        }

        public void HideVideoPanel()
        {
            ControlPanel.HidePanel();
            RecordingWindow.Mode = InternalRecordingWindowMode.Hidden;
            RecordingWindow.InternalRecordingWindow.ActivateVisibilityMode(false);

            LogHelper.Info("InternalRecording", "HideVideoPanel", "Make VideoPanel hidden");
        }

        /// <summary>
        /// Acts only while the queued mode is running, and only after the user answers Yes to the
        /// warning dialog; otherwise nothing happens.
        /// </summary>
        public void SkipVideoItem()
        {
            if (VideoDataModel.QueuedMode.IsRunning)
            {
                string taskDialogMessage = GUIUtils.GetStringResource("CaptureVideo_SkipQueueRecordingItemWarning_Text");
                string taskDialogCaption = GUIUtils.GetStringResource("TabDashboard_SwitchSaveVideo_Text");
                if (TaskDialog.ShowMessage(taskDialogMessage, taskDialogCaption, TaskDialogCommonButtons.YesNo, TaskDialogIcon.Warning) == TaskDialogSimpleResult.Yes)
                {
                    VideoDataModel.QueuedMode.SkipCurrentTrack();
                }
            }
        }

        public void CancelRecording()
        {
        }

        /// <summary>
        /// Tears down in a fixed order: the window, the control panel and the window mode first,
        /// then the queued mode, then a started capture session, then the browser reset and the
        /// Inactive state. Also reached from the auto-stop countdown, CloseWindow and StopAny.
        /// </summary>
        public void StopRecording()
        {
            RecordingWindow.CloseWindow();
            ControlPanel.HidePanel();
            RecordingWindow.Mode = InternalRecordingWindowMode.Inactive;

            // Checking IsStarting as well as IsStarted also stops a queue that is still being
            // launched.
            if (VideoDataModel.QueuedMode.IsStarting || VideoDataModel.QueuedMode.IsStarted)
            {
                VideoDataModel.QueuedMode.Stop();
            }

            if (VideoDataModel.ActiveSession?.IsSessionStarted ?? false)
            {
                VideoDataModel.ActiveSession.stopCaptureSession();
            }

            CaptureBrowser.Reset();
            RecordingState = InternalRecordingState.Inactive;

            LogHelper.Info("InternalRecording", "StopRecording", "Recording was stopped");
        }

        /// <summary>
        /// Chooses the stop path from RecordingState: Preview cancels preview, either recording
        /// state stops recording, and Inactive only logs.
        /// </summary>
        public void StopAny()
        {
            if (RecordingState == InternalRecordingState.Preview)
            {
                CancelPreview();
            }
            else if (RecordingState == InternalRecordingState.NormalRecording || RecordingState == InternalRecordingState.QueueRecording)
            {
                StopRecording();
            }

            LogHelper.Info("InternalRecording", "StopAny", "StopAny was called");
        }

        public void FullScreen()
        {
            // Toggles: a Fullscreen state asks the window to leave fullscreen (false), and any
            // other state asks it to enter (true). CurrentWindowState is changed only by
            // SetWindowState.
            bool actionMode = RecordingWindow.CurrentWindowState == InternalRecordingWindowState.Fullscreen ? false : true;
            RecordingWindow.InternalRecordingWindow.ActivateFullscreen(actionMode);

            LogHelper.Info("InternalRecording", "FullScreen", "Enter FullScreen window mode");
        }

        /// <summary>
        /// Only asks the window to change state; nothing here updates CurrentWindowState directly.
        /// </summary>
        public void EnterMinimizedWindowState()
        {
            RecordingWindow.InternalRecordingWindow.ChangeWindowState(WindowState.Minimized);

            LogHelper.Info("InternalRecording", "FullScreen", "Enter Minimized window mode");
        }

        public void EnterNormalWindowState()
        {
            RecordingWindow.InternalRecordingWindow.ChangeWindowState(WindowState.Normal);

            LogHelper.Info("InternalRecording", "FullScreen", "Enter Normal window mode");
        }

        public void EnterMaximizedWindowState()
        {
            RecordingWindow.InternalRecordingWindow.ChangeWindowState(WindowState.Maximized);

            LogHelper.Info("InternalRecording", "FullScreen", "Enter Maximized window mode");
        }

        public void CloseWindow()
        {
            StopRecording();

            LogHelper.Info("InternalRecording", "CloseWindow", "Enter Maximized window mode");
        }

        /// <summary>
        /// Does nothing if no capture browser exists yet, but still logs the URL.
        /// </summary>
        public void NavigateToLink(string url)
        {
            CaptureBrowser?.NavigateToUrl(url);
            LogHelper.Info("InternalRecording", "NavigateToLink", "Navigate WebView2 to: " + url);
        }

        /// <summary>
        /// Builds a call to the page script function prepareForRecording. bool.ToString gives
        /// "True" or "False", so ToLower turns the values into JavaScript literals. Example: with
        /// RecFromBeginning false the script is prepareForRecording({ seekToStart : false,
        /// maxVolume : true, fullscreen : true }); only seekToStart varies.
        /// </summary>
        private void SetupSpecialBrowserSettings()
        {
            bool seekToStart = PreviewPanel.RecFromBeginning;
            bool maxVolume = true;
            bool fullscreen = true;

            CaptureBrowser.RunJSCode("prepareForRecording({ seekToStart : " + seekToStart.ToString().ToLower() + ", maxVolume : " + maxVolume.ToString().ToLower() + ", fullscreen : " + fullscreen.ToString().ToLower() + " });");
        }

        /// <summary>
        /// Example: all-episodes enabled and checked gives 60000 ms; if either is false the value
        /// is 20000 ms.
        /// </summary>
        private void SetAutoStopTimeOut()
        {
            autoStopTimeOut = (PreviewPanel.IsRecAllEpisodesEnabled && PreviewPanel.RecAllEpisodes) ? AutoStopAllEpisodesRecordingAfterTimeout : AutoStopVideoRecordingAfterTimeout;
        }

        /// <summary>
        /// Preview and Inactive count as not recording, so the countdown does nothing in those
        /// states.
        /// </summary>
        private bool IsRecordingActive()
        {
            return RecordingState == InternalRecordingState.NormalRecording || RecordingState == InternalRecordingState.QueueRecording;
        }

        /// <summary>
        /// Short-circuits so ActiveVideoSession is not dereferenced when no session is active.
        /// </summary>
        private bool HasActiveRecordingItems()
        {
            return HasActiveVideoSession && ActiveVideoSession.HasActiveRecordingItems();
        }
    }

    /// <summary>
    /// Holds the state of the separate recording window: the factory-created
    /// IInternalRecordingWindow, whether it is open, its mode, and the last window state and
    /// rectangle. SetWindowState and SetWindowRect are the only setters for those last two.
    /// </summary>
    public class InternalRecordingWindowViewModel : ManagedInterfaces.BindableObject
    {
        private bool isWindowActive;
        private InternalRecordingWindowMode mode;
        private InternalRecordingViewModel internalRecordingViewModel;
        private InternalRecordingWindowState currentWindowState;

        public bool IsWindowActive
        {
            get => isWindowActive;
            private set => SetAndNotify(ref isWindowActive, value);
        }
        public InternalRecordingWindowMode Mode
        {
            get => mode;
            set => SetAndNotify(ref mode, value);
        }
        public Rect SavedWindowRect { get; private set; }
        public InternalRecordingWindowState CurrentWindowState
        {
            get => currentWindowState;
            private set => SetAndNotify(ref currentWindowState, value);
        }
        /// <summary>
        /// Must be set through SetFuncGetNewInternalRecordingWindow before ShowWindow, which
        /// invokes it.
        /// </summary>
        public Func<InternalRecordingViewModel, IInternalRecordingWindow> FuncGetNewInternalRecordingWindow { get; private set; } = null;
        public IInternalRecordingWindow InternalRecordingWindow { get; private set; } = null;

        public InternalRecordingWindowViewModel(InternalRecordingViewModel internalRecordingViewModel)
        {
            this.internalRecordingViewModel = internalRecordingViewModel;
        }

        public void SetFuncGetNewInternalRecordingWindow(Func<InternalRecordingViewModel, IInternalRecordingWindow> func)
        {
            FuncGetNewInternalRecordingWindow = func;
        }

        public void ShowWindow(bool makeVisibleAtStartup)
        {
            // Every call creates a new window and replaces InternalRecordingWindow; the earlier
            // instance is not closed by this method.
            InternalRecordingWindow = FuncGetNewInternalRecordingWindow.Invoke(internalRecordingViewModel);
            InternalRecordingWindow.ShowWindow(makeVisibleAtStartup);

            IsWindowActive = true;
        }

        public void CloseWindow()
        {
            // Requires a window from a prior ShowWindow; IsWindowActive becomes false but the
            // reference is kept.
            InternalRecordingWindow.CloseWindow();
            IsWindowActive = false;
        }

        public void NavigateToUrl(string url)
        {
            InternalRecordingWindow.NavigateToUrl(url);
        }

        public void SetWindowState(InternalRecordingWindowState windowState)
        {
            CurrentWindowState = windowState;
        }

        public void SetWindowRect(Rect windowRect)
        {
            SavedWindowRect = windowRect;
        }
    }

    /// <summary>
    /// Mirrors the shared capture browser's navigation state for binding; it reaches the browser
    /// through the owning view model's CaptureBrowser each time.
    /// </summary>
    public class BrowserNavigationComponent : ManagedInterfaces.BindableObject
    {
        private InternalRecordingViewModel internalRecordingViewModel;

        private string navigatingUrl = string.Empty;
        private bool isBackButtonEnabled;
        private bool isForwardButtonEnabled;
        private bool isReloadButtonEnabled;

        public string NavigatingUrl
        {
            get => navigatingUrl;
            set
            {
                if (navigatingUrl != value)
                {
                    navigatingUrl = value;
                    // All four properties notify through UIDelayedNotify rather than SetAndNotify,
                    // and only when the value actually differs.
                    UIDelayedNotify("NavigatingUrl");
                }
            }
        }
        public bool IsBackButtonEnabled
        {
            get => isBackButtonEnabled;
            set
            {
                if (isBackButtonEnabled != value)
                {
                    isBackButtonEnabled = value;
                    UIDelayedNotify("IsBackButtonEnabled");
                }
            }
        }
        public bool IsForwardButtonEnabled
        {
            get => isForwardButtonEnabled;
            set
            {
                if (isForwardButtonEnabled != value)
                {
                    isForwardButtonEnabled = value;
                    UIDelayedNotify("IsForwardButtonEnabled");
                }
            }
        }
        public bool IsReloadButtonEnabled
        {
            get => isReloadButtonEnabled;
            set
            {
                if (isReloadButtonEnabled != value)
                {
                    isReloadButtonEnabled = value;
                    UIDelayedNotify("IsReloadButtonEnabled");
                }
            }
        }
        public ICommand BrowserGoBackCommand { get; private set; }
        public ICommand BrowserGoForwardCommand { get; private set; }
        public ICommand BrowserReloadCommand { get; private set; }

        public BrowserNavigationComponent(InternalRecordingViewModel internalRecordingViewModel)
        {
            this.internalRecordingViewModel = internalRecordingViewModel;

            BrowserGoBackCommand = new RelayCommand(() => { BrowserGoBack(); });
            BrowserGoForwardCommand = new RelayCommand(() => { BrowserGoForward(); });
            BrowserReloadCommand = new RelayCommand(() => { BrowserReload(); });
        }

        /// <summary>
        /// Clears the URL and disables all three buttons.
        /// </summary>
        public void Reset()
        {
            NavigatingUrl = string.Empty;
            IsBackButtonEnabled = false;
            IsForwardButtonEnabled = false;
            IsReloadButtonEnabled = false;
        }

        /// <summary>
        /// Only non-empty http or https URLs that differ from the current one update NavigatingUrl
        /// and the buttons; any other value, such as about:blank or an empty string, leaves them
        /// unchanged. The preview panel is notified of every URL, including those skipped.
        /// </summary>
        public void NavigatingUrlChanged(string url)
        {
            if (!string.IsNullOrEmpty(url) && !NavigatingUrl.Equals(url))
            {
                if (url.StartsWith("https://") || url.StartsWith("http://"))
                {
                    NavigatingUrl = url;
                    UpdateNavigationButtons();
                }
            }

            UpdateNavigationUrlChanged(url);
        }

        /// <summary>
        /// Reads back, forward and reload availability from the current CaptureBrowser; with no
        /// browser the flags keep their previous values.
        /// </summary>
        public void UpdateNavigationButtons()
        {
            ICaptureBrowser CaptureBrowser = internalRecordingViewModel.CaptureBrowser;
            if (CaptureBrowser != null)
            {
                IsBackButtonEnabled = CaptureBrowser.BrowserCanGoBack();
                IsForwardButtonEnabled = CaptureBrowser.BrowserCanGoForward();
                IsReloadButtonEnabled = CaptureBrowser.BrowserCanReload();
            }
        }

        private void UpdateNavigationUrlChanged(string url)
        {
            internalRecordingViewModel.PreviewPanel.NotifyUrlChanged(url);
        }

        /// <summary>
        /// Each navigation command does nothing while CaptureBrowser is null.
        /// </summary>
        private void BrowserGoBack()
        {
            internalRecordingViewModel.CaptureBrowser?.BrowserGoBack();
        }

        private void BrowserGoForward()
        {
            internalRecordingViewModel.CaptureBrowser?.BrowserGoForward();
        }

        private void BrowserReload()
        {
            internalRecordingViewModel.CaptureBrowser?.BrowserReload();
        }
    }

    /// <summary>
    /// Tracks every holder that has been activated; holders are added in PanelActivated and are not
    /// removed by this class.
    /// </summary>
    public class BrowserHoldersViewModel
    {
        private InternalRecordingViewModel internalRecordingViewModel;
        public HashSet<IInternalBrowserHolder> BrowserHolders { get; } = new HashSet<IInternalBrowserHolder>();

        public BrowserHoldersViewModel(InternalRecordingViewModel internalRecordingViewModel)
        {
            this.internalRecordingViewModel = internalRecordingViewModel;
        }

        /// <summary>
        /// Add returns false for a holder already in the set, so repeated activation does not
        /// duplicate it; PanelActivated ignores the result.
        /// </summary>
        private bool SetBrowserHolderIntoTheCarousel(IInternalBrowserHolder browserHolder)
        {
            return BrowserHolders.Add(browserHolder);
        }

        /// <summary>
        /// One browser control is shared between holders. The activated holder keeps its own control;
        /// else the first other holder that gives up its control through CutCaptureBrowser hands it
        /// over. A new control is created only if no holder had one. HashSet enumeration order is
        /// not defined, so which holder gives up its control is not fixed.
        /// </summary>
        public void PanelActivated(IInternalBrowserHolder activatedBrowserHolder)
        {
            SetBrowserHolderIntoTheCarousel(activatedBrowserHolder);

            UIElement browser = null;

            foreach (IInternalBrowserHolder browserHolder in BrowserHolders)
            {
                if (browserHolder == activatedBrowserHolder)
                {
                    browser = browserHolder.GetCaptureBrowserElement();
                    if (browser != null) break;
                }
                else
                {
                    // CutCaptureBrowser takes browser by ref and may set it, handing that holder's
                    // control over; while browser is still null the search continues.
                    browserHolder.CutCaptureBrowser(ref browser);
                    if (browser != null) break;
                }
            }

            // A new control is created only after every holder has been tried, and creating it
            // also replaces the view model's CaptureBrowser.
            if (browser == null) browser = internalRecordingViewModel.GetNewCaptureBrowserControl();

            // The chosen control, whether kept, moved or new, is always inserted into the
            // activated holder, even when it already held it.
            activatedBrowserHolder.InsertCaptureBrowser(browser);
        }
    }
}
