/*
 * Opens the application's forms from one place and keeps at most one instance each of the
 * settings, about, update and alert skin browser windows in static fields. Each Show method reuses
 * the stored form unless it is null or disposed. Otherwise it creates the form and hooks
 * FormClosed to clear the field, so the next call builds a fresh form. Non-modal windows go
 * through _standardWindowShow, which restores, shows and focuses them. The main contact list is
 * taken from frmContactList.CurrentWindow instead of a field here.
 */
using System.Windows.Forms;

namespace FacebookDiscovery
{
    public static class WindowManager
    {
        #region Members
        static frmAbout _aboutWindow;
        static frmSettings _settingsWindow;
        static frmUpdate _updateWindow;
        static frmAlertSkinBrowser _alertSkinBrowser;
        #endregion

        #region Methods
        public static void ShowMain()
        {
            frmContactList.CurrentWindow.Visible = true;
            frmContactList.CurrentWindow.Show();
            if (frmContactList.CurrentWindow.WindowState == FormWindowState.Minimized)
                frmContactList.CurrentWindow.WindowState = FormWindowState.Normal;
            _standardWindowShow(frmContactList.CurrentWindow);
            frmContactList.CurrentWindow.Show();
            frmContactList.CurrentWindow.Activate();
            frmContactList.CurrentWindow.BringToFront();
        }
        public static frmSettings ShowSettings()
        {
            if (_settingsWindow == null || _settingsWindow.IsDisposed)
            {
                _settingsWindow = new frmSettings();
                // Clearing the field on close makes the next ShowSettings create a new form
                // instead of touching a closed one.
                _settingsWindow.FormClosed += (FormClosedEventHandler)
                    delegate
                    {
                        _settingsWindow = null;
                    };
            }
            _standardWindowShow(_settingsWindow);
            // The form is returned so the caller can act on the open settings window; it also
            // stays reachable through CurrentSettingsWindow.
            return _settingsWindow;
        }
        public static frmSettings CurrentSettingsWindow
        {
            // Null while no settings window is open, because the FormClosed handler resets the
            // field.
            get { return _settingsWindow; }
        }
        public static void ShowAlertSkinBrowser(Form parent)
        {
            if (_alertSkinBrowser == null || _alertSkinBrowser.IsDisposed)
            {
                _alertSkinBrowser = new frmAlertSkinBrowser();
                _alertSkinBrowser.FormClosed += (FormClosedEventHandler)
                    delegate
                    {
                        _alertSkinBrowser = null;
                    };
            }
            // Opened modally over parent, so this call blocks until the browser closes. A closed
            // modal window is only hidden, so it is disposed here.
            frmAlertSkinBrowser browser = _alertSkinBrowser;
            browser.ShowDialog(parent);
            browser.Dispose();
        }
        public static void ShowAbout()
        {
            if (_aboutWindow == null || _aboutWindow.IsDisposed)
            {
                _aboutWindow = new frmAbout();
                _aboutWindow.FormClosed += (FormClosedEventHandler)
                    delegate
                    {
                        _aboutWindow = null;
                    };
            }
            _standardWindowShow(_aboutWindow);
        }
        public static void ShowUpdate(string URL, int version)
        {
            if (_updateWindow == null || _updateWindow.IsDisposed)
            {
                _updateWindow = new frmUpdate(version);
                _updateWindow.FormClosed += (FormClosedEventHandler)
                    delegate
                    {
                        _updateWindow = null;
                    };
            }
            // The URL is assigned on every call, so an already open update window takes the newest
            // URL. The version is only used when the form is first created.
            _updateWindow.URL = URL;
            _standardWindowShow(_updateWindow);
        }
        public static void ShowTrayInfo()
        {
            // Acts as a one-time notice: the flag is turned off and saved before showing, so later
            // calls return early once the setting has been saved.
            if (!Settings.Values.ShowTrayInfo)
                return;
            Settings.Values.ShowTrayInfo = false;
            Settings.Save();
            // A new frmTray is created on each call and is not kept in a field.
            _standardWindowShow(new frmTray());
        }
        private static void _standardWindowShow(Forms.Window window)
        {
            // A minimized window is first set back to Normal, so it appears at its usual size
            // before being shown, focused and raised to the front.
            if (window.WindowState == FormWindowState.Minimized)
                window.WindowState = FormWindowState.Normal;
            window.Show();
            window.Activate();
            window.BringToFront();
        }
        #endregion
    }
}
