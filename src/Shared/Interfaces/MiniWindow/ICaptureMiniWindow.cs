/*
 * Declares how a capture mini window is closed, with a stop flag and a reason, and how its WPF
 * Window is obtained.
 */
using System.Windows;

namespace ZenroRa.Shared.Interfaces.MiniWindow
{
    public enum CaptureMiniWindowCloseOccasion
    {
        Unset,
        OkayOrNext,
        CancelOrStop
    }

    public interface ICaptureMiniWindow
    {
        void CloseCaptureMiniWindow(bool stopSession, CaptureMiniWindowCloseOccasion closeOccasion);

        Window GetWindow();
    }
}
