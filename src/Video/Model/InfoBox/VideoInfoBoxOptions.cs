/*
 * Bindable state for four recording-mode choices, each with an Enabled and a Selected flag, plus
 * an overall options switch; every setter goes through SetAndNotify so bound views update.
 * VideoInfoBoxController enables choices, preselects the stored mode and later reads the Selected
 * flags back to pick the mode to save.
 */
using ManagedInterfaces;

namespace ZenroRa.Video.Model.InfoBox
{
  public class VideoInfoBoxOptions : BindableObject
  {
    private bool isOptionsEnabled;
    private bool isBrowseAndLoadOptionEnabled;
    private bool isRecordAllVideosOptionEnabled;
    private bool isSelectVideoToRecordOptionEnabled;
    private bool isDragAndDropOptionEnabled;
    /// <summary>
    /// The Selected flags are independent: setting one never clears the others, so any exclusivity
    /// must come from the bound view. When several are true, the controller takes the first in the
    /// order BrowseAndLoad, RecordAll, SelectToRecord, DragAndDrop.
    /// </summary>
    private bool isBrowseAndLoadOptionSelected;
    private bool isRecordAllVideosOptionSelected;
    private bool isSelectVideoToRecordOptionSelected;
    private bool isDragAndDropOptionSelected;

    public bool IsOptionsEnabled
    {
      get => this.isOptionsEnabled;
      // nameof keeps the notified name in step with the property name, so renaming a property
      // cannot silently break its binding updates.
      set => this.SetAndNotify<bool>(ref this.isOptionsEnabled, value, nameof (IsOptionsEnabled));
    }

    public bool IsBrowseAndLoadOptionEnabled
    {
      get => this.isBrowseAndLoadOptionEnabled;
      set => this.SetAndNotify<bool>(ref this.isBrowseAndLoadOptionEnabled, value, nameof (IsBrowseAndLoadOptionEnabled));
    }

    public bool IsRecordAllVideosOptionEnabled
    {
      get => this.isRecordAllVideosOptionEnabled;
      set => this.SetAndNotify<bool>(ref this.isRecordAllVideosOptionEnabled, value, nameof (IsRecordAllVideosOptionEnabled));
    }

    public bool IsSelectVideoToRecordOptionEnabled
    {
      get => this.isSelectVideoToRecordOptionEnabled;
      set => this.SetAndNotify<bool>(ref this.isSelectVideoToRecordOptionEnabled, value, nameof (IsSelectVideoToRecordOptionEnabled));
    }

    public bool IsDragAndDropOptionEnabled
    {
      get => this.isDragAndDropOptionEnabled;
      set => this.SetAndNotify<bool>(ref this.isDragAndDropOptionEnabled, value, nameof (IsDragAndDropOptionEnabled));
    }

    public bool IsBrowseAndLoadOptionSelected
    {
      get => this.isBrowseAndLoadOptionSelected;
      set => this.SetAndNotify<bool>(ref this.isBrowseAndLoadOptionSelected, value, nameof (IsBrowseAndLoadOptionSelected));
    }

    public bool IsRecordAllVideosOptionSelected
    {
      get => this.isRecordAllVideosOptionSelected;
      set => this.SetAndNotify<bool>(ref this.isRecordAllVideosOptionSelected, value, nameof (IsRecordAllVideosOptionSelected));
    }

    public bool IsSelectVideoToRecordOptionSelected
    {
      get => this.isSelectVideoToRecordOptionSelected;
      set => this.SetAndNotify<bool>(ref this.isSelectVideoToRecordOptionSelected, value, nameof (IsSelectVideoToRecordOptionSelected));
    }

    public bool IsDragAndDropOptionSelected
    {
      get => this.isDragAndDropOptionSelected;
      set => this.SetAndNotify<bool>(ref this.isDragAndDropOptionSelected, value, nameof (IsDragAndDropOptionSelected));
    }
  }
}
