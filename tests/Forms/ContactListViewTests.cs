/*
 * Checks ContactListView's row order, name filter and row drawing by binding it to a
 * FacebookClient whose contact list the test fills. ProbeView reads the rows back by pressing the
 * mouse on each in turn and collecting the contacts that ContactListItemClicked reports, so every
 * ordering assert goes through the view's own hit testing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms.ContactListView;
using Xunit;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// ContactListView's row order and filter, read back row by row through ContactListItemClicked.
    /// A row draws its contact's picture.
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
                // With ItemHeight 20 the presses land at y = 1, 21, 41 and so on, one pixel into
                // each row; the walk ends at the first press after which clicked is null.
                for (int y = 1; ; y += ItemHeight)
                {
                    OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0));
                    if (clicked == null)
                        return names;
                    names.Add(clicked.Name);
                }
            }

            /// <summary>
            /// Presses the mouse at y and returns the row it selected.
            /// </summary>
            public IContactListViewItem Press(int y)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0));
                return SelectedItem;
            }
        }

        private static ProbeView BoundView(params object[] nameAndStatus)
        {
            FacebookClient client = new FacebookClient("user@example.com", "secret", ContactStatus.Online, "key", 1);
            // Arguments come in name and status pairs, so i steps by two and the contacts get ids
            // 100, 102, 104 and so on; each is added to ContactList before Bind.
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

            // Both Online contacts come first, Carl before Dora, then Idle Bert, then Offline
            // anna, so rows are grouped by status and ordered by name inside each group.
            Assert.Equal(new[] { "Carl", "Dora", "Bert", "anna" }, view.Names());
        }

        [Fact]
        public void SortItems_ByNameIgnoresStatusAndCase()
        {
            ProbeView view = BoundView("Dora", ContactStatus.Online, "anna", ContactStatus.Offline,
                "Bert", ContactStatus.Idle);
            view.SortByStatus = false;
            view.SortItems();

            // anna comes before Bert although a lower-case letter sorts after upper case by
            // character code, so the name order ignores case.
            Assert.Equal(new[] { "anna", "Bert", "Dora" }, view.Names());
        }

        [Fact]
        public void Filter_ShowsOnlyMatchingNamesUntilCleared()
        {
            ProbeView view = BoundView("Jan Holm", ContactStatus.Online, "Bert", ContactStatus.Online,
                "Anna Berg", ContactStatus.Online);

            // " AN" is no substring of any name as written, yet Anna Berg and Jan Holm match and
            // Bert does not, so the filter is trimmed, ignores case and matches inside a name, as
            // "an" in "Jan".
            view.Filter = " AN";
            Assert.Equal(new[] { "Anna Berg", "Jan Holm" }, view.Names());

            view.Filter = "";
            // With the filter empty all three rows come back, in name order since all are Online.
            Assert.Equal(new[] { "Anna Berg", "Bert", "Jan Holm" }, view.Names());
        }

        [Fact]
        public void Contact_SetToAnotherContactDrawsThatContactsPicture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rows-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                FacebookClient client = new FacebookClient("user@example.com", "secret", ContactStatus.Online, "key", 1);
                Contact first = client.Contacts.Find(100);
                first.Name = "Anna";
                first.PicSquare = PictureFile(dir, Color.Red);
                client.Contacts.ContactList.Add(first);
                Contact second = client.Contacts.Find(101);
                second.Name = "Bert";
                second.PicSquare = PictureFile(dir, Color.Blue);
                ProbeView view = new ProbeView();
                view.ItemHeight = 32;
                view.Parent = new Panel();
                view.Bind(client);

                // A press at y = 1 selects the first row, Anna's; Bert is then set on that row
                // although he was never added to ContactList.
                IContactListViewItem item = view.Press(1);
                item.Contact = second;

                using (Bitmap target = new Bitmap(100, 32))
                {
                    using (Graphics g = Graphics.FromImage(target))
                        item.Draw(g, 0, 0, 100, 32);
                    // Blue at (10, 16) shows the row draws Bert's picture rather than Anna's red
                    // one.
                    Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(10, 16).ToArgb());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static string PictureFile(string dir, Color color)
        {
            // Files are named after their colour, so the red and blue pictures do not overwrite
            // each other.
            string path = Path.Combine(dir, color.Name + ".png");
            using (Bitmap bitmap = new Bitmap(10, 10))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
