// Contracts of the program's views that the first commit imports (DataContracts.Enums, Utils.Win):
// the views implement and hand them in; they are not rebuilt here.
using System.Windows;

namespace DataContracts.Enums
{
    public enum ActiveVideoPanel
    {
        VideoMyDownloads,
        VideoSearching,
        Queue,
        Custom,
    }
}

namespace Utils.Win
{
    public interface IInternalRecordingWindow
    {
        void ShowWindow(bool makeVisibleAtStartup);
        void CloseWindow();
        void NavigateToUrl(string url);
        void ActivateVisibilityMode(bool activate);
        void ActivateFullscreen(bool activate);
        void ChangeWindowState(WindowState windowState);
    }

    public interface IInternalBrowserHolder
    {
        UIElement GetCaptureBrowserElement();
        void CutCaptureBrowser(ref UIElement browser);
        void InsertCaptureBrowser(UIElement browser);
    }
}
