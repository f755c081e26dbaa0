// Stand-in for the capture engine's data models: in-memory state that the host fills (sites, domains,
// link descriptions, recording abilities and settings) with real lookups over it; downloads and the
// engine's recording are not rebuilt, the data model records what it was asked to do.
using System;
using System.Collections.Generic;
using System.Linq;
using DataContracts.Enums;
using ManagedInterfaces;
using TormeraComponents;

namespace Capture
{
    public interface ICaptureDataModel
    {
        ICaptureAudioDataModel AudioDataModel { get; }
        ICaptureVideoDataModel VideoDataModel { get; }
        DomainRecognizer DomainRecognizer { get; }
        IInfoBoxSettings InfoBoxSettings { get; }
    }

    public class CaptureDataModel : ICaptureDataModel
    {
        public CaptureDataModel(ICaptureAudioDataModel audioDataModel, ICaptureVideoDataModel videoDataModel)
        {
            this.AudioDataModel = audioDataModel;
            this.VideoDataModel = videoDataModel;
            this.InfoBoxSettings = new InfoBoxSettingsExtractor(this);
        }

        public ICaptureAudioDataModel AudioDataModel { get; }
        public ICaptureVideoDataModel VideoDataModel { get; }
        public DomainRecognizer DomainRecognizer { get; } = new DomainRecognizer();
        public IInfoBoxSettings InfoBoxSettings { get; }
    }

    /// <summary>
    /// The engine's domain database: which source key a host belongs to, and which keys allow direct
    /// download.
    /// </summary>
    public class DomainRecognizer
    {
        private readonly Dictionary<string, string> sourceKeysByDomain = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> directDownloadKeys = new HashSet<string>();

        public void RegisterDomain(string domain, string sourceKey, bool directDownload = false)
        {
            this.sourceKeysByDomain[domain] = sourceKey;
            if (directDownload)
            {
                this.directDownloadKeys.Add(sourceKey);
            }
        }

        /// <summary>
        /// The key of the URL's host or of its nearest registered parent domain; empty when unknown.
        /// </summary>
        public string GetSiteHintSourceKey(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
            {
                return string.Empty;
            }
            for (string host = uri.Host; host.Length > 0; host = host.Contains(".") ? host.Substring(host.IndexOf('.') + 1) : string.Empty)
            {
                if (this.sourceKeysByDomain.TryGetValue(host, out string sourceKey))
                {
                    return sourceKey;
                }
            }
            return string.Empty;
        }

        public bool IsDirectDownloadSupported(string sourceKey) => this.directDownloadKeys.Contains(sourceKey);
    }

    public class LinkDescription
    {
        public string Url { get; set; } = string.Empty;
        public List<AlternativeQualityFormat> AlternativeQualityFormats { get; set; } = new List<AlternativeQualityFormat>();
    }

    public abstract class CommonAudioVideoDataModel
    {
        public List<SiteSessionInfo> Sites { get; } = new List<SiteSessionInfo>();
        public Dictionary<string, LinkDescription> LinkDescriptions { get; } = new Dictionary<string, LinkDescription>();
        public CaptureSessionSettings SelectedCaptureSettings { get; set; }
        public CaptureSession ActiveSession { get; set; }

        public SiteSessionInfo FindSite(string siteSourceKey) => this.Sites.FirstOrDefault(s => s.SiteSourceKey == siteSourceKey);

        public List<SiteSessionInfo> GetCaptureSites() => this.Sites;

        public LinkDescription GetLinkDescription(string link, ResolvingMode resolvingMode)
        {
            return this.LinkDescriptions.TryGetValue(link, out LinkDescription description) ? description : null;
        }
    }

    public class SessionTags
    {
        public string Album { get; set; } = string.Empty;
        public int Year { get; set; }
        public bool AutoIncrementTrackNumber { get; set; }

        public void Reset()
        {
            this.Album = string.Empty;
            this.Year = 0;
            this.AutoIncrementTrackNumber = false;
        }
    }

    public class SoundRecordingBase
    {
        public bool CanHaveOptimizationsForAudiobooks { get; set; }
        public bool IsOptimizedForAudiobooks { get; set; }
        public bool CanHaveStudioQualityRecording { get; set; }
        public bool IsStudioQualityRecordingEnabled { get; set; }
        public uint StudioQualitySampleRate { get; set; } = 96000;
        public bool CanChangeRecordingQualityProfile { get; set; }
        public string RecordingQualityProfileId { get; set; } = string.Empty;
        public bool CanChangeRecordingSpeed { get; set; }
        public bool IsNormalRecordingSpeed { get; set; } = true;
        public bool IsRecommendedRecordingSpeed { get; set; } = true;
        public double AccurateRecordingSpeed { get; set; } = 1.0;
        public double RecommendedRecordingSpeed { get; set; }
        public double CustomRecordingSpeed { get; set; }
    }

    public interface ICaptureAudioDataModel
    {
        ICaptureAudioConfig Config { get; }
        SoundRecordingBase SoundRecording { get; }
        SessionTags CurrentSessionTags { get; }
        SiteSessionInfo FindSite(string siteSourceKey);
        List<LinkDescription> GetMultipeLinksDescription(string link, ResolvingMode resolvingMode);
        void SetCurrentSessionTags(SessionTags sessionTags);
        void SetIsSessionTagsActive(bool isActive);
    }

    public class CaptureAudioDataModel : CommonAudioVideoDataModel, ICaptureAudioDataModel
    {
        private SessionTags sessionTags = new SessionTags();

        public ICaptureAudioConfig Config { get; } = new CaptureAudioConfig();
        public SoundRecordingBase SoundRecording { get; } = new SoundRecordingBase();
        public bool IsSessionTagsActive { get; private set; }

        /// <summary>
        /// A copy of the tags the session uses; they change only through SetCurrentSessionTags.
        /// </summary>
        public SessionTags CurrentSessionTags => Copy(this.sessionTags);

        public void SetCurrentSessionTags(SessionTags sessionTags) => this.sessionTags = Copy(sessionTags);

        public void SetIsSessionTagsActive(bool isActive) => this.IsSessionTagsActive = isActive;

        /// <summary>
        /// Descriptions of the registered links among those in the text.
        /// </summary>
        public List<LinkDescription> GetMultipeLinksDescription(string link, ResolvingMode resolvingMode)
        {
            return link.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => this.GetLinkDescription(l, resolvingMode)).Where(d => d != null).ToList();
        }

        private static SessionTags Copy(SessionTags tags)
        {
            return new SessionTags { Album = tags.Album, Year = tags.Year, AutoIncrementTrackNumber = tags.AutoIncrementTrackNumber };
        }
    }

    public class CaptureSessionSettings
    {
        public CaptureSessionSettings(CaptureSessionMethod method, string sourceName)
        {
            this.Method = method;
            this.SourceName = sourceName;
        }

        public CaptureSessionMethod Method { get; }
        public string SourceName { get; }
        public bool IsOptimizedForAudiobooksEnabled { get; set; }
        public bool IsStudioQualityEnabled { get; set; }
        public uint StudioQualitySampleRate { get; set; }
        public string QualityProfileId { get; set; }
        public double RecordingSpeed { get; set; }
        public bool CanRecordSurroundSound { get; set; }
        public bool IsRecordingSurroundSoundEnabled { get; set; }
        public bool CanRecordSubtitles { get; set; }
        public VideoRecordingBase.SubtitleModes SubtitleMode { get; set; }
        public string SubtitleLanguages { get; set; }
        public bool CanUseGPUEncoding { get; set; }
        public bool IsUsingGPUEncodingEnabled { get; set; }
        public bool CanUseForceFullHD { get; set; }
        public bool IsRunningWithForcedFullHD { get; set; }
        public bool CanChangeRecordingSpeed { get; set; }
        public bool IsHighRecordingSpeedEnabled { get; set; }
        public double VideoRecordingSpeed { get; set; }
        public bool CanUseAdvancedSplitting { get; set; }
        public bool IsRunningWithAdvancedSplitting { get; set; }
        public bool IsFramerateAutodetectionEnabled { get; set; }
        public bool CanRecordVideoAsAudio { get; set; }
        public bool IsRecordingVideoAsAudioEnabled { get; set; }
    }

    /// <summary>
    /// The recording's abilities (Can...) and chosen options (Is...); each Switch call sets its option.
    /// </summary>
    public class VideoRecordingBase
    {
        public enum SubtitleModes
        {
            None,
            Search,
            External,
        }

        public bool CanRecordSubtitles { get; set; }
        public bool CanSearchSubtitles { get; set; }
        public bool CanChangeRecordSubtitles { get; set; }
        public SubtitleModes SubtitleMode { get; set; } = SubtitleModes.Search;
        public string SubtitleLanguage { get; set; }
        public string JoinedSubtitleLanguages => this.SubtitleLanguage ?? string.Empty;
        public bool CanUseForceFullHD { get; set; }
        public bool CanChangeForceFullHD { get; set; }
        public bool IsForceFullHDEnabled { get; set; }
        public bool CanRecordSurroundSound { get; set; }
        public bool CanChangeRecordSurroundSound { get; set; }
        public bool IsRecordingSurroundSoundEnabled { get; set; }
        public bool CanChangeRecordingSpeed { get; set; }
        public List<double> SupportedRecordingSpeeds { get; set; }
        public bool IsHighRecordingSpeedEnabled { get; set; }
        public double RecordingSpeed { get; set; } = 1.0;
        public bool CanUseGPUEncoding { get; set; }
        public bool CanChangeUseGPUEncoding { get; set; }
        public string GPUEncodingHardwareName { get; set; } = string.Empty;
        public bool IsUsingGPUEncodingEnabled { get; set; }
        public bool CanUseAdvancedSplitting { get; set; }
        public bool CanChangeAdvancedSplitting { get; set; }
        public bool IsAdvancedSplittingEnabled { get; set; }
        public bool CanRecordVideoAsAudio { get; set; }
        public bool CanChangeRecordVideoAsAudio { get; set; }
        public bool IsRecordingVideoAsAudioEnabled { get; set; }
        public bool IsAutodetectFps { get; set; } = true;
        public bool IsExpertOptionsEnabled { get; set; }

        public void SwitchAdvancedSplitting(bool notify, bool enable) => this.IsAdvancedSplittingEnabled = enable;
        public void SwitchRecordVideoAsAudio(bool notify, bool enable) => this.IsRecordingVideoAsAudioEnabled = enable;
        public void SwitchHighSpeedRecordingState(bool notify, bool enable) => this.IsHighRecordingSpeedEnabled = enable;
        public void SwitchHighSpeedRecordingValue(bool notify, double speed) => this.RecordingSpeed = speed;
        public void SwitchForceFullHD(bool notify, bool enable) => this.IsForceFullHDEnabled = enable;
        public void SwitchRecordSurroundSound(bool notify, bool enable) => this.IsRecordingSurroundSoundEnabled = enable;
        public void SwitchGPUEncoding(bool notify, bool enable) => this.IsUsingGPUEncodingEnabled = enable;

        public void SwitchRecordSubtitles(bool notify, SubtitleModes mode, string language)
        {
            this.SubtitleMode = mode;
            this.SubtitleLanguage = language;
        }
    }

    public interface ICaptureVideoDataModel
    {
        ICaptureVideoConfig Config { get; }
        VideoRecordingBase VideoRecording { get; }
        CaptureVideoQueuedRecording QueuedMode { get; }
        CaptureVideoRecordingMode RecordingMode { get; set; }
        CaptureSession ActiveSession { get; }
        VideoSession SaveAllVideoSession { get; }
        VideoSession PickVideoSession { get; }
        event Action OnActiveRecordingFinished;
        SiteSessionInfo FindSite(string siteSourceKey);
        void SetSelectedBrowserId(string browserId);
        void SetVideoRecordingBrowserType(VideoRecordingBrowserType browserType);
        List<AlternativeQualityFormat> GetLinkAlternativeQualityFormats(string url);
        void DownloadLink(string url, List<PrimaryAlternativeQualityFormat> qualityFormats, bool asAudio, CapturedItem item);
        bool CanStartRecording();
        CaptureSession GetCaptureSession(CaptureSessionMethod method);
        void SetActivePanel(ActiveVideoPanel panel, bool makeVisible, bool saveScrollViewerPosition);
        void RecordOneVideoMode(bool recordOneVideoFromAllEpisodesSeason);
    }

    public class CaptureVideoDataModel : CommonAudioVideoDataModel, ICaptureVideoDataModel
    {
        private readonly Dictionary<CaptureSessionMethod, VideoSession> sessions = new Dictionary<CaptureSessionMethod, VideoSession>();

        public CaptureVideoDataModel()
        {
            this.QueuedMode = new CaptureVideoQueuedRecording(this);
            this.SaveAllVideoSession = new VideoSession(this, CaptureSessionMethod.VideoRecording);
            this.PickVideoSession = new PickVideoSession(this, CaptureSessionMethod.VideoRecording);
        }

        public event Action OnActiveRecordingFinished;

        public ICaptureVideoConfig Config { get; } = new CaptureVideoConfig();
        public VideoRecordingBase VideoRecording { get; } = new VideoRecordingBase();
        public CaptureVideoQueuedRecording QueuedMode { get; }
        public CaptureVideoRecordingMode RecordingMode { get; set; }
        public VideoSession SaveAllVideoSession { get; }
        public VideoSession PickVideoSession { get; }
        public string SelectedBrowserId { get; private set; } = string.Empty;
        public VideoRecordingBrowserType BrowserType { get; private set; }
        public ActiveVideoPanel ActivePanel { get; private set; }
        public bool RecordOneVideoFromAllEpisodesSeason { get; private set; }
        public List<(string Url, List<PrimaryAlternativeQualityFormat> QualityFormats, bool AsAudio, CapturedItem Item)> Downloads { get; } =
            new List<(string, List<PrimaryAlternativeQualityFormat>, bool, CapturedItem)>();

        public void NotifyActiveRecordingFinished() => this.OnActiveRecordingFinished?.Invoke();

        public void SetSelectedBrowserId(string browserId) => this.SelectedBrowserId = browserId;

        public void SetVideoRecordingBrowserType(VideoRecordingBrowserType browserType) => this.BrowserType = browserType;

        public List<AlternativeQualityFormat> GetLinkAlternativeQualityFormats(string url)
        {
            return this.GetLinkDescription(url, ResolvingMode.Full)?.AlternativeQualityFormats ?? new List<AlternativeQualityFormat>();
        }

        public void DownloadLink(string url, List<PrimaryAlternativeQualityFormat> qualityFormats, bool asAudio, CapturedItem item)
        {
            this.Downloads.Add((url, qualityFormats, asAudio, item));
        }

        public bool CanStartRecording() => !(this.ActiveSession?.IsRecording ?? false);

        public CaptureSession GetCaptureSession(CaptureSessionMethod method)
        {
            if (!this.sessions.TryGetValue(method, out VideoSession session))
            {
                session = new VideoSession(this, method);
                this.sessions[method] = session;
            }
            return session;
        }

        public void SetActivePanel(ActiveVideoPanel panel, bool makeVisible, bool saveScrollViewerPosition) => this.ActivePanel = panel;

        /// <summary>
        /// Records one video at a time through the pick session, which becomes the active session.
        /// </summary>
        public void RecordOneVideoMode(bool recordOneVideoFromAllEpisodesSeason)
        {
            this.RecordOneVideoFromAllEpisodesSeason = recordOneVideoFromAllEpisodesSeason;
            this.RecordingMode = CaptureVideoRecordingMode.NormalMode;
            this.ActiveSession = this.PickVideoSession;
        }
    }
}
