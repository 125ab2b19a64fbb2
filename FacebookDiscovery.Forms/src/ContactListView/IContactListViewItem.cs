/*
 * Contract for a contact list row that paints itself into a given rectangle and reports its wanted
 * height.
 */
using System.Drawing;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery.Forms.ContactListView
{
    public interface IContactListViewItem
    {
        // Responsible for drawing the control.
        void Draw(Graphics g, int x, int y, int width, int height);

        int PreferedHeight { get; }

        FacebookDiscovery.Facebook.Contact Contact { get; set; }
        FriendListItem List { get; set; }
    }
}
