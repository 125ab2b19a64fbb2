/*
 * Keeps at most one open chat window per contact ID in the Windows list. CreateIMWindow reuses an
 * undisposed window with that ID or builds one bound to fbChat and the current contact list form,
 * hooking FormClosed so a closed window leaves the list. AddMessageReceived opens a window for a
 * sender who has none, gives it the message and shows it without focus. fbChat must be set before
 * any window is created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using FacebookDiscovery.Facebook;
using FacebookDiscovery.Facebook.Messages;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery.IMWindows
{
    static class IMWindowManager
    {
        private const int SW_SHOWNOACTIVATE = 4;
        private const int HWND_TOPMOST = -1;
        private const uint SWP_NOACTIVATE = 0x0010;
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

        internal static FacebookClient fbChat;

        public static List<IMWindow> Windows = new List<IMWindow>();

        /// <summary>
        /// Disposed windows still in the list are skipped, so a closed window with the same ID is
        /// never handed back.
        /// </summary>
        private static IMWindow FindIMWindow(ContactBase Contact)
        {
            foreach (IMWindow w in Windows)
            {
                if (w.Contact.ID == Contact.ID && !w.IsDisposed)
                    return w;
            }
            return null;

        }
        private static IMWindow FindIMWindow(long id)
        {
            foreach (IMWindow w in Windows)
            {
                if (w.Contact.ID == id && !w.IsDisposed)
                    return w;
            }
            return null;

        }

        public static IMWindow CreateIMWindow(Contact Contact)
        {
            IMWindow existing = FindIMWindow(Contact);
            if (existing != null)
            {
                return existing;
            }

            IMWindow newWindow = new IMWindow(frmContactList.CurrentWindow, fbChat, Contact);
            Windows.Add(newWindow);
            // The handler drops the window from Windows once it closes.
            newWindow.FormClosed += new FormClosedEventHandler(newWindow_FormClosed);
            return newWindow;
        }
        public static void ShowOpenIMWindow(IMWindow w)
        {
            // Showing first lets the restore from minimized and BringToFront act on a visible
            // form.
            w.Show();
            if (w.WindowState == FormWindowState.Minimized)
                w.WindowState = FormWindowState.Normal;
            w.BringToFront();
        }

        private static void ShowInactiveWindow(Form frm)
        {
            // SW_SHOWNOACTIVATE and SWP_NOACTIVATE show the window without taking focus from the
            // form the user is in.
            ShowWindow(frm.Handle, SW_SHOWNOACTIVATE);
            SetWindowPos(frm.Handle.ToInt32(), 1, frm.Left, frm.Top, frm.Width, frm.Height, SWP_NOACTIVATE);
        }
        public static IMWindow AddMessageReceived(frmContactList contactList, FacebookChatMessage Message)
        {
            
            // The contact is looked up from the sender ID before a window is built for it.
            Contact c = fbChat.Contacts.Find(Message.From);
            IMWindow imWindow = FindIMWindow(Message.From);
            if (imWindow == null)
            {
                // Only a newly created window is given the message here, by calling its handler
                // directly with null event args.
                IMWindow window = CreateIMWindow(c);

                window.Messages_MessageReceived(Message, null);
                ShowInactiveWindow(window);
            }
            return null;
        }
        static void newWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!(sender is IMWindow))
                return;
            IMWindow w = (IMWindow)sender;
            w.FormClosed -= new FormClosedEventHandler(newWindow_FormClosed);
            // While CloseAll enumerates Windows, removing an item would make its foreach throw
            // InvalidOperationException, so CloseAll clears the list itself afterwards.
            if (!ClosingAll)
                Windows.Remove(w);
        }


        private static bool ClosingAll = false;

        public static void CloseAll()
        {
            if (Windows.Count == 0)
                return;
            // Set before the loop so every close handler leaves the list alone.
            ClosingAll = true;

            foreach (IMWindow w in Windows)
            {
                w.Close();
            }
            Windows.Clear();
            ClosingAll = false;
        }

        public static int Count
        {
            get { return Windows.Count; }
        }

        internal static void RefreshLayout()
        {
            foreach (IMWindow w in Windows)
            {
                // Calls each window's resize handler directly so it lays itself out again, then
                // repaints it and its child controls.
                w.IMWindow_Resize(null, new EventArgs());
                w.Invalidate(true);
            }
        }
    }
}
