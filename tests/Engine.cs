using Capture;
using ManagedConfig;
using TormeraComponents;

namespace ZenroRa.Tests
{
    /// <summary>
    /// The host's part: the stand-in capture engine with its audio and video data models.
    /// </summary>
    public class Engine
    {
        public CaptureAudioDataModel Audio { get; } = new CaptureAudioDataModel();
        public CaptureVideoDataModel Video { get; } = new CaptureVideoDataModel();
        public CaptureDataModel Model { get; }

        public Engine()
        {
            this.Model = new CaptureDataModel(this.Audio, this.Video);
        }

        /// <summary>
        /// Puts the process-wide device and config state that tests change back to its start.
        /// </summary>
        public static void ResetDeviceState()
        {
            EncodingProfilesDataModel.Instance.Video.RecentProfilesInCurrentSession.Clear();
            EncodingProfilesDataModel.Instance.Video.SelectedProfile = new EncodingProfile();
            EncodingProfilesDataModel.Instance.IsGPUHardwareAccelerationAvailable = false;
            EncodingHardwareAcceleration.GPUHardwareName = string.Empty;
            CaptureConfig.Instance.VideoHookingAutodetectFPS = true;
        }

        /// <summary>
        /// Registers a site under its domain in the audio or video site list.
        /// </summary>
        public SiteSessionInfo AddSite(bool isAudio, string domain, string name, CaptureSessionMethod method, bool directDownload = false)
        {
            var site = new SiteSessionInfo { GroupName = name, SiteName = name, SiteSourceKey = domain, Method = method };
            (isAudio ? (CommonAudioVideoDataModel)this.Audio : this.Video).Sites.Add(site);
            this.Model.DomainRecognizer.RegisterDomain(domain, domain, directDownload);
            return site;
        }
    }
}
