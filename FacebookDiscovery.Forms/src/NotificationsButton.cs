/*
 * Counts the unread notifications of a client and paints a skinned badge whose width follows that
 * count. Setting Client moves the update subscription from the old client to the new one and
 * resets the count. Each update is handled on the parent's thread, where it recounts, resizes
 * through UpdateWidth and repaints. UpdateWidth and OnPaint share one layout: a 6-pixel margin,
 * the icon, then the count text, with 12 pixels of padding beyond the icon and text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Shows Skin.NotificationsImage on the Skin.NotificationsIcon background, followed by the
    /// number of unread notifications of its Client when there are any. It is hidden without a
    /// client, and its width follows the number, which raises SizeChanged.
    /// </summary>
    public class NotificationsButton : DiscoveryControl
    {
        private FacebookClient _client;
        private int _unread;

        public NotificationsButton(Control parent)
        {
            // Starts hidden, so the parent skips it when painting until a client is set.
            Visible = false;
            Parent = parent;
            Height = Skin.NotificationsIcon.Height;
            UpdateWidth();
        }

        public FacebookClient Client
        {
            get { return _client; }
            set
            {
                // Unsubscribing first means a replaced client no longer changes this count.
                if (_client != null)
                    _client.Notifications.NotificationsUpdated -= Notifications_NotificationsUpdated;
                _client = value;
                if (_client != null)
                    _client.Notifications.NotificationsUpdated += Notifications_NotificationsUpdated;

                _unread = 0;
                Visible = _client != null;
                UpdateWidth();
                Invalidate();
            }
        }

        /// <summary>
        /// May come from the client's thread; it is handled on the parent's.
        /// </summary>
        private void Notifications_NotificationsUpdated(List<NotificationItem> notificationItems)
        {
            if (Parent != null && Parent.InvokeRequired)
            {
                // Posts the same handler with the same list to the parent's thread and returns, so
                // the count and size change there.
                Parent.BeginInvoke(new NotificationsUpdatedHandler(Notifications_NotificationsUpdated), notificationItems);
                return;
            }

            int unread = 0;
            foreach (NotificationItem item in notificationItems)
            {
                // A null or any other value counts as read.
                if (item.is_unread == "1" || string.Equals(item.is_unread, "true", StringComparison.OrdinalIgnoreCase))
                    unread++;
            }
            _unread = unread;
            UpdateWidth();
            Invalidate();
        }

        private string CountText
        {
            get { return _unread > 0 ? _unread.ToString() : null; }
        }

        private Font CountFont
        {
            // A new Font on each call; both callers here dispose it with using.
            get { return new Font(Parent != null ? Parent.Font.FontFamily : Control.DefaultFont.FontFamily, 9f, FontStyle.Bold); }
        }

        private void UpdateWidth()
        {
            // For example, a 16-pixel icon and a count "3" measured at 8 pixels give 16 + 12 + 8 =
            // 36; with no count it is 28.
            int width = Skin.NotificationsImage.Width + 12;
            if (CountText != null)
            {
                using (Font font = CountFont)
                    width += TextRenderer.MeasureText(CountText, font).Width;
            }
            Width = width;
        }

        public override void OnPaint(Graphics g)
        {
            new SizableImageSectionDrawer(Skin.NotificationsIcon).Paint(g, X, Y, Width, Height);

            Image icon = Skin.NotificationsImage;
            g.DrawImage(icon, X + 6, Y + (Height - icon.Height) / 2, icon.Width, icon.Height);
            if (CountText != null)
            {
                using (Font font = CountFont)
                {
                    // The text area runs from after the icon to the right edge; the text is drawn
                    // from its left, so the extra 6 pixels stay empty on the right.
                    TextRenderer.DrawText(g, CountText, font, new Rectangle(X + 6 + icon.Width, Y, Width - 6 - icon.Width, Height), Color.White,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                }
            }
            base.OnPaint(g);
        }
    }
}
