/*
 * Names three kinds of download link: unknown, direct link and stream recording.
 */
namespace ZenroRa.Shared.DownloadLinks
{
    public enum LinkType
    {
        Unknown,
        DirectLink,
        StreamRecording
    }
} 
