/*
 * A list view that hands each window message first to a ResizeParent built for its current parent;
 * any message the helper claims never reaches the list view.
 */
using System;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    public class DiscoveryListView : ListView
    {
        private ResizeParent resizeParent;

        /// <summary>
        /// Set when a message is claimed, so that the next WM_SETCURSOR is dropped once and the
        /// list view's own cursor handling does not run for it.
        /// </summary>
        private bool ignorNextSetCursor = false;

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // A new helper is built on every parent change, so it always wraps the current parent.
            resizeParent = new ResizeParent(Parent);
        }

        protected override void WndProc(ref Message m)
        {
            if (resizeParent != null && resizeParent.WndProc(ref m))
            {
                // block the message
                m.Msg = 0;
                ignorNextSetCursor = true;
                return;
            }

            // this gets called every time the mouse moves
            if (ignorNextSetCursor && m.Msg == (int)WinMsgConstants.WM_SETCURSOR)
            {
                ignorNextSetCursor = false;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
