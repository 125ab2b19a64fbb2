/*
 * Shows the signed-in user's name with a colored status dot and, through the inherited drop-down,
 * a menu to change status, change the profile picture, open notifications or log out. The control
 * stays hidden until a User is assigned. Assigning a user subscribes to its status and
 * picture-change events and unsubscribes the previous user. Those events may arrive off the UI
 * thread, so each handler re-posts itself to the parent through BeginInvoke before touching menu
 * items or repainting. Status choices write to User.Status, while LogOut, IdleWarn and
 * InvisibleWarn let the owner react.
 */
using System;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using System.Drawing;
using System.ComponentModel;

namespace FacebookDiscovery.Forms
{
    public class StatusComboBox : AutoComboBox
    {
        /// <summary>
        /// Raised with the Log out menu item as sender; with no handler attached, the click does
        /// nothing.
        /// </summary>
        public event EventHandler LogOut;
        public event EventHandler InvisibleWarn;
        public event EventHandler IdleWarn;
        
        public StatusComboBox(Control parent)
            : base(parent)
        {
            // Hidden until a User is assigned; the User setter turns visibility on and off.
            Visible = false;
            Menu = new ContextMenuStrip();
            Menu.Opened += new EventHandler(Menu_Opened);
            Menu.RenderMode = ToolStripRenderMode.System;
            Menu.ShowImageMargin = true;

            OnlineMenuItem = new ToolStripMenuItem();
            OnlineMenuItem.Text = "Online";
            OnlineMenuItem.Click += new EventHandler(OnlineClick);
            OnlineMenuItem.Image = Skin.OnlineMenuItemIcon;
            Menu.Items.Add(OnlineMenuItem);

            IdleMenuItem = new ToolStripMenuItem();
            IdleMenuItem.Text = "Idle";
            IdleMenuItem.Click += new EventHandler(IdleClick);
            IdleMenuItem.Image = Skin.IdleMenuItemIcon;
            Menu.Items.Add(IdleMenuItem);

            InvisibleMenuItem = new ToolStripMenuItem();
            InvisibleMenuItem.Text = "Invisible";
            InvisibleMenuItem.Click += new EventHandler(InvisibleClick);
            InvisibleMenuItem.Image = Skin.InvisibleMenuItemIcon;
            Menu.Items.Add(InvisibleMenuItem);

            Menu.Items.Add(new ToolStripSeparator());

            ChangeProfilePictureMenuItem = new ToolStripMenuItem();
            ChangeProfilePictureMenuItem.Text = "Change profile picture";
            ChangeProfilePictureMenuItem.Click += new EventHandler(ChangeProfileClick);
            ChangeProfilePictureMenuItem.Image = Skin.ChangeProfilePictureMenuItem;
            Menu.Items.Add(ChangeProfilePictureMenuItem);

            ViewNotificationsMenuItem = new ToolStripMenuItem();
            ViewNotificationsMenuItem.Text = "View all notifications";
            ViewNotificationsMenuItem.Click += new EventHandler(ViewNotificationsClick);
            ViewNotificationsMenuItem.Image = Skin.ViewNotificationsMenuImage;
            Menu.Items.Add(ViewNotificationsMenuItem);

            Menu.Items.Add(new ToolStripSeparator());

            LogOutMenuItem = new ToolStripMenuItem();
            LogOutMenuItem.Text = "Log out";
            LogOutMenuItem.Click += new EventHandler(LogOutClick);
            LogOutMenuItem.Image = Skin.LogOutIcon;
            Menu.Items.Add(LogOutMenuItem);
        }

        /// <summary>
        /// Re-reads the status each time the menu opens, so the item matching the status is checked
        /// and the others cleared; with no user, the checks keep their last state.
        /// </summary>
        void Menu_Opened(object sender, EventArgs e)
        {
            if (User == null)
            {
                return;
            }

            OnlineMenuItem.Checked = User.Status == UserStatus.Online;
            IdleMenuItem.Checked = User.Status == UserStatus.Idle;
            InvisibleMenuItem.Checked = User.Status == UserStatus.Invisible;
        }

        readonly ToolStripMenuItem OnlineMenuItem;
        readonly ToolStripMenuItem IdleMenuItem;
        readonly ToolStripMenuItem InvisibleMenuItem;
        readonly ToolStripMenuItem ChangeProfilePictureMenuItem;
        readonly ToolStripMenuItem ViewNotificationsMenuItem;
        readonly ToolStripMenuItem LogOutMenuItem;

        /// <summary>
        /// Opens the notifications page with the system's default handler for the address.
        /// </summary>
        void ViewNotificationsClick(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.facebook.com/notifications.php");
        }

        void OnlineClick(object sender, EventArgs e)
        {
            User.Status = UserStatus.Online;
        }

        void IdleClick(object sender, EventArgs e)
        {
            // The status is set before IdleWarn is raised, so handlers already see the new value;
            // InvisibleClick follows the same order.
            User.Status = UserStatus.Idle;

            if (IdleWarn != null)
            {
                IdleWarn(this, new EventArgs());
            }
        }

        void InvisibleClick(object sender, EventArgs e)
        {
            User.Status = UserStatus.Invisible;
            
            if (InvisibleWarn != null)
            {
                InvisibleWarn(this, new EventArgs());
            }
        }

        /// <summary>
        /// Lets the user pick a single image file, starting in the Pictures folder, and hands its
        /// path to the user's asynchronous picture change; cancelling the dialog does nothing.
        /// </summary>
        void ChangeProfileClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Select a file";
                dlg.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg";
                dlg.Multiselect = false;
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    User.ChangeProfilePictureAsync(dlg.FileName);
                }
            }
        }

        void LogOutClick(object sender, EventArgs e)
        {
            if (LogOut == null)
            {
                return;
            }

            LogOut(sender, e);
        }

        User _user;
        /// <summary>
        /// Swapping users detaches the four handlers from the old user before attaching them to the
        /// new one, so a replaced user can no longer repaint or toggle this control.
        /// </summary>
        public User User
        {
            get { return _user; }
            set
            {
                if (_user != null)
                {
                    _user.PropertyChanged -= new PropertyChangedEventHandler(_user_PropertyChanged);
                    _user.ChangeProfilePictureFailed -= new User.ChangeProfilePictureFailedHandler(_user_ChangeProfilePictureFailed);
                    _user.ChangeProfilePictureStarted -= new ParameterlessEventHandler(_user_ChangeProfilePictureStarted);
                    _user.ChangeProfilePictureSucceeded -= new ParameterlessEventHandler(_user_ChangeProfilePictureSucceeded);
                }
                _user = value;
                if (_user != null)
                {
                    _user.PropertyChanged += new PropertyChangedEventHandler(_user_PropertyChanged);
                    _user.ChangeProfilePictureFailed += new User.ChangeProfilePictureFailedHandler(_user_ChangeProfilePictureFailed);
                    _user.ChangeProfilePictureStarted += new ParameterlessEventHandler(_user_ChangeProfilePictureStarted);
                    _user.ChangeProfilePictureSucceeded += new ParameterlessEventHandler(_user_ChangeProfilePictureSucceeded);
                    Visible = true;
                }
                else
                {
                    Visible = false;
                }

            }
        }

        void _user_ChangeProfilePictureSucceeded()
        {
            // Re-posts itself on the parent's thread and returns, so the menu item is only touched
            // on the UI thread.
            if (Parent.InvokeRequired)
            {
                Parent.BeginInvoke(new ParameterlessEventHandler(_user_ChangeProfilePictureSucceeded));
                return;
            }

            ChangeProfilePictureMenuItem.Enabled = true;
        }

        /// <summary>
        /// The item is disabled while a picture change runs and enabled again on success or
        /// failure, so only one change can be started from the menu at a time.
        /// </summary>
        void _user_ChangeProfilePictureStarted()
        {
            if (Parent.InvokeRequired)
            {
                Parent.BeginInvoke(new ParameterlessEventHandler(_user_ChangeProfilePictureStarted));
                return;
            }

            ChangeProfilePictureMenuItem.Enabled = false;
        }

        void _user_ChangeProfilePictureFailed(string reason)
        {
            if (Parent.InvokeRequired)
            {
                // The reason is carried into the re-posted call, but the handler only re-enables
                // the item.
                Parent.BeginInvoke(new User.ChangeProfilePictureFailedHandler(_user_ChangeProfilePictureFailed), reason);
                return;
            }

            ChangeProfilePictureMenuItem.Enabled = true;
        }

        void _user_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the status drives what is drawn, so other property changes are dropped before
            // any thread switch.
            if (e.PropertyName != "Status")
            {
                return;
            }

            if (Parent.InvokeRequired)
            {
                Parent.BeginInvoke(new PropertyChangedEventHandler(_user_PropertyChanged), sender, e);
                return;
            }

            Invalidate();
        }

        public override void OnPaint(Graphics g)
        {
            if (User == null)
            {
                return;
            }
            
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;

            g.TextRenderingHint = TextBlock.RenderingHint;
            SizeF s;
            // The width is measured with an 11-point font while the name is drawn at 10.5 points,
            // which leaves a little slack.
            using (Font measureFont = new Font(Parent.Font.FontFamily, 11))
            {
                s = g.MeasureString(User.Name, measureFont, new SizeF(Width, Height), sf);
            }
            // Resizes the control to fit the name before the base paint draws the highlight; a
            // name measuring 80 px gives a width of 102.
            Width = (int)s.Width + 22;

            base.OnPaint(g);

            Color dotColor = Color.LightGray;

            if (User != null)
            {
                switch (_user.Status)
                {
                    case UserStatus.Online:
                        dotColor = Color.FromArgb(255, 132, 202, 90);
                        break;
                    case UserStatus.Idle:
                        dotColor = Color.FromArgb(255, 134, 152, 187);
                        break;
                    case UserStatus.Invisible:
                        dotColor = Color.LightGray;
                        break;
                    default:
                        dotColor = Color.LightGray;
                        break;
                }

            }

            using (SolidBrush dotBrush = new SolidBrush(dotColor))
            {
                // A 6 by 6 dot at X+5, centered vertically; it is light gray for any status other
                // than online or idle.
                g.FillRectangle(dotBrush, X + 5, Y + Height / 2 - 3, 6, 6);
            }

            // Shadow: the name is drawn in almost transparent black at every offset from -4 to 4
            // on both axes. Those 81 draws build up into a soft blur behind the white text.
            int blurRadius = 4;
            Font f = new Font(Parent.Font.FontFamily, 10.5F);

            int alpha = 6;

            if (blurRadius > 0)
            {
                using (SolidBrush shadow = new SolidBrush(Color.FromArgb(alpha, 0, 0, 0)))
                {
                    for (int x = -blurRadius; x <= blurRadius; x++)
                    {
                        for (int y = -blurRadius; y <= blurRadius; y++)
                        {
                            g.DrawString(User.Name, f, shadow, new RectangleF(X + 14 + x, Y + y, Width - 10, Height), sf);
                        }
                    }
                }
                alpha++;
                alpha++;
            }

            // The white name sits 14 px in, to the right of the dot.
            g.DrawString(User.Name, f, Brushes.White, new Rectangle(X + 14, Y, Width - 10, Height), sf);
            f.Dispose();
            sf.Dispose();

            // The drop-down glyph goes 10 px past the measured name width and is vertically
            // centered; with an 80 px name it lands at X+90.
            g.DrawImage(Skin.ComboGlyph, X + (int)s.Width + 10, Y + Height / 2 - Skin.ComboGlyph.Height / 2, Skin.ComboGlyph.Width, Skin.ComboGlyph.Height);

        }
    }
}
