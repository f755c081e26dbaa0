/*
 * Builds audio, video or plugin info box controllers from a URL, a copy-pasted link or
 * drag-and-drop text, then shows them through CaptureUICallbacks.ShowInfoBoxDialog. Every entry
 * point returns true when there is nothing to show: an invalid URL, no site hint, or no eligible
 * plugin. LaunchInfoBox asks the controller's NeedToShowInfoBox first and returns true without a
 * dialog when it says no. Otherwise the dialog's result is returned.
 */
using ZenroRa.Plugins.InfoBox;
using ManagedInterfaces;
using Capture;
using System.Linq;
using System.Windows;
using ZenroRa.Audio.ViewModel.InfoBox;
using ZenroRa.Plugins;
using ZenroRa.Shared.DownloadLinks;
using ZenroRa.Video.ViewModel.InfoBox;
using ZenroRa.Video.ViewModel.RecordingSession;
using BelsaTra.Utils;

namespace ZenroRa.Shared.InfoBox
{
    public static class InfoBoxLauncher
    {
        public static bool CreateAndLaunchInfoBoxForUrl(InfoBoxType infoBoxType, InfoBoxMode infoBoxMode, string url, ICaptureDataModel captureDataModel)
        {
            if (infoBoxType == InfoBoxType.VideoSource || infoBoxType == InfoBoxType.VideoSite)
            {
                // IsUrlValid takes the URL by ref and may rewrite it; the rewritten value is used
                // for the lookups below.
                if (UriHelper.IsUrlValid(ref url, true))
                {
                    // The VideoSource type looks up the audio site hint and goes down the audio
                    // path; VideoSite uses the video one.
                    var isAudio = infoBoxType == InfoBoxType.VideoSource;
                    var siteHint = LinksResolver.GetSiteHintByLink(isAudio, url, captureDataModel, false);
                    if (siteHint != null)
                    {
                        var linkType = LinksResolver.GetLinkType(url, captureDataModel);
                        var settings = new InfoBoxInputSettings(infoBoxType, infoBoxMode)
                        {
                            SessionInfo = siteHint,
                            InfoBoxSettings = captureDataModel.InfoBoxSettings,
                            SupportDirectLinkDownload = linkType == LinkType.DirectLink
                        };
                        if (!isAudio)
                        {
                            var res = CreateAndLaunchVideoInfoBox(settings, out var videoInfoBoxController);
                            return res;
                        }

                        var res2 = CreateAndLaunchAudioInfoBox(settings, out var _);
                        return res2;
                    }
                }
            }
            // Other types and failed checks return true without showing anything.
            return true;
        }

        public static bool CreateAndLaunchVideoInfoBoxForCopyPasteLink(string url, ICaptureDataModel captureDataModel,
            VideoSiteHintsSettingsManager videoSettingsManager)
        {
            if (UriHelper.IsUrlValid(ref url, true))
            {
                // Copy-paste links are looked up only among video site hints.
                var siteHint = LinksResolver.GetSiteHintByLink(false, url, captureDataModel, false);
                if (siteHint != null)
                {
                    var linkType = LinksResolver.GetLinkType(url, captureDataModel);
                    var settings = new InfoBoxInputSettings(InfoBoxType.VideoSite, InfoBoxMode.CopyPasteLink)
                    {
                        SessionInfo = siteHint,
                        InfoBoxSettings = captureDataModel.InfoBoxSettings,
                        VideoSettingsManager = videoSettingsManager,
                        SupportDirectLinkDownload = linkType == LinkType.DirectLink,
                    };
                    var res = CreateAndLaunchVideoInfoBox(settings, out var videoInfoBoxController);
                    return res;
                }
            }
            return true;
        }

        public static bool CreateAndLaunchInfoBoxForDragAndDropInfo(string info, InfoBoxType infoBoxType, InfoBoxMode infoBoxMode, IPluginsOperations pluginsOperations, ICaptureDataModel captureDataModel)
        {
            var plugins = PluginsOperationsHelper.GetPluginsFromInfo(info, pluginsOperations, captureDataModel);
            // Shows a box only if at least one plugin is not set to always use its selected
            // settings. The settings still carry the full plugin list.
            if (plugins.Where(p => !p.AlwaysUseSelectedInfoBoxSettings).ToList().Any())
            {
                // Drag-and-drop always uses the Plugin type; the mode passed in picks the plugin
                // options the box offers.
                var settings = new InfoBoxInputSettings(InfoBoxType.Plugin, infoBoxMode)
                {
                    Plugins = plugins,
                    SupportDirectLinkDownload = true,
                };
                var res = CreateAndLaunchPluginInfoBox(settings, out var pluginInfoBoxController);
                return res;
            }

            return true;
        }

        public static bool CreateAndLaunchAudioInfoBox(InfoBoxInputSettings settings, out AudioInfoBoxController infoBoxController)
        {
            infoBoxController = CreateAudioInfoBox(settings);
            return LaunchInfoBox(infoBoxController);
        }

        public static bool CreateAndLaunchVideoInfoBox(InfoBoxInputSettings settings, out VideoInfoBoxController infoBoxController)
        {
            infoBoxController = CreateVideoInfoBox(settings);
            return LaunchInfoBox(infoBoxController);
        }

        public static bool CreateAndLaunchPluginInfoBox(InfoBoxInputSettings settings, out PluginInfoBoxController infoBoxController)
        {
            infoBoxController = CreatePluginInfoBox(settings);
            return LaunchInfoBox(infoBoxController);
        }

        public static AudioInfoBoxController CreateAudioInfoBox(InfoBoxInputSettings settings)
        {
            var infoBoxController = new AudioInfoBoxController(settings);
            return infoBoxController;
        }

        public static VideoInfoBoxController CreateVideoInfoBox(InfoBoxInputSettings settings)
        {
            var infoBoxController = new VideoInfoBoxController(settings);
            return infoBoxController;
        }

        public static PluginInfoBoxController CreatePluginInfoBox(InfoBoxInputSettings settings)
        {
            var infoBoxController = new PluginInfoBoxController(settings);
            return infoBoxController;
        }

        public static bool LaunchInfoBox(InfoBoxController infoBoxController)
        {
            // Defaults to true so that a controller which needs no box counts as passed.
            var res = true;
            if (infoBoxController.NeedToShowInfoBox())
            {
                res = LaunchInfoBox(infoBoxController, null);
            }
            return res;
        }

        /// <summary>
        /// A null owner leaves the dialog without an owning window; the result is whatever the UI
        /// callback returns.
        /// </summary>
        public static bool LaunchInfoBox(IInfoBoxController infoBoxController, Window owner = null)
        {
            return CaptureUICallbacks.ShowInfoBoxDialog(infoBoxController, owner);
        }
    }
}
