using System.Windows.Forms;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery
{
    /// <summary>
    /// Provides an event logging mechanism.
    /// </summary>
    public static class EventLog
    {
        /// <summary>
        /// Delegates to handle the ItemLogged event.
        /// </summary>
        /// <param name="item">The item.</param>
        public delegate void ItemLoggedHandler(ListViewItem item);

        /// <summary>
        /// Occurs when [item logged].
        /// </summary>
        public static event ItemLoggedHandler ItemLogged;


        /// <summary>
        /// Logs the specified event text.  This method is only used in the
        /// context of events not associated with particular friends.
        /// </summary>
        /// <param name="eventText">The event text.</param>
        public static ListViewItem Log(string eventText)
        {
            if (string.IsNullOrEmpty(eventText))
                return null;
            // Events not tied to a friend are attributed to the fixed source "You".
            return Log("You", eventText);
        }

        /// <summary>
        /// Logs the specified contact using that constact's name formatted
        /// prior to the event text.
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <param name="eventText">The event text.</param>
        public static ListViewItem Log(Contact contact, string eventText)
        {
            if (contact == null || string.IsNullOrEmpty(eventText))
                return null;

            return Log(contact.Name, eventText);
        }

        /// <summary>
        /// Logs the specified event with the given friend name.
        /// </summary>
        /// <param name="friend">The friend.</param>
        /// <param name="eventText">The event text.</param>
        public static ListViewItem Log(string friend, string eventText)
        {

            // Returns null without logging when either part is empty; callers must handle a null
            // result.
            if (string.IsNullOrEmpty(friend) || string.IsNullOrEmpty(eventText))
                return null;

            // Columns are time, source, text, in that order; the time uses the current culture's
            // short format, so entries carry no date or seconds.
            ListViewItem item = new ListViewItem(System.DateTime.Now.ToShortTimeString());
            item.SubItems.Add(friend);
            item.SubItems.Add(eventText);

            frmEventLog.Window.logListView.Items.Add(item);
            // Auto-scrolls to the new row only while the log window lacks focus, so a user reading
            // the list is not jumped away from their position.
            if (!frmEventLog.Window.Focused)
                frmEventLog.Window.logListView.EnsureVisible(frmEventLog.Window.logListView.Items.IndexOf(item));

            // Handlers get the same ListViewItem instance that is shown in the list, so changes
            // they make to it appear in the window.
            if (ItemLogged != null)
                ItemLogged(item);

            return item;
        }

        /// <summary>
        /// Clears the items in the list view.
        /// </summary>
        internal static void ClearItems()
        {
            frmEventLog.Window.logListView.Items.Clear();
        }

        /// <summary>
        /// Unlike the other overloads, this returns nothing, and an empty title is still logged.
        /// </summary>
        internal static void Log(NotificationItem notification)
        {
            if (notification == null)
                return;

            ListViewItem item = new ListViewItem(System.DateTime.Now.ToShortTimeString());
            item.SubItems.Add("Notification");
            // The body is appended after " - " only when present, so a notification with only a
            // title shows no dangling separator.
            item.SubItems.Add(notification.title_text + (string.IsNullOrEmpty(notification.body_text) ? string.Empty : " - " + notification.body_text));

            frmEventLog.Window.logListView.Items.Add(item);
            if (!frmEventLog.Window.Focused)
                frmEventLog.Window.logListView.EnsureVisible(frmEventLog.Window.logListView.Items.IndexOf(item));

            if (ItemLogged != null)
                ItemLogged(item);
        }
    }
}
