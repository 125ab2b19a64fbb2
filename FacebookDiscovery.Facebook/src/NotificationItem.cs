/*
 * Turns a notifications XML response into NotificationItem objects. Parse loads the document and
 * reads both the notification entries and the app entries from the same root. It then copies each
 * app's icon URL onto every notification with a matching app_id. Child values are read through
 * SafeElementString and SafeElementLong, which yield an empty string or 0 instead of failing when
 * an element is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// Property names mirror the child element names read by DeserializeData. app_icon_url is not
    /// read from the notification element; it is filled from the apps list.
    /// </summary>
    public class NotificationItem
    {
        public long notification_id { get; set; }
        public string sender_id { get; set; }
        public string recipient_id { get; set; }
        public DateTime created_time { get; set; }
        public DateTime updated_time { get; set; }
        public string title_text { get; set; }
        public string body_text { get; set; }
        public string href { get; set; }
        public string app_id { get; set; }
        public string is_unread { get; set; }
        public string app_icon_url { get; set; }

        public NotificationItem()
        {

        }

        public static List<NotificationItem> Parse(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // ChildNodes[1] expects a node, such as an XML declaration, before the root. If the
            // root stands alone at index 0, this is null: the notification list comes back empty
            // and DeserializeAppData throws.
            List<NotificationItem> notifications = DeserializeNotificationItems(doc.ChildNodes[1]);
            List<NotificationAppData> appData = NotificationAppData.DeserializeAppData(doc.ChildNodes[1]);

            FillAppData(notifications, appData);

            return notifications;

        }

        private static List<NotificationItem> DeserializeNotificationItems(XmlNode xmlElement)
        {
            List<NotificationItem> notifications = new List<NotificationItem>();
            try
            {
                

                XmlNode node1 = xmlElement.ChildNodes[0];
                XmlNode node2 = xmlElement.ChildNodes[1];

                // If the first child is not named notifications, the second is used without
                // checking its name; for example, <apps/><notifications/> picks index 1.
                XmlNode searchFrom = node1.Name == "notifications" ? node1 : node2;

                foreach (XmlElement notificationElement in searchFrom.ChildNodes)
                {
                    notifications.Add(DeserializeData(notificationElement));
                    
                }
            }
            catch { }
            return notifications;
        }

        private static NotificationItem DeserializeData(XmlElement element)
        {
            return new NotificationItem()
            {
                notification_id = SafeElementLong(element, "notification_id"),
                sender_id = SafeElementString(element, "sender_id"),
                recipient_id = SafeElementString(element, "recipient_id"),
                created_time = Unix.Time.FromUnixTimestamp(SafeElementLong(element, "created_time"), true),
                updated_time = Unix.Time.FromUnixTimestamp(SafeElementLong(element, "updated_time"), true),
                title_text = SafeElementString(element, "title_text"),
                body_text = SafeElementString(element, "body_text"),
                href = SafeElementString(element, "href"),
                app_id = SafeElementString(element, "app_id"),
                is_unread = SafeElementString(element, "is_unread")
            };
        }

        internal static string SafeElementString(XmlElement element, string param)
        {

            string retValue = string.Empty;
            if (element == null) return retValue;

            XmlElement param_element = element[param];
            if (param_element != null)
                retValue = param_element.InnerText;
            return retValue;
        }

        internal static long SafeElementLong(XmlElement element, string param)
        {
            long retValue = 0;
            if (element == null) return retValue;

            XmlElement param_element = element[param];
            // TryParse leaves retValue at 0 when the text is not a valid long, so missing and
            // malformed values look the same.
            if (param_element != null)
                long.TryParse(param_element.InnerText, out retValue);
            return retValue;
        }

        private static void FillAppData(List<NotificationItem> notifications, List<NotificationAppData> appData)
        {
            foreach (NotificationItem item in notifications)
            {
                foreach (NotificationAppData data in appData)
                {
                    // Every app entry is checked, so with duplicate app_ids the last match wins,
                    // and unmatched items keep a null icon URL. Missing app_ids are empty strings
                    // on both sides and therefore match each other.
                    if (item.app_id == data.app_id)
                    {
                        item.app_icon_url = data.icon_url;
                    }
                }
            }
        }
    }

    class NotificationAppData
    {
        public string icon_url;
        public string app_id;

        /// <summary>
        /// Unlike DeserializeNotificationItems, nothing is caught here, so a null or non-element
        /// child throws out of Parse.
        /// </summary>
        internal static List<NotificationAppData> DeserializeAppData(XmlNode element)
        {
            XmlNode node1 = element.ChildNodes[0];
            XmlNode node2 = element.ChildNodes[1];

            XmlNode searchFrom = node1.Name == "apps" ? node1 : node2;

            List<NotificationAppData> data = new List<NotificationAppData>();
            foreach (XmlElement dataElement in searchFrom.ChildNodes)
            {
                data.Add(DeserializeData(dataElement));
            }

            return data;
        }

        private static NotificationAppData DeserializeData(XmlElement element)
        {
            return new NotificationAppData()
            {
                icon_url = NotificationItem.SafeElementString(element, "icon_url"),
                app_id = NotificationItem.SafeElementString(element, "app_id")
            };
        }
    }
}
