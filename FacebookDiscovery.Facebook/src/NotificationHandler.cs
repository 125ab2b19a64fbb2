using System;
using System.Collections.Generic;
using System.Threading;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// The user's notifications, read through the REST API. The channel announces new ones.
    /// </summary>
    public class NotificationHandler
    {
        private readonly FacebookClient _client;
        private readonly HashSet<long> _known = new HashSet<long>();
        private readonly object _sync = new object();
        private List<NotificationItem> _items = new List<NotificationItem>();
        private bool _loaded;

        /// <summary>
        /// Raised once per new notification; those present at sign-in are not new.
        /// </summary>
        public event NewNotificationReceivedHandler NewNotificationReceived;
        /// <summary>
        /// Raised with the full list after each refresh.
        /// </summary>
        public event NotificationsUpdatedHandler NotificationsUpdated;

        internal NotificationHandler(FacebookClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Loads the notifications, read ones included; raises NewNotificationReceived for each unread one not seen
        /// before, then NotificationsUpdated.
        /// </summary>
        internal void Refresh()
        {
            if (!_client.SignedIn)
            {
                return;
            }
            List<NotificationItem> items;
            List<NotificationItem> added = new List<NotificationItem>();
            lock (_sync)
            {
                items = NotificationItem.Parse(_client.Rest("notifications.getList", "include_read", "true").OuterXml);
                foreach (NotificationItem item in items)
                {
                    if (_known.Add(item.notification_id) && _loaded && item.is_unread == "1")
                    {
                        added.Add(item);
                    }
                }
                _loaded = true;
                _items = items;
            }
            NewNotificationReceivedHandler received = NewNotificationReceived;
            if (received != null)
            {
                foreach (NotificationItem item in added)
                {
                    received(item);
                }
            }
            NotificationsUpdatedHandler updated = NotificationsUpdated;
            if (updated != null)
            {
                updated(items);
            }
        }

        /// <summary>
        /// Marks all unread notifications as read in the background, then refreshes.
        /// </summary>
        public void MarkAllAsReadAsync()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    if (!_client.SignedIn)
                    {
                        return;
                    }
                    List<string> ids = new List<string>();
                    foreach (NotificationItem item in _items)
                    {
                        if (item.is_unread == "1")
                        {
                            ids.Add(item.notification_id.ToString());
                        }
                    }
                    if (ids.Count > 0)
                    {
                        _client.Rest("notifications.markRead", "notification_ids", string.Join(",", ids.ToArray()));
                    }
                    Refresh();
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
