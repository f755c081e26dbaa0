/*
 * Converts element and window geometry to screen coordinates and moves windows through the native
 * MoveWindow call, optionally first scaling device-independent sizes to pixels with the visual's
 * device transform.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BelsaTra.Utils;

namespace ZenroRa.Shared.UIHelper
{
  public static class UIHelper
  {
    public static Rect GetElementRect(FrameworkElement element)
    {
      Point elementPoint = UIHelper.GetElementPoint(element);
      return new Rect(elementPoint.X, elementPoint.Y, element.ActualWidth, element.ActualHeight);
    }

    public static Point GetElementPoint(FrameworkElement element) => element.PointToScreen(new Point(0.0, 0.0));

    /// <summary>
    /// The reference rect is anchored at 0,0, so this is true only when the window's screen
    /// top-left is exactly 0,0 and its actual size equals the work area size.
    /// </summary>
    public static bool IsWindowUseFullWorkArea(Window window)
    {
      Rect rect1 = new Rect(0.0, 0.0, SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Height);
      Rect elementRect = UIHelper.GetElementRect((FrameworkElement) window);
      return elementRect.Equals(rect1);
    }

    public static void MoveWindow(
      Window window,
      int left,
      int top,
      int width,
      int height,
      bool transformValues)
    {
      if (transformValues)
        UIHelper.MoveWindowWithTransform(window, (double) left, (double) top, (double) width, (double) height);
      else
        UIHelper.MoveWindow(window, left, top, width, height);
    }

    private static void MoveWindow(Window window, int left, int top, int width, int height) => User32.MoveWindow(new WindowInteropHelper(window).Handle, left, top, width, height, true);

    private static void MoveWindowWithTransform(
      Window window,
      double left,
      double top,
      double width,
      double height)
    {
      int pixelX1 = 0;
      int pixelY1 = 0;
      // Both coordinates are converted when either is non-zero; 0,0 is skipped because it scales
      // to 0,0 anyway.
      if (left != 0.0 || top != 0.0)
        UIHelper.TransformToPixels((Visual) window, left, top, out pixelX1, out pixelY1);
      int pixelX2;
      int pixelY2;
      UIHelper.TransformToPixels((Visual) window, width, height, out pixelX2, out pixelY2);
      UIHelper.MoveWindow(window, pixelX1, pixelY1, pixelX2, pixelY2);
    }

    /// <summary>
    /// Scales by the transform's diagonal and truncates: at 150% scaling M11 is 1.5, so 801 units
    /// become (int)1201.5 = 1201 pixels.
    /// </summary>
    public static void TransformToPixels(
      Visual visual,
      double unitX,
      double unitY,
      out int pixelX,
      out int pixelY)
    {
      Matrix transformToDevice;
      PresentationSource fromVisual = PresentationSource.FromVisual(visual);
      if (fromVisual != null)
      {
        transformToDevice = fromVisual.CompositionTarget.TransformToDevice;
      }
      else
      {
        // A visual with no presentation source has no transform of its own, so a temporary
        // HwndSource supplies the system one and is disposed at once.
        using (HwndSource hwndSource = new HwndSource(new HwndSourceParameters()))
          transformToDevice = hwndSource.CompositionTarget.TransformToDevice;
      }
      pixelX = (int) ((double) transformToDevice.M11 * unitX);
      pixelY = (int) ((double) transformToDevice.M22 * unitY);
    }
  }
}
