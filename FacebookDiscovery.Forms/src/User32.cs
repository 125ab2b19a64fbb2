using System;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// The window functions the controls use, done through Windows Forms so they also run where
    /// user32 is not there.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// Moves and sizes the control that owns the handle. False when no control of this
        /// process owns it.
        /// </summary>
        public static bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;

            control.SetBounds(x, y, width, height);
            if (repaint)
                control.Invalidate(true);
            return true;
        }
    }
}
