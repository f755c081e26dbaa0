// Stand-in for the program's plugins and plugin manager: each plugin holds what it says of itself
// (name, source key, functionalities, info box JSON per speed and retrieval mode, stored speed), and the
// manager looks plugins up among those the host registered.
using System.Collections.Generic;
using System.Linq;

namespace ManagedInterfaces
{
    public class PluginManaged : IPluginManaged
    {
        private readonly Dictionary<string, string> infoBoxJson = new Dictionary<string, string>();

        public string PluginName { get; set; } = string.Empty;
        public string AssociatedSourceKey { get; set; } = string.Empty;
        public EnumPluginFunctionality Functionalities { get; set; } = EnumPluginFunctionality.VIDEO_CAPTURE;
        public bool IsEnabled { get; set; } = true;
        public bool AlwaysUseSelectedInfoBoxSettings { get; set; }
        public List<string> ContentRetrievingModes { get; set; } = new List<string>();
        public string ContentRetrievingModeId { get; set; } = string.Empty;

        public bool HasPluginFunctionality(EnumPluginFunctionality functionality) => (this.Functionalities & functionality) == functionality;

        public void SetInfoboxSettings(bool highSpeed, string captureMethodId, string json) => this.infoBoxJson[highSpeed + "|" + captureMethodId] = json;

        public string GetInfoboxSettings(bool highSpeed, string captureMethodId)
        {
            return this.infoBoxJson.TryGetValue(highSpeed + "|" + captureMethodId, out string json) ? json : string.Empty;
        }
    }

    public class LocalPlayerPluginManaged : PluginManaged, ILocalPlayerPluginManaged
    {
        public LocalPlayerPluginManaged()
        {
            this.Functionalities = EnumPluginFunctionality.VIDEO_CAPTURE | EnumPluginFunctionality.PluginLocalPlayer;
        }

        public bool SupportsDifferentRecordingSpeeds { get; set; }
        public RecordingSpeed RecordingSpeed { get; } = new RecordingSpeed();
        public List<string> RecordingQualityProfiles { get; set; } = new List<string>();

        public List<string> GetRecordingQualityProfiles() => this.RecordingQualityProfiles;
    }

    public class PluginsOperations : IPluginsOperations
    {
        public List<PluginManaged> Plugins { get; } = new List<PluginManaged>();

        public IPluginManaged GetPluginBySourceKey(string sourceKey, bool onlyEnabled, EnumPluginFunctionality pluginFunctionality)
        {
            return this.Plugins.FirstOrDefault(p => p.AssociatedSourceKey == sourceKey && (p.IsEnabled || !onlyEnabled) && p.HasPluginFunctionality(pluginFunctionality));
        }
    }
}
