using System.Collections.Generic;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms.ContactListView;
using Xunit;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// ContactListView's row order and filter, read back row by row through ContactListItemClicked.
    /// </summary>
    public class ContactListViewTests
    {
        /// <summary>
        /// Presses the mouse on each row in turn and collects the clicked contacts' names.
        /// </summary>
        private class ProbeView : ContactListView
        {
            public List<string> Names()
            {
                List<string> names = new List<string>();
                Contact clicked = null;
                ContactListItemClicked += delegate(Contact contact, FriendListItem list, MouseEventArgs e) { clicked = contact; };
                for (int y = 1; ; y += ItemHeight)
                {
                    OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0));
                    if (clicked == null)
                        return names;
                    names.Add(clicked.Name);
                }
            }
        }

        private static ProbeView BoundView(params object[] nameAndStatus)
        {
            FacebookClient client = new FacebookClient("user@example.com", "secret", ContactStatus.Online, "key", 1);
            for (int i = 0; i < nameAndStatus.Length; i += 2)
            {
                Contact contact = client.Contacts.Find(100 + i);
                contact.Name = (string)nameAndStatus[i];
                contact.SetStatus((ContactStatus)nameAndStatus[i + 1]);
                client.Contacts.ContactList.Add(contact);
            }
            ProbeView view = new ProbeView();
            view.ItemHeight = 20;
            view.Bind(client);
            return view;
        }

        [Fact]
        public void SortItems_ByStatusPutsOnlineThenIdleThenOffline()
        {
            ProbeView view = BoundView("Dora", ContactStatus.Online, "anna", ContactStatus.Offline,
                "Bert", ContactStatus.Idle, "Carl", ContactStatus.Online);

            Assert.Equal(new[] { "Carl", "Dora", "Bert", "anna" }, view.Names());
        }

        [Fact]
        public void SortItems_ByNameIgnoresStatusAndCase()
        {
            ProbeView view = BoundView("Dora", ContactStatus.Online, "anna", ContactStatus.Offline,
                "Bert", ContactStatus.Idle);
            view.SortByStatus = false;
            view.SortItems();

            Assert.Equal(new[] { "anna", "Bert", "Dora" }, view.Names());
        }

        [Fact]
        public void Filter_ShowsOnlyMatchingNamesUntilCleared()
        {
            ProbeView view = BoundView("Jan Holm", ContactStatus.Online, "Bert", ContactStatus.Online,
                "Anna Berg", ContactStatus.Online);

            view.Filter = " AN";
            Assert.Equal(new[] { "Anna Berg", "Jan Holm" }, view.Names());

            view.Filter = "";
            Assert.Equal(new[] { "Anna Berg", "Bert", "Jan Holm" }, view.Names());
        }
    }
}
