/*
 * Lifts a browser UserControl out of, or puts one into, the Grid named "captureContainer" inside
 * an owner element, but only after the owner has been laid out. Both CutBrowserControl and
 * InsertBrowserControl first await IsControlRendered. That check fails at once if the owner is
 * null, not loaded or not visible, and otherwise polls the owner's actual size up to ten times,
 * one second apart. Whenever the wait fails, or the container or named child is missing, the
 * methods return false and leave the visual tree as it was.
 */
using Capture;
using System;
using System.Collections.Generic;
using ManagedInterfaces;
using System.Windows;
using BelsaTra.Utils;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public static class InternalBrowserHolderHelper
    {
        public static async Task<bool> CutBrowserControl(FrameworkElement owner, string controlName)
        {
            bool isRendered = await IsControlRendered(owner);
            if (isRendered)
            {
                Grid parent = GUIUtils.FindName<Grid>("captureContainer", owner);
                if (parent != null)
                {
                    UserControl child = GUIUtils.FindName<UserControl>(controlName, parent);
                    if (child != null)
                    {
                        // True is returned only when both the container and a UserControl with the
                        // given name were found and the child was removed.
                        parent.Children.Remove(child);
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        public static async Task<bool> InsertBrowserControl(FrameworkElement owner, FrameworkElement child)
        {
            bool isRendered = await IsControlRendered(owner);
            if (isRendered)
            {
                Grid grid = GUIUtils.FindName<Grid>("captureContainer", owner);
                if (grid != null)
                {
                    // The row is set on the child before it joins the grid, so it lands in row 0
                    // of the container.
                    Grid.SetRow(child, 0);
                    grid.Children.Add(child);
                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Poor selector for testing if a <see cref="FrameworkElement"/> is rendered (and visible)
        /// </summary>
        public static async Task<bool> IsControlRendered(FrameworkElement element)
        {
            // Loaded and visible are checked once, before polling; failing either returns false
            // with no wait.
            if (element != null && element.IsLoaded && element.IsVisible)
            {
                int numberOfAttempts = 10;
                for (int i = 0; i < numberOfAttempts; i++)
                {
                    if (element.ActualHeight > 0 && element.ActualWidth > 0)
                    {
                        return true;
                    }

                    // The delay follows every failed size check, so an element that never gets a
                    // size returns false after about ten seconds.
                    await Task.Delay(1000);
                }
            }
            return false;
        }
    }
}
