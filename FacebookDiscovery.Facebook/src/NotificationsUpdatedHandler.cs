/*
 * Declares the callback shape that receives a list of notification items.
 */
using System.Collections.Generic;

namespace FacebookDiscovery.Facebook
{
    public delegate void NotificationsUpdatedHandler(List<NotificationItem> notificationItems);
}
