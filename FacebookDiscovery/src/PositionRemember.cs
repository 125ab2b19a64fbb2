/*
 * Stores and restores a form's place, size and state in WindowPositionDataCache entries keyed by a
 * name. Remember is the main path: it applies minimum and default sizes, any stored location or
 * else centering, any stored size and the maximized flag, then hooks Load to move a window whose
 * corner is off every screen to the origin, and Closed to record its bounds and call
 * Settings.Save. Save and Load do the same work under any key and handle docked Window forms,
 * without calling Settings.Save themselves.
 */
using System;
using System.Windows.Forms;
using FacebookDiscovery.Forms;
using System.Drawing;

namespace FacebookDiscovery
{
    static class PositionRemember
    {
        public static void Save(Form w, string uniqueName)
        {

            
            WindowPositionDataCache p = WindowPositionDataCache.Find(uniqueName);

            // support for dockable windows
            if (w is FacebookDiscovery.Forms.Window && (w as FacebookDiscovery.Forms.Window).Docking.IsDocked)
            {
                FacebookDiscovery.Forms.Window fw = (w as FacebookDiscovery.Forms.Window);
                // A docked window stores its bounds from before docking, so it reopens with its
                // floating place and size; Maximized is left as it was.
                p.Location = fw.Docking.beforeDockLocation;
                p.Height = fw.Docking.beforeDockSize.Height;
                p.Width = fw.Docking.beforeDockSize.Width;
                p.Docked = true;
                return;
            }
            // For a minimized or maximized form, RestoreBounds gives the normal-state bounds;
            // Maximized is true only for the maximized case, so a minimized form comes back
            // normal.
            if (w.WindowState != FormWindowState.Normal)
            {
                p.Location = w.RestoreBounds.Location;
                p.Height = w.RestoreBounds.Height;
                p.Width = w.RestoreBounds.Width;
                p.Maximized = w.WindowState == FormWindowState.Maximized;
                p.Docked = false;
            }
            else
            {
                p.Location = w.Location;
                p.Height = w.Height;
                p.Width = w.Width;
                p.Maximized = false;
                p.Docked = false;
            }
        }
        public static void Load(Form w, string uniqueName)
        {
            
            
            WindowPositionDataCache p = WindowPositionDataCache.Find(uniqueName);
            // Each value is applied only if stored; otherwise the form keeps its current value.
            if (p.Location.HasValue)
                w.Location = p.Location.Value;

            if (p.Width.HasValue && p.Height.HasValue)
                w.Size = new Size(p.Width.Value, p.Height.Value);

            if (p.Maximized)
                w.WindowState = FormWindowState.Maximized;

            // docking support for dockable windows
            if (w is FacebookDiscovery.Forms.Window && p.Docked)
                (w as FacebookDiscovery.Forms.Window).Docking.IsDocked = true;
        }

        public static void Remember(Form w, int minWidth, int minHeight, int defaultWidth, int defaultHeight, bool showAndFocus)
        {
            try
            {
                if (w == null)
                    return;
                // The form's Name is the cache key, so an unnamed form gets no restore and no
                // hooks.
                if (string.IsNullOrEmpty(w.Name))
                    return;

                // Hooked before the form can show, so the off-screen check runs on its first load.
                w.Load += new EventHandler(w_Load);
                WindowPositionDataCache p = WindowPositionDataCache.Find(w.Name);
                w.MinimumSize = new Size(minWidth, minHeight);
                // The default size is set before CenterForm so centering uses it; a stored size
                // replaces it below.
                w.Size = new Size(defaultWidth, defaultHeight);

                if (p.Location.HasValue)
                {
                    // Manual keeps WinForms from moving the form away from the stored Left and Top
                    // when it shows.
                    w.StartPosition = FormStartPosition.Manual;
                    w.Left = p.Location.Value.X;
                    w.Top = p.Location.Value.Y;
                }
                else
                {
                    CenterForm(w);
                }

                if (p.Width.HasValue && p.Height.HasValue)
                {
                    w.Size = new Size(p.Width.Value, p.Height.Value);
                }
                else
                {
                    w.Size = new Size(defaultWidth, defaultHeight);
                }

                if (showAndFocus)
                {
                    w.Show();
                    w.Focus();
                }

                if (p.Maximized)
                {
                    w.WindowState = FormWindowState.Maximized;
                }
                // Ensures the form never starts minimized, even if it was minimized before this
                // call.
                if (w.WindowState == FormWindowState.Minimized)
                {
                    w.WindowState = FormWindowState.Normal;
                }

                // Closed is hooked only if no step above threw; after an exception the fallback
                // shows the form but its bounds are not recorded on close.
                w.Closed += new EventHandler(w_Closed);


            }
            catch
            {
                // The fallback shows the form centered whether or not showAndFocus was set.
                w.Size = new Size(defaultWidth, defaultHeight);
                w.MinimumSize = new Size(minWidth, minHeight);
                w.StartPosition = FormStartPosition.CenterScreen;
                w.Show();
            }

        }
        public static void CenterForm(Form w)
        {
            // Example: a 1920x1040 working area and an 800x600 form give (560, 220); CenterScreen
            // is also set for when the form is shown.
            w.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - w.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - w.Height / 2);
            w.StartPosition = FormStartPosition.CenterScreen;
        }



        #region events

        static void w_Load(object sender, EventArgs e)
        {

            Form w = sender as Form;
            if (w != null)
            {
                // Only the top-left corner is tested; example: Left -50 on a single screen at the
                // origin puts the form at (0, 0).
                if (!IsOnScreen(w.Left, w.Top))
                    w.Location = new Point(0, 0);
            }
        }

        /// <summary>
        /// True if the point lies in any screen's working area; a point on the taskbar counts as
        /// off-screen.
        /// </summary>
        static bool IsOnScreen(int x, int y)
        {

            Screen[] screens = Screen.AllScreens;
            foreach (Screen screen in screens)
            {
                Point p = new Point(x, y);
                if (screen.WorkingArea.Contains(p))
                    return true;
            }
            return false;
        }

        static void w_Closed(object sender, EventArgs e)
        {
            Form w = sender as Form;
            if (w == null)
                return;
            WindowPositionDataCache p = WindowPositionDataCache.Find(w.Name);
            // Bounds of a maximized window are not saved, so the last normal bounds are kept and
            // only the flag changes. A minimized window saves its normal-state bounds, not the
            // icon's place and size.
            if (w.WindowState != FormWindowState.Maximized)
            {
                Rectangle bounds = w.WindowState == FormWindowState.Minimized ? w.RestoreBounds : w.Bounds;
                p.Location = bounds.Location;
                p.Width = bounds.Width;
                p.Height = bounds.Height;
                p.Maximized = false;
            }
            else
            {
                p.Maximized = true;
            }
            // Called on every close, so each close stores the new bounds at once.
            Settings.Save();

        }
        #endregion
    }
}
