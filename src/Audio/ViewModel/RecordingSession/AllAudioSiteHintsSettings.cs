/*
 * Root object for the per-source settings list, which starts empty so entries can be added at
 * once.
 */
using System.Collections.Generic;

namespace ZenroRa.Audio.ViewModel.RecordingSession
{ 
    public class AllAudioSiteHintsSettings
    {
        public List<AudioSiteHintSettings> Settings { get; set; } = new List<AudioSiteHintSettings>();
    }
}
