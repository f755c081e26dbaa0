/*
 * Lists four recording modes; the audio info box code uses RecordAll and DragAndDrop.
 */
namespace ZenroRa.Shared.InfoBox
{
    public enum RecordingModeType
    {
        BrowseAndLoad,
        RecordAll,
        SelectToRecord,
        DragAndDrop,
    }
}
