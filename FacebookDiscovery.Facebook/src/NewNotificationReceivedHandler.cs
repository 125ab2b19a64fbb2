/*
 * Declares the callback shape for a single newly arrived notification.
 */
namespace FacebookDiscovery.Facebook
{
    public delegate void NewNotificationReceivedHandler(NotificationItem notification);
}
