// Plain data of the program's encoding profiles and config singletons (EncodingProfiles, ManagedConfig:
// not served by any registry), with the members the first commit reads.
namespace EncodingProfiles
{
    public class ConversionSettings
    {
        public class Profile
        {
            public enum VideoFrameSizeType
            {
                Original,
                Specified,
                Limited,
                Half,
            }

            public class FrameSize
            {
                public int Width { get; set; }
                public int Height { get; set; }
            }

            public string FileExtension { get; set; } = string.Empty;
            public VideoFrameSizeType VideoSizeType { get; set; }
            public FrameSize VideoSize { get; set; } = new FrameSize();
        }

        public bool IsEnabled { get; set; }
        public Profile AudioProfile { get; set; } = new Profile();
        public Profile VideoProfile { get; set; } = new Profile();
    }
}

namespace ManagedConfig
{
    public class CaptureConfig
    {
        public static CaptureConfig Instance { get; } = new CaptureConfig();

        public bool VideoHookingAutodetectFPS { get; set; } = true;
    }

    public class MetaWebConfig
    {
        public static MetaWebConfig Instance { get; } = new MetaWebConfig();

        public bool CaptureTab_VideoAsAudio { get; set; }
    }
}
