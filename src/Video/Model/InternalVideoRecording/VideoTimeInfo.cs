/*
 * Bindable playback position with current time, duration, a formatted duration and a percentage;
 * nothing here derives one from another, so whoever sets Current or Duration must also update
 * PositionPercent and FormatedDuration to keep them consistent.
 */
using ManagedInterfaces;

namespace ZenroRa.Video.Model.InternalVideoRecording
{
  public class VideoTimeInfo : BindableObject
  {
    private int current;
    private int duration;
    /// <summary>
    /// Starts empty, not null, before the first update.
    /// </summary>
    private string formatedDuration = string.Empty;
    private int positionPercent;

    public int Current
    {
      get => this.current;
      set => this.SetAndNotify<int>(ref this.current, value, nameof (Current));
    }

    public int Duration
    {
      get => this.duration;
      set => this.SetAndNotify<int>(ref this.duration, value, nameof (Duration));
    }

    public int PositionPercent
    {
      get => this.positionPercent;
      set => this.SetAndNotify<int>(ref this.positionPercent, value, nameof (PositionPercent));
    }

    public string FormatedDuration
    {
      get => this.formatedDuration;
      set => this.SetAndNotify<string>(ref this.formatedDuration, value, nameof (FormatedDuration));
    }
  }
}
