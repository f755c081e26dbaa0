/*
 * Wraps a plugin to answer which recording options it offers. A separate constructor for
 * local-player plugins fills both LocalPlayerPlugin and Plugin with the same object.
 */
using ManagedInterfaces;

namespace ZenroRa.Plugins
{
    public class PluginRecordingOptions
    {
        public bool IsLocalPlayerPlugin { get; private set; }

        public bool HasRecordingSpeedOptions
        {
            get
            {
                // A null LocalPlayerPlugin, as left by the general constructor, yields false.
                return this.LocalPlayerPlugin?.SupportsDifferentRecordingSpeeds ?? false;
            }
        }

        public bool HasRecordingQualityProfiles
        {
            get
            {
                // A null profile list makes the lifted comparison null > 0, which is false, and an
                // empty list is also false.
                return this.LocalPlayerPlugin?.GetRecordingQualityProfiles()?.Count > 0;
            }
        }

        public bool HasContentRetrievingModes
        {
            get
            {
                return this.Plugin.ContentRetrievingModes.Count > 0;
            }
        }

        public ILocalPlayerPluginManaged LocalPlayerPlugin { get; }

        public IPluginManaged Plugin { get; }

        public PluginRecordingOptions(IPluginManaged pluginManaged)
        {
            this.IsLocalPlayerPlugin = false;
            this.Plugin = pluginManaged;
        }

        public PluginRecordingOptions(ILocalPlayerPluginManaged localPlayerPluginManaged)
        {
            this.IsLocalPlayerPlugin = true;
            this.LocalPlayerPlugin = localPlayerPluginManaged;
            this.Plugin = this.LocalPlayerPlugin;
        }
    }
}
