/*
 * Stores per-site hint settings and two info-box suppression flags; IsChanged reports whether any
 * suppression flag is set or the speed differs from 1.0.
 */
using ZenroRa.Shared.InfoBox;

namespace ZenroRa.Shared.SiteHintSettings
{
  public class SiteHintInfoBoxSettings
  {
    public bool DoNotShowAgain { get; set; }

    public bool DoNotShowAgainForCopyPasteLink { get; set; }

    public virtual bool IsChanged() => this.DoNotShowAgain || this.DoNotShowAgainForCopyPasteLink;
  }

  public class SiteHintSettings
  {
    public string SourceName { get; set; } = string.Empty;

    public double AccurateSpeed { get; set; } = 1.0;

    public RecordingModeType RecordingMode { get; set; } = RecordingModeType.RecordAll;

    public SiteHintInfoBoxSettings InfoBoxSettings { get; set; } = new SiteHintInfoBoxSettings();

    /// <summary>
    /// SourceName and RecordingMode are not checked, so a mode change alone returns false.
    /// </summary>
    public virtual bool IsChanged() => (double) this.AccurateSpeed != 1.0 || this.InfoBoxSettings.IsChanged();
  }
}
