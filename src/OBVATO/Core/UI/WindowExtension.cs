/*
 * Arranges and minimizes the windows owned by a WPF window. RealignChildWindows walks owned
 * windows recursively and cascades them from the owner's top-left corner, 50 units apart for each
 * visible window. MinimizeObstructingChildren minimizes owned windows whose screen rectangle
 * overlaps the owner's, which IsWindowObstructingParent measures through native window handles.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace OBVATO.Core.UI
{
    public static class WindowExtension
    {
        /// <summary>
        /// Inset applied to the left and top edges of both rectangles before the overlap test.
        /// </summary>
        private const int c_ObstructingErrorMargin = 5;

        /// <summary>
        /// childIndex is the cascade slot of the first owned window. Each visible window takes the
        /// next slot, and a hidden one shares its slot with whatever follows. A visible window's
        /// own owned windows restart at slot 0 against it, while those of a hidden window continue
        /// from the current slot against the hidden window's owner.
        /// </summary>
        public static void RealignChildWindows(this Window window, int childIndex = 0)
        {
            int nextPos = childIndex;
            foreach (Window owned in window.OwnedWindows)
            {
                RealignChildWindow(owned, nextPos);
                if (owned.IsVisible)
                {
                    nextPos++;
                }
                RealignChildWindows(owned, !owned.IsVisible ? nextPos : 0);
            }
        }

        /// <summary>
        /// Places the window 20 units below and 25 + 50 × childIndex units right of the owner's
        /// top-left screen point. If the owner is hidden, the owner's own owner is used, one level
        /// only. Example: childIndex 2 gives Left = X + 125. WindowState is set to Normal first, so
        /// a minimized or maximized window is restored and shows at the new place.
        /// </summary>
        private static void RealignChildWindow(Window window, int childIndex)
        {
            if (window.Owner == null && !window.IsVisible)
            {
                return;
            }
            Window parent = window.Owner;
            if (!parent.IsVisible)
            {
                parent = parent.Owner;
                if (parent == null)
                {
                    return;
                }
            }

            Point point = parent.PointToScreen(new Point(0, 0));
            window.WindowState = WindowState.Normal;
            window.Top = point.Y + 20;
            window.Left = point.X + 25 + (childIndex * 50);
        }

        /// <summary>
        /// Only owned windows that are neither minimized nor hidden are tested against window. For
        /// a hidden owned window, its own owned windows are tested against it instead; the owned
        /// windows of visible windows are not visited.
        /// </summary>
        public static void MinimizeObstructingChildren(this Window window)
        {
            foreach (Window owned in window.OwnedWindows) 
            {
                if (owned.WindowState != WindowState.Minimized)
                {
                    if (!owned.IsVisible) 
                    {
                        owned.MinimizeObstructingChildren();
                    }
                    else
                    {
                        if (IsWindowObstructingParent(window, owned)) 
                        {
                            SystemCommands.MinimizeWindow(owned);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads both windows' screen rectangles from their native handles. Each left and top edge
        /// moves inward by the margin while width and height shrink by the same amount, so right
        /// and bottom edges stay put. Example: a parent from 0 to 800 and a child starting at 795
        /// give 5 to 800 and 800 onward; IntersectsWith counts touching edges, so this still counts
        /// as overlap.
        /// </summary>
        static private bool IsWindowObstructingParent(Window parent, Window child) 
        {
            JCCoreWindow.RECT wndParentRect = new JCCoreWindow.RECT();
            IntPtr hParent = new WindowInteropHelper(parent).Handle;
            JCCoreWindow.GetWindowRect(hParent, ref wndParentRect);
            int width = wndParentRect.Width;
            int height = wndParentRect.Height;

            JCCoreWindow.RECT wndChildRect = new JCCoreWindow.RECT();
            IntPtr hChild = new WindowInteropHelper(child).Handle;
            JCCoreWindow.GetWindowRect(hChild, ref wndChildRect);

            Rect rectParent = new Rect(
                wndParentRect.left + c_ObstructingErrorMargin,
                wndParentRect.top + c_ObstructingErrorMargin,
                width - c_ObstructingErrorMargin,
                height - c_ObstructingErrorMargin);

            Rect rectChild = new Rect(
                wndChildRect.left + c_ObstructingErrorMargin,
                wndChildRect.top + c_ObstructingErrorMargin,
                wndChildRect.Width - c_ObstructingErrorMargin,
                wndChildRect.Height - c_ObstructingErrorMargin);

            return rectParent.IntersectsWith(rectChild);
        }
    }
}
