using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Docks a Window to the right edge of the working area of its screen, at full height, and
    /// puts it back where it was.
    /// </summary>
    public class WindowDocking
    {
        private readonly Window _window;
        private bool _isDocked;

        /// <summary>
        /// Where the window was before it docked; it returns there on undocking.
        /// </summary>
        public Point beforeDockLocation;
        public Size beforeDockSize;

        public event EventHandler DockChanged;

        public WindowDocking(Window window)
        {
            _window = window;
        }

        public bool IsDocked
        {
            get { return _isDocked; }
            set
            {
                if (_isDocked == value)
                    return;

                if (value)
                {
                    if (_window.WindowState != FormWindowState.Normal)
                        _window.WindowState = FormWindowState.Normal;
                    beforeDockLocation = _window.Location;
                    beforeDockSize = _window.Size;
                    Rectangle area = Screen.FromControl(_window).WorkingArea;
                    _window.Bounds = new Rectangle(area.Right - _window.Width, area.Top, _window.Width, area.Height);
                }
                else
                {
                    _window.Bounds = new Rectangle(beforeDockLocation, beforeDockSize);
                }

                _isDocked = value;
                if (DockChanged != null)
                    DockChanged(_window, EventArgs.Empty);
            }
        }
    }
}
