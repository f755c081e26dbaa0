/*
 * Plain data for link-download quality choices: QualityItem pairs an input size and format with an
 * output size and format plus grouping, sort order and selection, and NoQualityItem is a described
 * entry whose audio and link flags start false.
 */
using TormeraComponents;

namespace ZenroRa.Video.Model.LinkDownloading
{
  public class NoQualityItem
  {
    public string Description { get; set; }

    public bool AsAudio { get; set; }

    public bool AsLink { get; set; }

    public NoQualityItem()
    {
      this.AsAudio = false;
      this.AsLink = false;
    }
  }

  public class QualityItem
  {
    public string Grouping { get; set; }

    public string InputSize { get; set; }

    public string InputFormat { get; set; }

    public string OutputSize { get; set; }

    public string OutputFormat { get; set; }

    public bool IsSelected { get; set; }

    public int SortIndex { get; set; }

    public AlternativeQualityFormat Format { get; set; }

    public bool AsAudio { get; set; }
  }
}
