/*
 * Checks that NotificationItem.Parse turns a notifications_get_response into one item per
 * notification and gives each item the icon_url of the app whose app_id matches its own. Both
 * facts pass the same two fragments to AssertParsed, once with the apps list after the
 * notifications and once before it, so the matching cannot depend on section order.
 */
using System.Collections.Generic;
using FacebookDiscovery.Facebook;
using Xunit;

namespace FacebookDiscovery.Tests.Facebook
{
    public class NotificationItemTests
    {
        /// <summary>
        /// Three notifications: the first has every field, the second lacks sender and texts, and
        /// the third names an app_id with no entry in Apps and has no is_unread.
        /// </summary>
        const string Notifications =
            "<notifications>" +
            "<notification><notification_id>7</notification_id><sender_id>100</sender_id><recipient_id>200</recipient_id>" +
            "<title_text>Ann commented</title_text><body_text>hi</body_text><href>http://x/p</href><app_id>19675640871</app_id><is_unread>1</is_unread></notification>" +
            "<notification><notification_id>8</notification_id><app_id>2309869772</app_id><is_unread>0</is_unread></notification>" +
            "<notification><notification_id>9</notification_id><app_id>555</app_id></notification>" +
            "</notifications>";

        const string Apps =
            "<apps><app><app_id>19675640871</app_id><icon_url>http://x/wall.gif</icon_url></app>" +
            "<app><app_id>2309869772</app_id><icon_url>http://x/link.gif</icon_url></app></apps>";

        static void AssertParsed(List<NotificationItem> items)
        {
            Assert.Equal(3, items.Count);
            Assert.Equal(7L, items[0].notification_id);
            Assert.Equal("100", items[0].sender_id);
            Assert.Equal("Ann commented", items[0].title_text);
            Assert.Equal("1", items[0].is_unread);
            Assert.Equal("http://x/wall.gif", items[0].app_icon_url);
            Assert.Equal("http://x/link.gif", items[1].app_icon_url);
            // A missing sender_id element reads as an empty string, while a notification whose app
            // has no icon entry is left with a null app_icon_url.
            Assert.Equal(string.Empty, items[1].sender_id);
            Assert.Null(items[2].app_icon_url);
        }

        [Fact]
        public void ParsesNotificationsBeforeApps()
        {
            AssertParsed(NotificationItem.Parse("<?xml version=\"1.0\" encoding=\"UTF-8\"?><notifications_get_response>" + Notifications + Apps + "</notifications_get_response>"));
        }

        [Fact]
        public void ParsesAppsBeforeNotifications()
        {
            AssertParsed(NotificationItem.Parse("<?xml version=\"1.0\" encoding=\"UTF-8\"?><notifications_get_response>" + Apps + Notifications + "</notifications_get_response>"));
        }
    }
}
