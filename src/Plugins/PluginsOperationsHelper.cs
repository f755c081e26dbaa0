/*
 * Turns free text into the enabled video-capture plugins that handle the download links found in
 * it. Each unique link is mapped to a site source key through the capture data model. Each key is
 * then looked up among the enabled plugins that have video-capture functionality.
 */
using ZenroRa.Shared.DownloadLinks;
using Capture;
using ManagedInterfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZenroRa.Plugins
{
    public static class PluginsOperationsHelper
    {
        public static List<IPluginManaged> GetPluginsFromInfo(string info, IPluginsOperations pluginsOperations, ICaptureDataModel captureDataModel)
        {
            var plugins = new List<IPluginManaged>();

            // check for direct download links
            if (!string.IsNullOrEmpty(info))
            {
                var links = LinksResolver.GetUniqueLinks(info);
                if (links.Any())
                {
                    links.ForEach(link =>
                    {
                        var sourceKey = LinksResolver.GetSiteHintSourceKey(link, captureDataModel);
                        // A link with no source key, or whose key matches no enabled plugin, is
                        // skipped without error.
                        if (!string.IsNullOrEmpty(sourceKey))
                        {
                            var plugin = pluginsOperations.GetPluginBySourceKey(sourceKey.ToString(), onlyEnabled: true, pluginFunctionality: EnumPluginFunctionality.VIDEO_CAPTURE);
                            if (plugin != null)
                            {
                                plugins.Add(plugin);
                            }
                        }
                    });
                }
            }

            return plugins;
        }
    }
}
