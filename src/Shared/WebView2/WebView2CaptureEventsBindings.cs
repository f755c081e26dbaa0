/*
 * COM-exposed callback object through which page script reports detected video tags and playback
 * events. Each call updates the stored tags or playing info under one lock and forwards the event
 * to the WebView2EventsHandler singleton, which raises the matching .NET event. Subscribers then
 * pull the current state with GetTags or GetPlayingInfo, which copy it into caller-owned objects.
 * Handlers run while the lock is held; because C# locks are reentrant, a handler on the same
 * thread can read state back, while other threads wait until it returns.
 */
using System.Runtime.InteropServices;
using log4net;
using ManagedInterfaces;
using BelsaTra.Utils;

namespace ZenroRa.Shared.WebView2
{
  [ClassInterface(ClassInterfaceType.AutoDual)]
  [ComVisible(true)]
  public class WebView2CaptureEventsBindings : IWebView2EventsBindings
  {
    /// <summary>
    /// Both objects are created only by Reset and otherwise updated in place; lockObj guards every
    /// read and write of them.
    /// </summary>
    private WebView2CapturePlayingInfo actualPlayingInfo;
    private WebView2CaptureTags actualCaptureTags;
    private object lockObj = new object();

    /// <summary>
    /// Calling Reset here guarantees both state objects exist before the first callback.
    /// </summary>
    public WebView2CaptureEventsBindings() => this.Reset();

    public void Reset()
    {
      lock (this.lockObj)
      {
        this.actualCaptureTags = this.CreateUnknownCaptureTags();
        this.actualPlayingInfo = new WebView2CapturePlayingInfo();
      }
    }

    /// <summary>
    /// JSON that fails to parse is replaced by the unknown-title defaults, so a bad payload still
    /// resets the stored tags and raises TagsDetected.
    /// </summary>
    public void TagsDetectedAsJson(string json)
    {
      lock (this.lockObj)
      {
        WebView2CaptureTags newsCaptureTags;
        try
        {
          newsCaptureTags = fastJSON.JSON.Instance.ToObject<WebView2CaptureTags>(json);
        }
        catch
        {
          newsCaptureTags = this.CreateUnknownCaptureTags();
        }
        // Fields are copied onto the existing object rather than swapping the reference, keeping
        // the one instance that Reset created.
        this.actualCaptureTags.Url = newsCaptureTags.Url;
        this.actualCaptureTags.ContentType = newsCaptureTags.ContentType;
        this.actualCaptureTags.Title = newsCaptureTags.Title;
        this.actualCaptureTags.SeasonNumber = newsCaptureTags.SeasonNumber;
        this.actualCaptureTags.EpisodeNumber = newsCaptureTags.EpisodeNumber;
        this.actualCaptureTags.EpisodeTitle = newsCaptureTags.EpisodeTitle;
        this.actualCaptureTags.IsUrlGoodForBatchRecording = newsCaptureTags.IsUrlGoodForBatchRecording;
        WebView2EventsHandler.Instance.TagsDetected((IWebView2EventsBindings) this);
      }
    }

    public void PlaybackStarted()
    {
      lock (this.lockObj)
      {
        this.actualPlayingInfo.IsPlaying = true;
        WebView2EventsHandler.Instance.PlayingInfoChanged((IWebView2EventsBindings) this, WebView2PlayingInfoEventType.PlaybackStarted);
      }
    }

    public void PlaybackStopped()
    {
      lock (this.lockObj)
      {
        this.actualPlayingInfo.IsPlaying = false;
        WebView2EventsHandler.Instance.PlayingInfoChanged((IWebView2EventsBindings) this, WebView2PlayingInfoEventType.PlaybackStopped);
      }
    }

    /// <summary>
    /// Pause and resume only notify; IsPlaying keeps its last value, so it stays true while paused.
    /// </summary>
    public void PlaybackPaused()
    {
      lock (this.lockObj)
        WebView2EventsHandler.Instance.PlayingInfoChanged((IWebView2EventsBindings) this, WebView2PlayingInfoEventType.PlaybackPaused);
    }

    public void PlaybackResumed()
    {
      lock (this.lockObj)
        WebView2EventsHandler.Instance.PlayingInfoChanged((IWebView2EventsBindings) this, WebView2PlayingInfoEventType.PlaybackResumed);
    }

    /// <summary>
    /// The double times are truncated toward zero, so 12.9 is stored as 12.
    /// </summary>
    public void TimeUpdated(double currentTime, double duration)
    {
      lock (this.lockObj)
      {
        this.actualPlayingInfo.CurrentTime = (int) currentTime;
        this.actualPlayingInfo.Duration = (int) duration;
        WebView2EventsHandler.Instance.PlayingInfoChanged((IWebView2EventsBindings) this, WebView2PlayingInfoEventType.TimeUpdated);
      }
    }

    public void FragmentToSkipStarted(string fragmentTitle)
    {
      lock (this.lockObj)
        WebView2EventsHandler.Instance.FragmentToSkipStarted((IWebView2EventsBindings) this, fragmentTitle);
    }

    public void FragmentToSkipStopped(string fragmentTitle)
    {
      lock (this.lockObj)
        WebView2EventsHandler.Instance.FragmentToSkipStopped((IWebView2EventsBindings) this, fragmentTitle);
    }

    /// <summary>
    /// Copies into the supplied object instead of returning the internal one, so callers never hold
    /// the locked state; the result is always true.
    /// </summary>
    public bool GetPlayingInfo(WebView2CapturePlayingInfo playingInfo)
    {
      lock (this.lockObj)
      {
        playingInfo.IsPlaying = this.actualPlayingInfo.IsPlaying;
        playingInfo.CurrentTime = this.actualPlayingInfo.CurrentTime;
        playingInfo.Duration = this.actualPlayingInfo.Duration;
        return true;
      }
    }

    public bool GetTags(WebView2CaptureTags tags)
    {
      lock (this.lockObj)
      {
        tags.Url = this.actualCaptureTags.Url;
        tags.ContentType = this.actualCaptureTags.ContentType;
        tags.Title = this.actualCaptureTags.Title;
        tags.SeasonNumber = this.actualCaptureTags.SeasonNumber;
        tags.EpisodeNumber = this.actualCaptureTags.EpisodeNumber;
        tags.EpisodeTitle = this.actualCaptureTags.EpisodeTitle;
        tags.IsUrlGoodForBatchRecording = this.actualCaptureTags.IsUrlGoodForBatchRecording;
        return true;
      }
    }

    /// <summary>
    /// Title and episode title both get the same localized unknown text, the URL is empty, the
    /// numbers are 0 and the batch-recording flag stays false.
    /// </summary>
    private WebView2CaptureTags CreateUnknownCaptureTags()
    {
      string str = GUIUtils.GetStringResource("CaptureVideo_RecordingPreviewPanel_AutoDetection_UnknownTitle_Text");
      return new WebView2CaptureTags()
      {
        Url = string.Empty,
        ContentType = "Movie",
        Title = str,
        SeasonNumber = 0,
        EpisodeNumber = 0,
        EpisodeTitle = str
      };
    }
  }

  /// <summary>
  /// Snapshot of playback state; the times are whole-number truncations of the values TimeUpdated
  /// receives.
  /// </summary>
  public class WebView2CapturePlayingInfo
  {
    public bool IsPlaying { get; set; }

    public int CurrentTime { get; set; }

    public int Duration { get; set; }
  }

  /// <summary>
  /// Process-wide event hub created once by the static constructor; each raise method does nothing
  /// when no handler is subscribed.
  /// </summary>
  public sealed class WebView2EventsHandler
  {
    public static WebView2EventsHandler Instance { get; }

    static WebView2EventsHandler() => WebView2EventsHandler.Instance = new WebView2EventsHandler();

    private WebView2EventsHandler()
    {
    }

    public event WebView2EventsHandler.TagsAsJSONInWebView2Detected OnTagsAsJSONInWebView2Detected;

    public event WebView2EventsHandler.PlayingInfoInWebView2Changed OnPlayingInfoInWebView2Changed;

    public event WebView2EventsHandler.FragmentToSkipStartedDelegate OnFragmentToSkipStarted;

    public event WebView2EventsHandler.FragmentToSkipStoppedDelegate OnFragmentToSkipStopped;

    public void TagsDetected(IWebView2EventsBindings sender)
    {
      // The delegate is copied to a local before the null check, so an unsubscribe on another
      // thread between the check and the call cannot leave a null invocation.
      WebView2EventsHandler.TagsAsJSONInWebView2Detected inWebView2Detected = this.OnTagsAsJSONInWebView2Detected;
      if (inWebView2Detected == null)
        return;
      inWebView2Detected(sender);
    }

    public void PlayingInfoChanged(
      IWebView2EventsBindings sender,
      WebView2PlayingInfoEventType playingInfoEventType)
    {
      WebView2EventsHandler.PlayingInfoInWebView2Changed playingInfoInWebView2Changed = this.OnPlayingInfoInWebView2Changed;
      if (playingInfoInWebView2Changed == null)
        return;
      playingInfoInWebView2Changed(sender, playingInfoEventType);
    }

    public void FragmentToSkipStarted(IWebView2EventsBindings sender, string fragmentTitle)
    {
      WebView2EventsHandler.FragmentToSkipStartedDelegate toSkipStartedDelegate = this.OnFragmentToSkipStarted;
      if (toSkipStartedDelegate == null)
        return;
      toSkipStartedDelegate(sender, fragmentTitle);
    }

    public void FragmentToSkipStopped(IWebView2EventsBindings sender, string fragmentTitle)
    {
      WebView2EventsHandler.FragmentToSkipStoppedDelegate toSkipStoppedDelegate = this.OnFragmentToSkipStopped;
      if (toSkipStoppedDelegate == null)
        return;
      toSkipStoppedDelegate(sender, fragmentTitle);
    }

    public delegate void TagsAsJSONInWebView2Detected(IWebView2EventsBindings sender);

    public delegate void PlayingInfoInWebView2Changed(
      IWebView2EventsBindings sender,
      WebView2PlayingInfoEventType playingInfoEventType);

    public delegate void FragmentToSkipStartedDelegate(
      IWebView2EventsBindings sender,
      string fragmentTitle);

    public delegate void FragmentToSkipStoppedDelegate(
      IWebView2EventsBindings sender,
      string fragmentTitle);
  }

  /// <summary>
  /// Target type for the page's tag JSON; the numbers default to 0 and the batch flag to false.
  /// </summary>
  public class WebView2CaptureTags
  {
    public string Url { get; set; } = string.Empty;

    public string ContentType { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public int SeasonNumber { get; set; }

    public int EpisodeNumber { get; set; }

    public string EpisodeTitle { get; set; } = string.Empty;

    public bool IsUrlGoodForBatchRecording { get; set; }
  }
}
