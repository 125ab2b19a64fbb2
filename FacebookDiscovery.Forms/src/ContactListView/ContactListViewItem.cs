/*
 * Renders one row of a contact list: the contact's square picture, a small status marker and a
 * single-line name label, laid out inside the rectangle the owning list passes to Draw. Setting
 * Contact moves the PropertyChanged subscription from the old contact to the new one and replaces
 * the picture control with one built from the new contact's PicSquare. Draw repositions the
 * picture and the label on every call and picks a tinted highlight from the list's SelectedItem
 * and MouseInControl. The row height always comes from the list's ItemHeight.
 */
using System.Collections.Generic;
using FacebookDiscovery.Facebook;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms.ContactListView
{
    class ContactListViewItem : IContactListViewItem
    {
        ProfilePicture contactPicture;
        TextBlock contactNameLabel;

        ContactListView _parent;
        Contact _contact;
        public Contact Contact
        {
            get
            {
                return _contact;
            }
            set
            {
                // Assigning the same contact again returns here, which keeps the handler from
                // being attached twice.
                if (_contact == value)
                    return;

                if (_contact != null)
                {
                    _contact.PropertyChanged -= _contact_PropertyChanged;

                    // Clearing Parent detaches the old contact's picture control.
                    if (contactPicture != null)
                        contactPicture.Parent = null;
                    // The next contact gets a picture control of its own.
                    contactPicture = null;
                }

                _contact = value;

                if (_contact != null)
                {
                    _contact.PropertyChanged += _contact_PropertyChanged;
                    // The picture control is built from this contact's picture.
                    CreateContactPictureControl();
                    UpdateLook();
                }
            }
        }

        void _contact_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these four property names cause a refresh, and any other change is ignored.
            if (e.PropertyName == "Name" || e.PropertyName == "Status" || e.PropertyName == "FirstName" || e.PropertyName == "StatusMessage")
                UpdateLook();
        }

        private void CreateContactPictureControl()
        {
            if (contactPicture != null)
                return;

            // Needs both Contact and _parent to be set, since it reads PicSquare and hands the
            // list to InvalidateParent.
            contactPicture = new ProfilePicture(null, Contact.PicSquare);
            contactPicture.VerticalAlignment = ProfilePicture.EVerticalAlignment.Middle;
            contactPicture.Frame = false;
            contactPicture.X = 2;
            contactPicture.Y = 2;
            contactPicture.InvalidateParent = _parent;
        }

        private void UpdateLook()
        {
        }

        public ContactListViewItem(ContactListView parent, Contact contact)
        {
            // Reads parent.Font.Size, so a null parent throws here.
            contactNameLabel = new TextBlock(null, new System.Drawing.Rectangle(), string.Empty, new System.Drawing.Font("Segoe UI", parent.Font.Size, FontStyle.Regular), Color.Black);
            contactNameLabel.TextFormat = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

            // _parent is stored before Contact is set, because setting Contact builds the picture
            // control, which reads _parent.
            _parent = parent;
            Contact = contact;
            UpdateLook();
        }

        public void Draw(System.Drawing.Graphics g, int x, int y, int width, int height)
        {
            if (contactNameLabel == null)
                return;

            Control p = _parent.Parent;

            contactPicture.X = x - 1;
            contactPicture.Y = y;
            contactPicture.MaxSize = this.PreferedHeight;
            // Rows 20 pixels high or less draw no picture, only the status marker and the text.
            contactPicture.Visible = this.PreferedHeight > 20;

            if (_parent.SelectedItem == this)
            {
                // Selection tints the row with the container's back colour at alpha 70, and a
                // hovered row uses alpha 45, so selection wins when both apply.
                using (Brush brush = new System.Drawing.SolidBrush(Color.FromArgb(70, p.BackColor.R, p.BackColor.G, p.BackColor.B)))
                    g.FillRectangle(brush, 1, y, width, height);
            }
            else if (_parent.MouseInControl == this)
            {
                using (Brush brush = new System.Drawing.SolidBrush(Color.FromArgb(45, p.BackColor.R, p.BackColor.G, p.BackColor.B)))
                    g.FillRectangle(brush, 1, y, width, height);
            }

            if (contactPicture.Visible)
            {
                contactPicture.Draw(g);

                // A white 6×6 square at the picture's lower-right corner frames the 4×4 status
                // icon drawn 1 pixel inside it: with x 0, y 0 and PreferedHeight 32, the square is
                // at (23, 24), the icon at (24, 25), and the text starts at 37.
                g.FillRectangle(System.Drawing.Brushes.White, x + PreferedHeight - 9, y + PreferedHeight - 8, 6, 6);
                this.Contact.DrawStatusIcon(g, x + PreferedHeight - 8, y + PreferedHeight - 7, 4, 4);

                contactNameLabel.X = x + PreferedHeight + 5;
            }
            else
            {
                // Without a picture, the marker is centred vertically: height 18 puts the square
                // at y + 6 and the icon at y + 7, and the text starts 13 pixels in.
                g.FillRectangle(System.Drawing.Brushes.White, x + 5, y + (height / 2 - 3), 6, 6);
                this.Contact.DrawStatusIcon(g, x + 6, y + (height / 2 - 2), 4, 4);

                contactNameLabel.X = x + 13;
            }
            contactNameLabel.Y = y;
            contactNameLabel.Height = height - 1;
            // FirstName or Name, followed by " - " and the status message only when messages are
            // shown and the message is not empty, for example "Ann - At work".
            contactNameLabel.Text = (_parent.ShowFirstNameOnly ? Contact.FirstName : Contact.Name) + (_parent.ShowStatusMessages && !string.IsNullOrEmpty(Contact.StatusMessage) ? ( " - " + Contact.StatusMessage) : string.Empty);
            contactNameLabel.Width = width - contactNameLabel.X;
            contactNameLabel.Draw(g);
        }

        public int PreferedHeight
        {
            get { return _parent.ItemHeight; }
        }

        public FriendListItem List
        {
            // Null while no contact is set.
            get { return _contact == null ? null : _contact.FriendList; }
            // The setter ignores its value, so the list always comes from the current contact.
            set { }
        }
    }
}
