/*
 * Inputs for an info box controller. Type and mode are fixed at construction, and the rest is set
 * per case with object initializers. InfoBoxController reads SessionInfo for the video types and
 * Plugins for the Plugin type, so those must be supplied to match.
 */
using ZenroRa.Audio.ViewModel.RecordingSession;
using ZenroRa.Video.ViewModel.RecordingSession;
using Capture;
using System.Collections.Generic;
using ManagedInterfaces;

namespace ZenroRa.Shared.InfoBox
{
    public class InfoBoxInputSettings
    {
        public InfoBoxType InfoBoxType { get; }
        public InfoBoxMode InfoBoxMode { get; }
        public CaptureSessionInfo SessionInfo { get; set; }
        public List<IPluginManaged> Plugins { get; set; }
        public IInfoBoxSettings InfoBoxSettings { get; set; }
        public VideoSiteHintsSettingsManager VideoSettingsManager { get; set; }
        public AudioSiteHintsSettingsManager AudioSettingsManager { get; set; }
        public bool SaveChanges { get; set; }
        public bool SupportDirectLinkDownload { get; set; }

        public InfoBoxInputSettings(InfoBoxType infoBoxType, InfoBoxMode infoBoxMode)
        {
            this.InfoBoxType = infoBoxType;
            this.InfoBoxMode = infoBoxMode;
        }
    }
}
