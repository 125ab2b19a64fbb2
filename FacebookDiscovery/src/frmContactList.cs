/*
 * Runs the main contact-list window of a desktop chat client. The window shows one of three
 * frames: the login form, a logging-in progress view, or the signed-in contact list. The
 * constructor builds the custom-drawn controls, registers text commands, restores remembered
 * credentials, and either logs in at once or shows the login frame. LogIn creates the client, and
 * the Client setter subscribes this form's handlers; those handlers marshal onto the UI thread
 * with BeginInvoke, and on SignInComplete the signed-in frame appears. LogOut tears this down in
 * roughly the reverse order: it sets Client to null, which unsubscribes the handlers, and returns
 * to the login frame. The form also drives the tray icon and its menus, browser ("alert") mode,
 * and a comparison of the friend list against the contact cache that pops up windows for added and
 * removed friends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FacebookDiscovery.Properties;
using FacebookDiscovery.Forms;
using FacebookDiscovery.Forms.ContactListView;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Plugins;

namespace FacebookDiscovery
{
    /// <summary>
    /// The constructor stores each new instance in CurrentWindow, so the most recently built window
    /// is the one other code reaches through that field.
    /// </summary>
    public class frmContactList : Window
    {
        /// <summary>
        /// Assigned only in the constructor and never cleared in this class.
        /// </summary>
        internal static frmContactList CurrentWindow;
        /// <summary>
        /// The order of steps matters. InitializeComponent must create the WinForms controls before
        /// _loadControls puts them into frames. The frames must exist before Resize is hooked,
        /// before the first ShowFrame, and before the remembered-login attempt, which can call
        /// LogIn straight away.
        /// </summary>
        public frmContactList()
        {
            frmEventLog.InitializeWindow();
            
            CurrentWindow = this;

            IconImage = Resources.contactListIcon;
            // 48 is the title offset used when no secure connection is shown; OnPaint switches it
            // to 64 when it draws the lock icon.
            SetTitleX(48);
            TitleVisible = true;

            DiscoveryFormSkinManager.DrawColor = Settings.Values.DrawColor;

            // The handler checks InvokeRequired itself, so the update check may raise this event
            // from a worker thread.
            Updates.UpdateAvailable += new Updates.UpdateAvailableHandler(Updates_UpdateAvailable);

            InitializeComponent();
            _loadControls();
            // Resize lays out the frames, so it is handled only once they exist: font scaling at
            // the end of InitializeComponent already resizes the form.
            Resize += new System.EventHandler(Main_Resize);
            _registerCommands();

            //Window
            trayMenu.Icon = Resources.facebookdiscoveryicon;
            trayMenu.Visible = true;
            trayMenu.Text = "FacebookDiscovery";

            // The skin item keeps no submenu; its click opens _colorMenu instead.
            skinToolStripMenuItem.DropDownItems.Clear();

            dockToolStripMenuItem.Click += new EventHandler(dockButton_Click);

            // Called once by hand so the dock item's text and image match the current dock state
            // before the change event is hooked.
            Docking_DockChanged(this, new EventArgs());

            // Stays hidden until txtEmail_TextChanged or cbRememberMe_Click shows it, and they
            // need a non-empty email and a ticked remember-me box.
            lblForget.Visible = false;
            Docking.DockChanged += new EventHandler(Docking_DockChanged);

            // On the first run the window gets a default 360 by 420 size and is centred, and the
            // flag and position are saved. Every later start then restores the saved position
            // instead.
            if (!Settings.Values.FirstDock)
            {
                Size = new Size(360, 420);
                PositionRemember.CenterForm(this);
                Settings.Values.FirstDock = true;
                PositionRemember.Save(this, "ContactList");
                Settings.Save();
            }
            else
            {
                PositionRemember.Load(this, "ContactList");
            }

            // Also run again after each successful sign-in in fbChat_LogInProgress.
            Updates.Check();
            // Reading Handle below forces the hidden window's native handle to be created now
            // rather than on first use.
            _hidden = new HiddenWindow(this);
            _hidden.CreateControl();
            //make sure we have a handle
            IntPtr hiddenHandle = _hidden.Handle;

            InnerFrame = false;

            //Events
            FormClosing += new FormClosingEventHandler(frmContactList_FormClosing);
            Deactivate += new EventHandler(frmContactList_Deactivate);

            // Both text boxes share the same two handlers. txtEmail_KeyPress tells them apart by
            // sender; txtEmail_TextChanged never looks at sender.
            txtEmail.TextChanged += new EventHandler(txtEmail_TextChanged);
            txtEmail.KeyPress += new KeyPressEventHandler(txtEmail_KeyPress);
            txtPassword.TextChanged += new EventHandler(txtEmail_TextChanged);
            txtPassword.KeyPress += new KeyPressEventHandler(txtEmail_KeyPress);

            alwaysOnTopToolStripMenuItem.Checked = Settings.Values.AlwaysOnTop;
            
            try //Try remember me
            {
                // txtEmail_TextChanged is already hooked, so this assignment also picks the
                // welcome picture for the stored email. Assigning the decrypted password
                // afterwards overwrites whatever that handler put in the password box. The
                // password is decrypted with the email as its key; if DecryptString throws, the
                // catch empties both boxes so no half-filled login is attempted.
                txtEmail.Text = Settings.Values.UserEmail;
                txtPassword.Text = Encrypt.DecryptString(Settings.Values.UserPassword, txtEmail.Text);
            }
            catch
            {
                txtEmail.Text = string.Empty;
                txtPassword.Text = string.Empty;
            }

            // Both boxes are filled only when a remembered login was restored. The checkbox is
            // ticked before loginButton_Click, so that call saves the credentials again. Passing
            // null is harmless, because loginButton_Click never reads its argument.
            if (!string.IsNullOrEmpty(txtEmail.Text) && !string.IsNullOrEmpty(txtPassword.Text))
            {
                cbRememberMe.Checked = true;
                loginButton_Click(null);
            }
            else
            {
                // Focus ends on cbRememberMe, the later of the two calls.
                _loginButton.Focus();
                cbRememberMe.Focus();
                ShowFrame(_loginFrame);
            }

            // loginButton_Click clears TellAboutFBD on every attempt, so this box is offered only
            // until the first login attempt. Its checked state is read when sign-in completes.
            cbTellAboutInstall.Visible = Settings.Values.TellAboutFBD;
            cbTellAboutInstall.Checked = Settings.Values.TellAboutFBD;

            MouseDown += new MouseEventHandler(frmContactList_MouseDown);
            Paint += new PaintEventHandler(frmContactList_Paint);
            PluginManager.Load();
            _updateAlertModeMenu();

            // No frame is the signed-in frame at this point: it is either the login frame or,
            // after an auto-login, the logging-in frame. So this call only hides the search box,
            // and no layout is needed.
            UpdateSearchBoxVisibility(false);
            searchBox.ActivateResizeParent();

            searchBox.TextChanged += new EventHandler(searchBox_TextChanged);
            searchBox.SearchCanceled += new EventHandler(searchBox_SearchCanceled);

            // Kept hidden until fbChat_LogInProgress reaches SignInComplete.
            contactListManagerToolStripMenuItem.Visible = false;
        }

        /// <summary>
        /// KeyChar 13 is Enter. In the email box it moves focus to the password box; in the
        /// password box it starts the login. Setting Handled stops the text box from processing the
        /// key itself.
        /// </summary>
        void txtEmail_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (sender == txtEmail && e.KeyChar == 13)
            {
                txtPassword.Focus();
                e.Handled = true;
            }

            if (sender == txtPassword && e.KeyChar == 13)
            {
                // The MouseEventArgs passed here is never read by loginButton_Click.
                loginButton_Click(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Paints the 55-pixel header image first, then sets the title offset, then lets the base
        /// class paint. The lock icon is drawn last at x = 44 so nothing painted by the base can
        /// cover it; moving the title from 48 to 64 leaves room for the icon beside it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            bool secure = false;

            // Client is null whenever nobody is signed in, so it is tested before User is read.
            if (Client != null && Client.User.UsingHttps)
            {
                secure = true;
            }

            e.Graphics.DrawImage(Resources.bgtest, 0, 0, Width, 55);

            if (secure)
            {
                SetTitleX(64);
            }
            else
            {
                SetTitleX(48);
            }

            base.OnPaint(e);

            if (secure)
            {
                e.Graphics.DrawImage(Resources.secureConnection, 44, 1, Resources.secureConnection.Width, Resources.secureConnection.Height);
            }
        }

        /// <summary>
        /// Raised from inside base.OnPaint, so it runs after the header image and before the lock
        /// icon. It whitens the contact-list area and positions the login animation.
        /// </summary>
        void frmContactList_Paint(object sender, PaintEventArgs e)
        {
            if (_currentPanel == _loggedInFrame)
            {
                e.Graphics.FillRectangle(Brushes.White, _loggedInFrame.Rectangle);
            }

            if (_currentPanel == _loggingInFrame || _currentPanel == _loginFrame)
            {
                // Puts the animation 5 pixels to the left of the centred label text. For example,
                // a width of 360, text 100 wide and an 18-pixel animation give 180 - 50 - 18 - 5 =
                // 107.
                _loginAnimation.X = Width / 2 - _loggingInLabel.Measure(e.Graphics).Width / 2 - _loginAnimation.Width - 5;
            }
        }

        /// <summary>
        /// frmContactList_Activated resets this flag, so the button's inactive look lasts only
        /// while the window is inactive. A TopMost window does not get that look.
        /// </summary>
        void frmContactList_Deactivate(object sender, EventArgs e)
        {
            if (!TopMost)
            {
                _discoveryButton.WindowInactiveFocused = true;
            }
        }

        /// <summary>
        /// Opens the tray menu under the discovery button. The two flags make cmenuTrayMenu_Opening
        /// and cmenuTrayMenu_Opened show the skin items and hide Exit. cmenuTrayMenu_Closed resets
        /// the flags, so a later open from the tray icon shows the normal menu.
        /// </summary>
        void _discoveryButton_Click(MouseEventArgs e)
        {
            _showSkinMenu = true;
            _hideExitMenu = true;

            cmenuTrayMenu.Show(this, _discoveryButton.X, _discoveryButton.Y + _discoveryButton.Height);
        }

        /// <summary>
        /// Each status, notification and general command is wired to a handler in this class. The
        /// three conversation commands are registered without a Raised handler here, so this form
        /// does not react to them.
        /// </summary>
        void _registerCommands()
        {
            Commands.Register("online", "online", "Change your status to online", CommandCategories.Status).Raised += new Commands.CommandRaisedHandler(_onlineStatusRaised);
            Commands.Register("idle", "idle", "Change your status to idle", CommandCategories.Status).Raised += new Commands.CommandRaisedHandler(_idleStatusRaised);
            Commands.Register("invisible", "invisible", "Change your status to invisible", CommandCategories.Status).Raised += new Commands.CommandRaisedHandler(_invisibleStatusRaised);

            Commands.Register("clearn", "clearn", "Clear all notifications", CommandCategories.Notifications).Raised += new Commands.CommandRaisedHandler(_clearNCommandRaised);
            Commands.Register("viewn", "viewn", "View all notifications", CommandCategories.Notifications).Raised += new Commands.CommandRaisedHandler(_viewNCommandRaised);

            Commands.Register("eventlog", "eventlog", "Show the event log", CommandCategories.General).Raised += new Commands.CommandRaisedHandler(_eventLogCommandRaised);

            Commands.Register("settings", "settings", "Show FacebookDiscovery settings", CommandCategories.General).Raised += new Commands.CommandRaisedHandler(_settingsCommandRaised);
            Commands.Register("logout", "logout", "Log out of FacebookDiscovery", CommandCategories.General).Raised += new Commands.CommandRaisedHandler(_logoutCommandRaised);
            Commands.Register("exit", "exit", "Exit FacebookDiscovery", CommandCategories.General).Raised += new Commands.CommandRaisedHandler(_exitCommandRaised);

            Commands.Register("profile", "profile", "View profile", CommandCategories.Conversation);
            Commands.Register("clear", "clear", "Clear the conversation", CommandCategories.Conversation);
            Commands.Register("close", "close", "Close the conversation", CommandCategories.Conversation);
        }

        void searchBox_SearchCanceled(object sender, EventArgs e)
        {
            _contactListView.Focus();
        }

        /// <summary>
        /// The flag is set and saved before the message box opens, so the warning appears at most
        /// once across runs.
        /// </summary>
        void userStatusChooser_IdleWarn(object sender, EventArgs e)
        {
            if (!Settings.Values.IdleWarn)
            {
                Settings.Values.IdleWarn = true;
                Settings.Save();
                MessageBox.Show(this, "Idle may take up to 3 minutes to take effect.\r\n\r\nSending a message will change your status back to online.", "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Shown once, like the idle warning: the flag is saved before the message box opens.
        /// </summary>
        void userStatusChooser_InvisibleWarn(object sender, EventArgs e)
        {
            if (!Settings.Values.InivisibleWarn)
            {
                Settings.Values.InivisibleWarn = true;
                Settings.Save();
                MessageBox.Show(this, "Due to Facebook privacy settings some contacts may not show as online when your status is set to inivisible.", "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Every keystroke in the search box becomes the contact list filter at once.
        /// </summary>
        void searchBox_TextChanged(object sender, EventArgs e)
        {
            _contactListView.Filter = searchBox.Text;
        }

        /// <summary>
        /// The search box can only appear on the signed-in frame, and there only if the setting
        /// allows it. updateLayout re-runs the layout, because the contact list height depends on
        /// whether the box is visible.
        /// </summary>
        public void UpdateSearchBoxVisibility(bool updateLayout)
        {
            if (_currentPanel != _loggedInFrame)
            {
                searchBox.Visible = false;
                return;
            }

            searchBox.Visible = Settings.Values.ContactListSearchBox;

            if (updateLayout)
            {
                Main_Resize(this, new EventArgs());
            }
        }

        void _clearNCommandRaised(object sender, Command c, string param)
        {
            clearNotificationsToolStripMenuItem_Click(sender, new EventArgs());
        }

        void _viewNCommandRaised(object sender, Command c, string param)
        {
            // Process.Start with a web address opens it in the default browser.
            Process.Start("http://www.facebook.com/notifications.php");
        }

        void notificationButton_Click(MouseEventArgs e)
        {
            notificationsMenuStrip.Show(this, _notificationButton.X, _notificationButton.Y + _notificationButton.Height);
        }

        /// <summary>
        /// The share box width is computed from the notification button's width, so any size change
        /// re-runs the layout.
        /// </summary>
        void notificationButton_SizeChanged(int oldWidth, int oldHeight)
        {
            Main_Resize(this, new EventArgs());
        }

        void _exitCommandRaised(object sender, Command c, string param)
        {
            ExitProperly();
        }

        void _logoutCommandRaised(object sender, Command c, string param)
        {
            LogOut();
        }

        void _settingsCommandRaised(object sender, Command c, string param)
        {
            WindowManager.ShowSettings();
        }

        void _eventLogCommandRaised(object sender, Command c, string param)
        {
            frmEventLog.Window.Show();
            frmEventLog.Window.BringToFront();
            frmEventLog.Window.Focus();
        }

        /// <summary>
        /// The three status commands do nothing while logged out, because Client is null then.
        /// </summary>
        void _onlineStatusRaised(object sender, Command c, string param)
        {
            if (Client != null)
            {
                Client.User.Status = UserStatus.Online;
            }
        }

        void _idleStatusRaised(object sender, Command c, string param)
        {
            if (Client != null)
            {
                Client.User.Status = UserStatus.Idle;
            }
        }

        void _invisibleStatusRaised(object sender, Command c, string param)
        {
            if (Client != null)
            {
                Client.User.Status = UserStatus.Invisible;
            }
        }

        /// <summary>
        /// Goes through the same path as the tray menu's log-out item, including the confirmation
        /// when message windows are open.
        /// </summary>
        void cancelLoginButton_Click(MouseEventArgs e)
        {
            logOutToolStripMenuItem_Click(null, null);
        }

        void frmContactList_MouseDown(object sender, MouseEventArgs e)
        {
            // Returns without doing anything while DiscoveryControl.GlobalMouseIn is set or the
            // window is docked, so a docked window is never maximized or dragged from here.
            // Otherwise a double click toggles maximize, and a single press in the header starts a
            // drag.
            if (DiscoveryControl.GlobalMouseIn || Docking.IsDocked) { return; }

            if (e.Clicks == 2)
            {
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                return;
            }

            //return if we dont click on the header
            if (e.Y >= 70) { return; }

            base.BeginDrag();
        }

        void colorButton_Click(MouseEventArgs e)
        {
            _colorMenu.Show(this, e.Location);
        }

        void userStatusChooser_LogOut(object sender, EventArgs e)
        {
            logOutToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Credentials are saved or erased before LogIn runs, so a remembered password persists
        /// even if the login then fails. The password is encrypted with the email as its key, which
        /// is why txtEmail_TextChanged can decrypt it only while the same email is typed. Clearing
        /// TellAboutFBD is saved by whichever branch runs.
        /// </summary>
        void loginButton_Click(MouseEventArgs e)
        {
            Settings.Values.TellAboutFBD = false;

            if (cbRememberMe.Checked)
            {
                Settings.Values.UserEmail = txtEmail.Text;
                Settings.Values.UserPassword = Encrypt.EncryptString(txtPassword.Text, txtEmail.Text);
                Settings.Save();
            }
            else
            {
                Settings.Values.UserEmail = string.Empty;
                Settings.Values.UserPassword = string.Empty;

                Settings.Save();
            }

            LogIn(txtEmail.Text, txtPassword.Text);
        }

        /// <summary>
        /// Position and settings are saved on every close. Only a user close is cancelled and
        /// turned into a hide to the tray; other reasons, such as Application.Exit from
        /// ExitProperly, let the form really close.
        /// </summary>
        void frmContactList_FormClosing(object sender, FormClosingEventArgs e)
        {
            PositionRemember.Save(this, "ContactList");
            Settings.Save();

            //Hide main window on user close
            if (e.CloseReason == CloseReason.UserClosing)
            {
                base.Hide();
                e.Cancel = true;
                WindowManager.ShowTrayInfo();
            }
        }

        /// <summary>
        /// Updates the tray menu item to offer the opposite of the current dock state.
        /// </summary>
        void Docking_DockChanged(object sender, EventArgs e)
        {
            if (Docking.IsDocked)
            {
                dockToolStripMenuItem.Image = Resources.undock2;
                dockToolStripMenuItem.Text = Language.T("Lang", "Undock", "Undock");
            }
            else
            {
                dockToolStripMenuItem.Image = Resources.dock2;
                dockToolStripMenuItem.Text = Language.T("Lang", "Dock", "Dock");
            }
        }

        /// <summary>
        /// Returns true when the point lies inside the working area of any screen, which excludes
        /// taskbars. With no screen containing it, the loop ends and false is returned.
        /// </summary>
        static bool IsOnScreen(int x, int y)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(new Point(x, y))) { return true; }
            }

            return false;
        }

        /// <summary>
        /// An empty or null share is ignored. Anything else is published without waiting for the
        /// result.
        /// </summary>
        void shareControl_ShareAvailable(string share)
        {
            if (string.IsNullOrEmpty(share)) { return; }

            Client.User.PublishMessageAsync(share);
        }

        /// <summary>
        /// Re-queues itself on the UI thread when called from another thread, then shows the update
        /// window there.
        /// </summary>
        void Updates_UpdateAvailable(string URL, int version)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new fUpdates_UpdateAvailable(Updates_UpdateAvailable), URL, version);
                return;
            }
            WindowManager.ShowUpdate(URL, version);
        }

        /// <summary>
        /// Only flips the flag; Docking_DockChanged then relabels the menu item.
        /// </summary>
        void dockButton_Click(object sender, EventArgs e)
        {
            Docking.IsDocked = !Docking.IsDocked;
        }

        /// <summary>
        /// Also called by hand from several places with a null or new EventArgs, since it only
        /// re-runs the layout.
        /// </summary>
        void Main_Resize(object sender, EventArgs e)
        {
            _updateControlPositions();
        }

        /// <summary>
        /// Lays out every frame, then only the controls of the current frame. All frames are inset
        /// 8 pixels on the left, use the client width minus 17, and keep an 8-pixel bottom margin.
        /// The login frames start at y 70 and the signed-in frame at y 88. For a 352 by 400 client
        /// area, the login frames are 335 by 322 and the signed-in frame is 335 by 304.
        /// </summary>
        void _updateControlPositions()
        {
            _loginFrame.X = 8;
            _loginFrame.Y = 70;
            _loginFrame.Width = ClientRectangle.Width - 17;
            _loginFrame.Height = ClientRectangle.Height - _loginFrame.Y - 8;

            _loggingInFrame.X = _loginFrame.X;
            _loggingInFrame.Y = _loginFrame.Y;
            _loggingInFrame.Width = _loginFrame.Width;
            _loggingInFrame.Height = _loginFrame.Height;

            _loggedInFrame.X = 8;
            _loggedInFrame.Width = ClientRectangle.Width - 17;
            _loggedInFrame.Y = 88;
            _loggedInFrame.Height = ClientRectangle.Height - _loggedInFrame.Y - 8;

            _welcomeLabel.X = 0;
            _welcomeLabel.Y = 35;
            _welcomeLabel.Width = ClientRectangle.Width;
            _loggingInLabel.Width = _welcomeLabel.Width;
            _loggingInLabel.X = _welcomeLabel.X;
            _loggingInLabel.Y = _welcomeLabel.Y;

            // The welcome picture sits 119 pixels left of the frame centre, with the 192-pixel
            // text boxes to its right. With a 335-wide frame: 167 - 119 = 48, and with MaxSize 50
            // the boxes start at 48 + 50 + 8 = 106. The checkboxes and the "forget" label stack
            // below the password box from there.
            if (_currentPanel == _loginFrame)
            {
                _welcomePicture.Y = 35 + 45;
                _welcomePicture.X = _loginFrame.Width / 2 - 119;

                txtEmail.Width = 192;
                txtPassword.Width = 192;

                txtEmail.Top = _welcomePicture.Y + 1;
                txtEmail.Left = _welcomePicture.X + _welcomePicture.MaxSize + 8;
                txtPassword.Left = txtEmail.Left;
                txtPassword.Top = txtEmail.Top + txtEmail.Height + 5;

                cbRememberMe.Top = txtPassword.Top + txtPassword.Height + 8;
                cbRememberMe.Left = txtPassword.Left;
                cbTellAboutInstall.Left = cbRememberMe.Left;
                cbTellAboutInstall.Top = cbRememberMe.Top + cbRememberMe.Height + 4;

                lblForget.Left = cbRememberMe.Left + cbRememberMe.Width + 8;
                lblForget.Top = cbRememberMe.Top;
            }

            // The cancel button is centred in the current frame, and the animation row sits just
            // below the label at y 35; its X is set in frmContactList_Paint.
            if (_currentPanel == _loggingInFrame)
            {
                _loginAnimation.Y = 36;
                btnCancel.Left = _currentPanel.Width / 2 - btnCancel.Width / 2;
            }

            TopResizeMargin = 100;

            // Both text buttons are centred on the window width: a width of 360 and a button 80
            // wide give X = 140.
            _cancelLoginButton.X = Width / 2 - _cancelLoginButton.Width / 2;
            _loginButton.X = Width / 2 - _loginButton.Width / 2;

            // Nothing in the signed-in frame is placed until CreateProfilePicture has run, because
            // every position below is measured from the profile picture.
            if (_currentPanel == _loggedInFrame)
            {
                if (_profilePicture != null)
                {
                    // Centres the picture-change animation over the profile picture.
                    _userNewProfilePicAnimation.X = _profilePicture.X + (_profilePicture.Width / 2 - _userNewProfilePicAnimation.Width / 2);
                    _userNewProfilePicAnimation.Y = _profilePicture.Y + (_profilePicture.Height / 2 - _userNewProfilePicAnimation.Height / 2);

                    _notificationButton.X = Width - 5 - _notificationButton.Width - 2;

                    // The status chooser starts 8 pixels right of the picture's maximum size and
                    // stretches to 8 pixels from the right edge. With the picture at X 10 and
                    // MaxSize 50, it starts at 68.
                    _userStatusChooser.X = _profilePicture.MaxSize + _profilePicture.X + 8;
                    _userStatusChooser.Width = Width - 8 - _userStatusChooser.X;

                    _shareBox.X = _userStatusChooser.X;
                    _shareBox.Y = 53;
                    // The share box leaves room for the notification button, plus a 4-pixel gap
                    // only when that button is visible. For example, a width of 360 and a visible
                    // 30-pixel button give 360 - 8 - 68 - 30 - 4 = 250.
                    _shareBox.Width = Width - 8 - _shareBox.X - _notificationButton.Width - (_notificationButton.Visible ? 4 : 0);
                    _shareBox.Height = 24;

                    _notificationButton.Height = _shareBox.Height - 3;
                    _notificationButton.Y = _shareBox.Y + 2;

                    _contactListView.Left = _loggedInFrame.X;
                    _contactListView.Top = _loggedInFrame.Y + 1;
                    _contactListView.Width = _loggedInFrame.Width - 1;
                    _contactListView.Visible = true;

                    searchBox.Left = _contactListView.Left;

                    // The search box has a fixed 15-pixel height, set in InitializeComponent, and
                    // the list shrinks by that much. For a 304-high frame the list is 304 - 2 - 15
                    // = 287 high, and the box starts at 89 + 287 = 376.
                    if (searchBox.Visible)
                    {
                        _contactListView.Height = _currentPanel.Height - 2 - searchBox.Height;
                        searchBox.Top = _contactListView.Height + _contactListView.Top;
                        searchBox.Width = _currentPanel.Width;
                    }
                    else
                    {
                        _contactListView.Height = _currentPanel.Height - 2;
                    }
                }
            }
        }

        /// <summary>
        /// Backing field; assign through Client so the event handlers move with the instance.
        /// </summary>
        FacebookClient _client;
        /// <summary>
        /// Remembered between a right-click on the list and the click on a context-menu item, then
        /// cleared by LogOut.
        /// </summary>
        Contact contactListContextMenuContact;
        FriendListItem contactListContextMenuFriendListItem;

        public FacebookDiscovery.Forms.ContactListView.ContactListView _contactListView;

        /// <summary>
        /// The frame now shown. ShowFrame sets it, and the layout, painting and search-box code
        /// branch on it. It is null until the first ShowFrame.
        /// </summary>
        Forms.Frame _currentPanel;

        //logged out
        ProfilePicture _profilePicture;
        ProfilePicture _welcomePicture;
        TextBlockPlus _welcomeLabel;
        TextBlockPlus _loggingInLabel;
        TextButton _cancelLoginButton;
        NotificationsButton _notificationButton;

        Animation _loginAnimation, _userNewProfilePicAnimation;
        StatusComboBox _userStatusChooser;
        TextButton _loginButton;

        /// <summary>
        /// While true, incoming chat messages become alerts (when the message-alert setting is on)
        /// instead of opening message windows. Activating the window turns it off again.
        /// </summary>
        public bool AlertMode { get; set; }

        ShareBox _shareBox;

        HiddenWindow _hidden;

        Forms.Frame _loginFrame, _loggingInFrame, _loggedInFrame;
        Forms.Button _discoveryButton;
        /// <summary>
        /// The colour menu opened from the skin menu item.
        /// </summary>
        ColorMenu _colorMenu = new ColorMenu();

        #region Client
        /// <summary>
        /// The setter removes every handler from the old client before storing the new one, then
        /// adds the same set to the new client. Assigning null therefore only unsubscribes. A
        /// handler added to one list must also be added to the other, or it stays attached to a
        /// client that is no longer used.
        /// </summary>
        public FacebookClient Client
        {
            get
            {
                return _client;
            }
            set
            {
                if (_client != null)
                {
                    Client.LogInProgress -= new FacebookClient.LogInProgressHandler(fbChat_LogInProgress);
                    Client.LogInFailed -= new FacebookClient.LogInFailedHandler(Client_LogInFailed);
                    Client.LoggedOut -= new ParameterlessEventHandler(fbChat_LoggedOut);

                    Client.Messages.MessageReceived -= new MessageEventHandler(Messages_MessageReceived);
                    Client.Contacts.StatusChange -= new ContactHandler.StatusChangeEventHandler(Contacts_StatusChange);
                    Client.Contacts.LoadAllFreindsCompleted -= new ContactHandler.LoadAllFreindsIdsCompletedHandler(Contacts_LoadAllFreindsCompleted);
                    Client.Contacts.ListUpdated -= new ParameterlessEventHandler(Contacts_ListUpdated);
                    Client.User.ChangeProfilePictureFailed -= new User.ChangeProfilePictureFailedHandler(User_ChangeProfilePictureFailed);
                    Client.User.ChangeProfilePictureStarted -= new ParameterlessEventHandler(User_ChangeProfilePictureStarted);
                    Client.User.ChangeProfilePictureSucceeded -= new ParameterlessEventHandler(User_ChangeProfilePictureSucceeded);
                    Client.User.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(User_PropertyChanged);
                    Client.Notifications.NewNotificationReceived -= new NewNotificationReceivedHandler(Notifications_NewNotificationReceived);
                }

                _client = value;

                if (_client != null)
                {
                    Client.LogInProgress += new FacebookClient.LogInProgressHandler(fbChat_LogInProgress);
                    Client.LogInFailed += new FacebookClient.LogInFailedHandler(Client_LogInFailed);
                    Client.LoggedOut += new ParameterlessEventHandler(fbChat_LoggedOut);

                    Client.Messages.MessageReceived += new MessageEventHandler(Messages_MessageReceived);
                    Client.Contacts.StatusChange += new ContactHandler.StatusChangeEventHandler(Contacts_StatusChange);
                    Client.Contacts.LoadAllFreindsCompleted += new ContactHandler.LoadAllFreindsIdsCompletedHandler(Contacts_LoadAllFreindsCompleted);
                    Client.Contacts.ListUpdated += new ParameterlessEventHandler(Contacts_ListUpdated);
                    Client.User.ChangeProfilePictureFailed += new User.ChangeProfilePictureFailedHandler(User_ChangeProfilePictureFailed);
                    Client.User.ChangeProfilePictureStarted += new ParameterlessEventHandler(User_ChangeProfilePictureStarted);
                    Client.User.ChangeProfilePictureSucceeded += new ParameterlessEventHandler(User_ChangeProfilePictureSucceeded);
                    Client.User.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(User_PropertyChanged);
                    Client.Notifications.NewNotificationReceived += new NewNotificationReceivedHandler(Notifications_NewNotificationReceived);
                }
            }
        }

        /// <summary>
        /// Reloads the contact cache for the current client and copies the latest contact details
        /// into it. Unlike most handlers here, it does not marshal to the UI thread.
        /// </summary>
        void Contacts_ListUpdated()
        {
            Cache.Contacts.Load(Client);
            Cache.Contacts.UpdateContactInformation(Client.Contacts.ContactList);
        }

        /// <summary>
        /// Compares the friend list from the server with the contact cache. The Client check comes
        /// first, so a result that arrives after LogOut is dropped. On a first-time cache, every
        /// friend is added and nobody is notified.
        /// </summary>
        void Contacts_LoadAllFreindsCompleted(List<Contact> friends)
        {
            if (Client == null)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new ContactHandler.LoadAllFreindsIdsCompletedHandler(Contacts_LoadAllFreindsCompleted), friends);
                return;
            }

            if (Cache.Contacts.ContactContainer.IsFirstTimeList)
            {
                Cache.Contacts.AddFirstTimeContacts(friends);
            }
            else
            {
                // Example: with the cache holding 1, 2 and 3 and the server returning 2, 3 and 4,
                // cacheDeleted is {1} and cacheAdded is {4}.
                List<long> cacheDeleted = new List<long>();
                List<long> cacheAdded = new List<long>();

                foreach (ContactCacheItem cacheItem in Cache.Contacts.ContactList)
                {
                    if (!_listContainsContactID(friends, cacheItem.ID))
                    {
                        cacheDeleted.Add(cacheItem.ID);
                    }
                }

                foreach (Contact friendsContact in friends)
                {
                    if (!_listCacheContainsContactID(friendsContact.ID))
                    {
                        cacheAdded.Add(friendsContact.ID);
                    }
                }

                List<long> toBeNotifiedDeleted = new List<long>();
                List<long> toBeNotifiedNew = new List<long>();

                foreach (long deletedID in cacheDeleted)
                {
                    ContactCacheItem deletedContact = Cache.Contacts.GetContactCacheItem(deletedID);
                    deletedContact.HasDeleted = true;
                    deletedContact.NotifyNew = false;
                    deletedContact.IsNew = false;

                    // NotifyDeleted keeps a removed friend from being announced again on later
                    // runs until the friend reappears.
                    if (!deletedContact.NotifyDeleted)
                    {
                        deletedContact.NotifyDeleted = true;
                        toBeNotifiedDeleted.Add(deletedID);
                    }
                }

                foreach (long newID in cacheAdded)
                {
                    ContactCacheItem newContact = Cache.Contacts.GetContactCacheItem(newID);
                    newContact.HasDeleted = false;
                    newContact.NotifyDeleted = false;
                    newContact.IsNew = true;
                    if (!newContact.NotifyNew)
                    {
                        newContact.NotifyNew = true;
                        toBeNotifiedNew.Add(newID);
                    }
                }

                //remove delete flags for recently added new deleted users
                foreach (ContactCacheItem cci in Cache.Contacts.ContactList)
                {
                    if (cci.HasDeleted && _listContainsContactID(friends, cci.ID))
                    {
                        cci.HasDeleted = false;
                        cci.NotifyDeleted = false;
                        cci.IsNew = true;
                        if (!cci.NotifyNew)
                        {
                            cci.NotifyNew = true;
                            toBeNotifiedNew.Add(cci.ID);
                        }
                    }
                }

                // The flags are set and saved whether or not notifications are enabled, so turning
                // a notification setting off means those changes are never announced later either.
                Cache.Contacts.UpdateContacts(friends);
                Cache.Contacts.Save(Client);

                if (Settings.Values.NotifyDeleted)
                {
                    foreach (long deletedID in toBeNotifiedDeleted)
                    {
                        frmContactListNotify notifyWindow = new frmContactListNotify(Client, deletedID, frmContactListNotify.WindowType.Deleted);
                        // A notify window that disposed itself during construction is skipped
                        // rather than shown.
                        if (!notifyWindow.IsDisposed)
                        {
                            notifyWindow.Show(this);
                        }
                    }
                }

                if (Settings.Values.NotifyNew)
                {
                    foreach (long newID in toBeNotifiedNew)
                    {
                        frmContactListNotify notifyWindow = new frmContactListNotify(Client, newID, frmContactListNotify.WindowType.New);
                        if (!notifyWindow.IsDisposed)
                        {
                            notifyWindow.Show(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan; returns false for an empty list. Called once per cached entry, so the
        /// comparison above grows with the product of the two list sizes.
        /// </summary>
        bool _listContainsContactID(List<Contact> friends, long id)
        {
            foreach (Contact c in friends)
            {
                if (c.ID == id) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Same linear search, over the cached contacts.
        /// </summary>
        bool _listCacheContainsContactID(long id)
        {
            foreach (ContactCacheItem cci in Cache.Contacts.ContactList)
            {
                if (cci.ID == id) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Marshals to the UI thread. A null exception is replaced so the message always has a
        /// reason. LogOut runs before the message box, so the login frame is already back behind
        /// the dialog.
        /// </summary>
        void Client_LogInFailed(Exception ex)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new FacebookClient.LogInFailedHandler(Client_LogInFailed), ex);
                return;
            }

            if (ex == null) { ex = new Exception("Unknown reason."); }

            LogOut();

            ShowExclamationMessageBox("Logging into Facebook failed.\r\n\r\n" + ex.Message);
        }

        /// <summary>
        /// Requires that no client exists: a second call while one is set throws
        /// NotSupportedException. An empty email or password shows a message and returns before any
        /// client is created.
        /// </summary>
        void LogIn(string email, string password)
        {
            if (Client != null) { throw new NotSupportedException(); }
            if (string.IsNullOrEmpty(email))
            {
                ShowExclamationMessageBox("Please enter an email to sign in.");
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                ShowExclamationMessageBox("Please enter a password to sign in.");
                return;
            }


            // Set before the client is constructed, so its cookies go under the cache folder.
            FacebookDiscoveryCache.CustomCookiePath = Cache.Path;
            Client = new FacebookClient(email, password, ContactStatus.Online, "YOUR_FACEBOOK_API_KEY", 0L);
            Client.ForceFullLogin = Settings.Values.ForceFullLogin;
            Client.AutoLoadAllFreindsIds = true;

            // ForceFullLogin is one-shot: the client copies it above, and it is cleared and saved
            // here, so only this login is forced.
            if (Client.ForceFullLogin)
            {
                Settings.Values.ForceFullLogin = false;
                Settings.Save();
            }
            // The list view, the message-window manager and the plugins get the client before
            // Login starts.
            _contactListView.Bind(Client);
            IMWindows.IMWindowManager.fbChat = Client;
            PluginManager.Client = Client;


            Client.Login();
            _notificationButton.Client = Client;
            // Until sign-in completes, the log-out menu item reads "Cancel login".
            // fbChat_LogInProgress renames it.
            _loginAnimation.Visible = true;
            logOutToolStripMenuItem.Visible = true;
            logOutToolStripMenuItem.Text = "Cancel login";

            ShowFrame(_loggingInFrame);

            signOutToolStripMenuItem.Visible = true;
        }
        #endregion

        #region Notifications
        /// <summary>
        /// An alert pops up only when the setting is on, but the notification is always written to
        /// the event log.
        /// </summary>
        void Notifications_NewNotificationReceived(NotificationItem notification)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new NewNotificationReceivedHandler(Notifications_NewNotificationReceived), notification);
                return;
            }

            if (Settings.Values.NotificationAlert)
            {
                DiscoveryAlert.Show(this, notification, Settings.Values.AlertSound);
            }
            EventLog.Log(notification);
        }
        #endregion

        #region User
        void User_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names and a logged-out state are filtered out before marshalling, so
            // no UI call is queued for them.
            if (e.PropertyName != "PicSmall" || Client == null) { return; }

            if (InvokeRequired)
            {
                BeginInvoke(new System.ComponentModel.PropertyChangedEventHandler(User_PropertyChanged), new object[] { sender, e });
                return;
            }

            // Before sign-in completes, the picture is built by the SignInComplete branch instead,
            // so an early change is ignored here.
            if (Client.LoginStatus == ELogInProgress.SignInComplete)
            {
                CreateProfilePicture();
            }
        }

        void User_ChangeProfilePictureSucceeded()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterlessEventHandler(User_ChangeProfilePictureSucceeded));
                return;
            }

            // Hides the spinner shown while a new profile picture uploads.
            _userNewProfilePicAnimation.Visible = false;
        }

        void User_ChangeProfilePictureStarted()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterlessEventHandler(User_ChangeProfilePictureStarted));
                return;
            }

            // The layout call re-centres the spinner over the profile picture.
            _userNewProfilePicAnimation.Visible = true;
            _userNewProfilePicAnimation.BringToFront();
            Main_Resize(this, new EventArgs());
        }

        void User_ChangeProfilePictureFailed(string reason)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new User.ChangeProfilePictureFailedHandler(User_ChangeProfilePictureFailed), reason);
                return;
            }

            // The spinner is hidden before the message box opens, so it does not keep spinning
            // behind the dialog.
            _userNewProfilePicAnimation.Visible = false;
            ShowExclamationMessageBox("Profile picture failed to update: " + reason);
        }
        #endregion

        #region Contacts
        /// <summary>
        /// Only these transitions produce an alert and a log entry. Online or Idle after Offline
        /// means signed in, and Offline after Online or Idle means signed out. Idle after Online
        /// is reported as idle, and Online after Idle as no
        /// longer idle. Any other pair is ignored. The log entry is written whether or not the
        /// alert setting is on.
        /// </summary>
        void Contacts_StatusChange(Contact contact)
        {
            // Marshals to the UI thread before reading settings or showing alerts.
            if (InvokeRequired)
            {
                BeginInvoke(new ContactHandler.StatusChangeEventHandler(Contacts_StatusChange), contact);
                return;
            }

            // The tests are independent, so the earlier status decides which one matches. Offline
            // to Idle counts as a sign-in, not as going idle, because the idle test needs Online
            // before. Online to Idle matches only the idle test.
            if (contact.Status == ContactStatus.Online || contact.Status == ContactStatus.Idle)
            {
                if (contact.PreviousStatus == ContactStatus.Offline)
                {
                    if (Settings.Values.OnlineAlert)
                    {
                        DiscoveryAlert.Show(this, contact, "Has logged in", Settings.Values.AlertSound);
                    }
                    EventLog.Log(contact, "Signed into Facebook chat");
                }
            }

            if ((contact.Status == ContactStatus.Offline) && (contact.PreviousStatus == ContactStatus.Online || contact.PreviousStatus == ContactStatus.Idle))
            {
                if (Settings.Values.OfflineAlert)
                {
                    DiscoveryAlert.Show(this, contact, "Has logged out", Settings.Values.AlertSound);
                }
                EventLog.Log(contact, "Signed out of Facebook chat");
            }

            if (contact.Status == ContactStatus.Idle && contact.PreviousStatus == ContactStatus.Online)
            {
                if (Settings.Values.IdleAlert)
                {
                    DiscoveryAlert.Show(this, contact, "Is now idle", Settings.Values.AlertSound);
                }
                EventLog.Log(contact, "Is now idle");
            }

            if (contact.Status == ContactStatus.Online && contact.PreviousStatus == ContactStatus.Idle)
            {
                if (Settings.Values.IdleComeBackAlert)
                {
                    DiscoveryAlert.Show(this, contact, "Is no longer idle", Settings.Values.AlertSound);
                }
                EventLog.Log(contact, "Is no longer idle");
            }
        }
        #endregion

        #region Messaging
        /// <summary>
        /// In browser mode, with message alerts on, the message text is shown as a silent alert,
        /// and no message window opens. With message alerts off, the message goes to a window even
        /// in browser mode.
        /// </summary>
        void Messages_MessageReceived(Facebook.Messages.FacebookChatMessage message, MessageEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MessageEventHandler(Messages_MessageReceived), message, e);
                return;
            }

            if (AlertMode && Settings.Values.MessageAlert)
            {
                DiscoveryAlert.Show(this, Client.Contacts.Find(message.From), "Said \"" + message.Text + "\"", false);
                return;
            }
            IMWindows.IMWindowManager.AddMessageReceived(this, message);
        }
        #endregion

        /// <summary>
        /// Hides the window, closes every message window and swaps the icons to browser mode. The
        /// explanation window appears only the first time, because the flag is saved before it
        /// opens.
        /// </summary>
        public void GoIntoAlertMode()
        {
            AlertMode = true;

            Hide();
            IMWindows.IMWindowManager.CloseAll();
            _updateAlertModeMenu();

            if (!Settings.Values.AlertModeInfo)
            {
                Settings.Values.AlertModeInfo = true;
                Settings.Save();
                frmAlertMode f = new frmAlertMode();
                f.Show();
                f.BringToFront();
            }
        }

        /// <summary>
        /// Does nothing when no client is set. UI references to the client are dropped and the
        /// contact cache is saved while Client is still set. Client.LogOut runs before Client =
        /// null, whose setter then unsubscribes this form. The window ends shown on the login frame
        /// and out of browser mode, even if it was hidden.
        /// </summary>
        void LogOut()
        {
            if (Client == null) { return; }

            if (Settings.Values.ClearEventLogOut)
            {
                EventLog.ClearItems();
            }

            _userStatusChooser.User = null;
            contactListContextMenuContact = null;
            contactListContextMenuFriendListItem = null;
            _shareBox.WhatsOnMindOverride = string.Empty;

            RemoveProfilePicture();

            _contactListView.RemoveBind();

            _loginAnimation.Visible = false;
            _userNewProfilePicAnimation.Visible = false;

            _notificationButton.Client = null;

            Cache.Contacts.Save(Client);

            IMWindows.IMWindowManager.CloseAll();
            IMWindows.IMWindowManager.fbChat = null;
            DiscoveryAlert.CloseAll();

            // Rebuilds the welcome picture and label from the email and picture path saved at the
            // last sign-in.
            txtEmail_TextChanged(null, null);

            Client.LogOut();

            Client = null;

            ShowFrame(_loginFrame);
            signOutToolStripMenuItem.Visible = false;
            contactListManagerToolStripMenuItem.Visible = false;
            logOutToolStripMenuItem.Visible = false;
            _shareBox.ClearText();
            _shareBox.Visible = false;
            MinButtonLeftCaptionPadding = 0;

            _loginButton.Focus();

            PluginManager.Client = null;

            searchBox.Text = string.Empty;

            cbTellAboutInstall.Visible = Settings.Values.TellAboutFBD;
            cbTellAboutInstall.Checked = Settings.Values.TellAboutFBD;

            // Cleared only after Save above, so the saved cache keeps the session's contacts.
            Cache.Contacts.Clear();

            EventLog.Log("Signed out of Facebook chat");
            LeaveAlertMode();
            Show();
        }

        /// <summary>
        /// Detaching the picture from its parent removes it from the window before the reference is
        /// dropped. Calling it with no picture does nothing.
        /// </summary>
        void RemoveProfilePicture()
        {
            if (_profilePicture != null)
            {
                _profilePicture.Parent = null;
                _profilePicture = null;
            }
        }

        /// <summary>
        /// A logout raised by the client runs the same local teardown as a user log-out, on the UI
        /// thread.
        /// </summary>
        void fbChat_LoggedOut()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new dfbChat_LoggedOut(fbChat_LoggedOut));
                return;
            }

            LogOut();
        }

        System.Windows.Forms.DialogResult ShowExclamationMessageBox(string Message)
        {
            return MessageBox.Show(this, Message, "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        System.Windows.Forms.DialogResult ShowQuestionMessageBox(string Message, MessageBoxButtons Buttons)
        {
            return MessageBox.Show(this, Message, "FacebookDiscovery", Buttons, MessageBoxIcon.Question);
        }


        /// <summary>
        /// Only SignInComplete is acted on; other progress stages pass through the switch
        /// unchanged. The Client check runs after marshalling, because a call queued before LogOut
        /// can arrive once Client is already null.
        /// </summary>
        void fbChat_LogInProgress(ELogInProgress progress)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new FacebookClient.LogInProgressHandler(fbChat_LogInProgress), progress);
                return;
            }

            if (Client == null) { return; }

            switch (progress)
            {
                case ELogInProgress.SignInComplete:
                    {
                        CreateProfilePicture();

                        _loginAnimation.Visible = false;

                        _shareBox.Visible = true;

                        _userStatusChooser.User = Client.User;

                        logOutToolStripMenuItem.Visible = true;
                        logOutToolStripMenuItem.Text = "Log out";

                        contactListManagerToolStripMenuItem.Visible = true;

                        // Saved so the login form can show this account's picture next time the
                        // same email is typed.
                        Settings.Values.UserImageEmail = Client.User.Email;
                        Settings.Values.UserImagePath50x50 = Client.User.PicSquare;

                        // Applies the saved item size and sort order before the list frame is
                        // shown.
                        UpdateContatItemHeight();
                        UpdateContatItemSorting();
                        Invalidate();

                        ShowFrame(_loggedInFrame);

                        _contactListView.Focus();

                        Updates.Check();

                        // One-shot actions guarded by saved flags, so each runs only once.
                        if (!Settings.Values.FBDiscoveryFan)
                        {
                            Client.User.BecomeFanAsync(0L);
                            Settings.Values.FBDiscoveryFan = true;
                            Settings.Save();
                        }

                        if (cbTellAboutInstall.Checked)
                        {
                            Client.User.PublishActionAsync("I've just installed FacebookDiscovery from http://www.product.example/", "Download For Free", "http://www.product.example/download/");
                            Settings.Values.TellAboutFBD = false;
                            Settings.Save();
                        }

                        EventLog.Log("Signed into Facebook chat");

                        break;
                    }
            }
        }

        /// <summary>
        /// The old picture is always removed first, so at most one exists. The fixed X of 10 and
        /// MaxSize of 50 are what _updateControlPositions uses to place the status chooser at 10 +
        /// 50 + 8.
        /// </summary>
        void CreateProfilePicture()
        {
            RemoveProfilePicture();

            if (Client == null) { return; }

            _profilePicture = new ProfilePicture(this, Client.User.PicSquare);
            _profilePicture.Frame = false;
            _profilePicture.VerticalAlignment = ProfilePicture.EVerticalAlignment.Bottom;
            _profilePicture.X = 10;
            _profilePicture.Y = 30;
            _profilePicture.Frame50x50 = true;
            _profilePicture.MaxSize = 50;
            _profilePicture.RoundFrame = true;
        }
        /// <summary>
        /// Maps the saved size index to a row height and ticks the matching menu item: 0 gives 20,
        /// 1 gives 28, 3 gives 52. Index 2 and any other value fall to the default of 38 (medium),
        /// so the initial 35 is always overwritten.
        /// </summary>
        internal void UpdateContatItemHeight()
        {
            int height = 35;
            switch (Settings.Values.ContactImageSize)
            {
                case 0:
                    height = 20;
                    SetCheckedListItem(statusIconOnlyToolStripMenuItem);
                    break;
                case 1:
                    height = 28;
                    SetCheckedListItem(smallProfilePictureToolStripMenuItem);
                    break;
                case 3:
                    SetCheckedListItem(largeProfilePictureToolStripMenuItem);
                    height = 52;
                    break;
                default:
                    height = 38;
                    SetCheckedListItem(mediumProfilePictureToolStripMenuItem);
                    break;
            }
            _contactListView.ItemHeight = height;
        }

        /// <summary>
        /// Unticks all four size items and ticks the chosen one, so they behave like radio buttons.
        /// </summary>
        private void SetCheckedListItem(ToolStripMenuItem item)
        {
            statusIconOnlyToolStripMenuItem.Checked = false;
            smallProfilePictureToolStripMenuItem.Checked = false;
            mediumProfilePictureToolStripMenuItem.Checked = false;
            largeProfilePictureToolStripMenuItem.Checked = false;

            item.Checked = true;
        }

        /// <summary>
        /// A null frame is ignored. The other two frames are hidden, and _currentPanel is set
        /// before the layout runs, because _updateControlPositions branches on it.
        /// </summary>
        void ShowFrame(Forms.Frame frame)
        {
            if (frame == null) { return; }

            if (_loginFrame != frame) { _loginFrame.Visible = false; }
            if (_loggingInFrame != frame) { _loggingInFrame.Visible = false; }
            if (_loggedInFrame != frame) { _loggedInFrame.Visible = false; }

            _currentPanel = frame;
            _currentPanel.Visible = true;
            _updateControlPositions();

            Invalidate();
        }

        void trayMenu_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            WindowManager.ShowMain();
        }

        void openFacebookDiscoveryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowManager.ShowMain();
        }

        /// <summary>
        /// Closes message windows and logs out before exiting. The tray icon is hidden first so it
        /// is not left behind. Application.Exit closes the form with a non-user reason, so
        /// frmContactList_FormClosing does not cancel it.
        /// </summary>
        public void ExitProperly()
        {
            Hide();
            IMWindows.IMWindowManager.CloseAll();

            if (Client != null)
            {
                LogOut();
            }

            trayMenu.Visible = false;
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Asks for confirmation only when signed in with message windows open; Cancel aborts the
        /// exit.
        /// </summary>
        void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Client != null && IMWindows.IMWindowManager.Count > 0)
            {
                if (ShowQuestionMessageBox("You are signing out, all message windows will be closed.", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
            }

            ExitProperly();
        }

        void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowManager.ShowSettings();
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            LogOut();
        }

        /// <summary>
        /// Runs on every edit of either box and also from LogOut with null arguments. The welcome
        /// picture is replaced each time: the saved picture path is used only while the email
        /// equals the saved picture email, and an empty path is used otherwise.
        /// </summary>
        void txtEmail_TextChanged(object sender, EventArgs e)
        {
            _loginFrame.RemoveChild(_welcomePicture);

            if (!string.IsNullOrEmpty(Settings.Values.UserImagePath50x50) && !string.IsNullOrEmpty(Settings.Values.UserImageEmail) && txtEmail.Text == Settings.Values.UserImageEmail)
            {
                _welcomePicture = new ProfilePicture(this, Settings.Values.UserImagePath50x50);
                _welcomePicture.Frame50x50 = true;
                _loginFrame.AddChildren(_welcomePicture);

                // Freeze and UnFreeze surround the text change so the label updates as one step.
                _welcomeLabel.Freeze();
                _welcomeLabel.Text = "Welcome back!";
                _welcomeLabel.UnFreeze(false);
            }
            else
            {
                _welcomePicture = new ProfilePicture(this, "");
                _welcomePicture.Frame50x50 = true;
                _loginFrame.AddChildren(_welcomePicture);

                _welcomeLabel.Freeze();
                _welcomeLabel.Text = "Welcome!";
                _welcomeLabel.UnFreeze(false);
            }

            // Typing the remembered email fills in its decrypted password, and an empty email
            // clears the password. Any other email leaves the password box as it is.
            if (txtEmail.Text == Settings.Values.UserEmail)
            {
                try
                {
                    txtPassword.Text = Encrypt.DecryptString(Settings.Values.UserPassword, txtEmail.Text);
                }
                catch { txtPassword.Text = string.Empty; }
            }

            else if (txtEmail.Text.Length == 0)
            {
                txtPassword.Text = null;
            }

            _welcomePicture.MaxSize = 50;
            _welcomePicture.VerticalAlignment = ProfilePicture.EVerticalAlignment.Bottom;
            Main_Resize(this, null);
            // The "forget" label appears only for a non-empty email with remember-me ticked.
            lblForget.Visible = txtEmail.Text.Length > 0 && cbRememberMe.Checked;

            Invalidate();
        }

        /// <summary>
        /// A right-click stores the contact and its list for the context menu. A double click or
        /// middle click opens a message window. A right double-click does both.
        /// </summary>
        void ContactListView_ContactListItemClicked(Contact contactItem, FriendListItem friendListItem, MouseEventArgs e)
        {
            if (contactItem == null) { return; }

            if (e.Button == MouseButtons.Right)
            {
                contactListContextMenuContact = contactItem;
                contactListContextMenuFriendListItem = friendListItem;
                contactListContextMenu.Show(_contactListView, e.Location);
            }

            if (e.Clicks == 2 || e.Button == MouseButtons.Middle)
            {
                IMWindows.IMWindow imWindow = IMWindows.IMWindowManager.CreateIMWindow(contactItem);
                IMWindows.IMWindowManager.ShowOpenIMWindow(imWindow);
            }
        }

        void openMessageWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the contact stored by the last right-click; nothing happens if none is stored.
            if (contactListContextMenuContact == null) { return; }

            IMWindows.IMWindow imWindow = IMWindows.IMWindowManager.CreateIMWindow(contactListContextMenuContact);
            IMWindows.IMWindowManager.ShowOpenIMWindow(imWindow);
        }

        void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowManager.ShowAbout();
        }

        /// <summary>
        /// Enter starts a login whichever box raised it, and Handled stops the box from processing
        /// the key.
        /// </summary>
        void EmailPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                loginButton_Click(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The four size items store indexes 0 to 3, the values UpdateContatItemHeight maps to row
        /// heights.
        /// </summary>
        void statusIconOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetContactItemHeight(0);
        }

        void smallProfilePictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetContactItemHeight(1);
        }

        void mediumProfilePictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetContactItemHeight(2);
        }

        void largeProfilePictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetContactItemHeight(3);
        }

        /// <summary>
        /// Saves the index before applying it, so the height survives a restart.
        /// </summary>
        void SetContactItemHeight(int SettingsIndex)
        {
            Settings.Values.ContactImageSize = SettingsIndex;
            Settings.Save();
            UpdateContatItemHeight();
        }

        /// <summary>
        /// Does nothing while logged out. The item is disabled after one use.
        /// </summary>
        void refreshContactsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Client == null) { return; }
            Client.ContactLoadingInterval = 1;
            refreshContactsToolStripMenuItem.Enabled = false;
        }

        void cbRememberMe_Click(object sender, EventArgs e)
        {
            lblForget.Visible = txtEmail.Text.Length > 0 & cbRememberMe.Checked;
        }

        void frmContactList_Click(object sender, EventArgs e)
        {
            _contactListView.Focus();
        }

        /// <summary>
        /// A ContactSort of 0 sorts by status; any other value turns status sorting off before the
        /// re-sort.
        /// </summary>
        internal void UpdateContatItemSorting()
        {
            _contactListView.SortByStatus = Settings.Values.ContactSort == 0;
            _contactListView.SortItems();
        }

        private void frmContactList_Load(object sender, EventArgs e)
        {
            Show();
            Activate();
        }

        /// <summary>
        /// Records that a tray click undocked the window, so the next left click re-docks it.
        /// </summary>
        bool _restoreDockOnTrayClick = false;

        /// <summary>
        /// Left clicks cycle through states. A docked window is undocked and hidden, and the flag
        /// is set. The next click shows it and docks it again. Without the flag, a click hides a
        /// visible window and shows a hidden one.
        /// </summary>
        private void trayMenu_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (Docking.IsDocked)
                {
                    _restoreDockOnTrayClick = true;
                    Docking.IsDocked = false;

                    Hide();
                    return;
                }

                if (_restoreDockOnTrayClick)
                {
                    _restoreDockOnTrayClick = false;
                    WindowManager.ShowMain();
                    Docking.IsDocked = true;
                    return;
                }

                if (Visible)
                {
                    Hide();
                    return;
                }

                WindowManager.ShowMain();
            }
        }

        /// <summary>
        /// Selects the second settings tab on the returned window, then shows it again.
        /// </summary>
        private void contactListSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowManager.ShowSettings().settingsTab.SelectedIndex = 1;
            WindowManager.ShowSettings();
        }

        private void eventLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmEventLog.Window.Show();
            frmEventLog.Window.BringToFront();
            frmEventLog.Window.Focus();
        }

        private void openFacebookDiscoveryToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Show();
        }

        private void settingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            WindowManager.ShowSettings();
        }

        /// <summary>
        /// Confirms only when message windows are open, because LogOut closes them all.
        /// </summary>
        private void logOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IMWindows.IMWindowManager.Count > 0)
            {
                if (ShowQuestionMessageBox("You are signing out, all message windows will be closed.", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
            }

            LogOut();
        }

        /// <summary>
        /// Converts the tray menu's screen position to form coordinates by subtracting the form's
        /// Left and Top, since Show here takes a point relative to the form.
        /// </summary>
        private void skinToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _colorMenu.Show(this, new Point(trayMenu.ContextMenuStrip.Left - this.Left, trayMenu.ContextMenuStrip.Top - this.Top));
        }

        /// <summary>
        /// Set only by _discoveryButton_Click for the next opening of the tray menu;
        /// cmenuTrayMenu_Closed resets them.
        /// </summary>
        bool _showSkinMenu = false;
        bool _hideExitMenu = false;

        /// <summary>
        /// The skin and always-on-top items appear only when the menu was opened from the discovery
        /// button. The browser-mode item appears only while signed in, labelled with the action it
        /// would take.
        /// </summary>
        private void cmenuTrayMenu_Opening(object sender, CancelEventArgs e)
        {
            if (_showSkinMenu)
            {
                skinToolStripMenuItem.Visible = true;
                skinSeperatorItem.Visible = true;
                alwaysOnTopToolStripMenuItem.Visible = true;
            }
            else
            {
                skinToolStripMenuItem.Visible = false;
                skinSeperatorItem.Visible = false;
                alwaysOnTopToolStripMenuItem.Visible = false;
            }

            if (Client != null)
            {
                goIntoAlertModeToolStripMenuItem.Visible = true;
                alertModeSeperator.Visible = true;

                if (AlertMode)
                {
                    goIntoAlertModeToolStripMenuItem.Text = "Leave browser mode";
                }
                else
                {
                    goIntoAlertModeToolStripMenuItem.Text = "Activate browser mode";
                }
            }
            else
            {
                goIntoAlertModeToolStripMenuItem.Visible = false;
                alertModeSeperator.Visible = false;
            }
        }

        private void viewNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.facebook.com/notifications.php");
        }

        private void clearNotificationsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Client == null) { return; }

            Client.Notifications.MarkAllAsReadAsync();
        }

        private void viewProfileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contactListContextMenuContact == null) { return; }

            Process.Start("http://www.facebook.com/profile.php?id=" + contactListContextMenuContact.ID);
        }

        private void frmContactList_Activated(object sender, EventArgs e)
        {
            _discoveryButton.WindowInactiveFocused = false;

            if (AlertMode)
            {
                LeaveAlertMode();
            }
        }

        void LeaveAlertMode()
        {
            AlertMode = false;
            Show();
            _updateAlertModeMenu();
        }

        void _updateAlertModeMenu()
        {
            if (!AlertMode)
            {
                Icon = Resources.facebookdiscoveryicon;
                trayMenu.Icon = Resources.facebookdiscoveryicon;
                trayMenu.Text = "FacebookDiscovery";
                // The item activates browser mode here, so it shows the browser mode icon.
                goIntoAlertModeToolStripMenuItem.Image = Resources.browsermodeIcon.ToBitmap();
            }
            else
            {
                Icon = Resources.browsermodeIcon;
                trayMenu.Icon = Resources.browsermodeIcon;
                trayMenu.Text = "FacebookDiscovery (Browser Mode)";
                goIntoAlertModeToolStripMenuItem.Image = Resources.facebookdiscoveryicon.ToBitmap();
            }
        }

        private void goIntoAlertModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (AlertMode)
            {
                LeaveAlertMode();
            }
            else
            {
                GoIntoAlertMode();
            }
        }

        /// <summary>
        /// When opened from the discovery button, Exit is hidden. The separator is hidden too when
        /// the log-out item is also hidden, so no separator is left with nothing after it.
        /// </summary>
        private void cmenuTrayMenu_Opened(object sender, EventArgs e)
        {
            if (_showSkinMenu)
            {
                skinSeperatorItem.Visible = true;
                skinSeperatorItem.Visible = true;
            }

            if (_hideExitMenu)
            {
                exitToolStripMenuItem1.Visible = false;

                if (!logOutToolStripMenuItem.Visible)
                {
                    toolStripSeparator5.Visible = false;
                }
            }
            else
            {
                exitToolStripMenuItem1.Visible = true;
                toolStripSeparator5.Visible = true;
            }
        }

        /// <summary>
        /// Resets both flags so the next opening from the tray icon shows the full menu.
        /// </summary>
        private void cmenuTrayMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (_showSkinMenu)
            {
                skinSeperatorItem.Visible = false;
                skinSeperatorItem.Visible = false;
                _showSkinMenu = false;
            }

            _hideExitMenu = false;
        }

        /// <summary>
        /// Rebuilds the "Move to" submenu on each opening from the client's current friend lists,
        /// ticking the list the clicked contact belongs to. With no lists, the item and its
        /// separator are hidden.
        /// </summary>
        private void contactListContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (Client == null) { return; }

            moveToMenuItem.DropDownItems.Clear();

            if (Client.FriendLists.List.Count == 0)
            {
                moveToMenuItem.Visible = false;
                moveToSep.Visible = false;
            }
            else
            {
                moveToMenuItem.Visible = true;
                moveToSep.Visible = true;

                ToolStripMenuItem ti;

                foreach (FriendListItem item in Client.FriendLists.List)
                {
                    ti = new ToolStripMenuItem(item.Name);
                    ti.Tag = item;
                    ti.Click += new EventHandler(moveToItem_Click);
                    ti.Checked = item == contactListContextMenuFriendListItem;
                    moveToMenuItem.DropDownItems.Add(ti);
                }
            }
        }
        /// <summary>
        /// Acts only when a contact and its current list were stored by the right-click and the
        /// contact is in a friend list. The target list is read from the clicked item's Tag.
        /// </summary>
        private void moveToItem_Click(object sender, EventArgs e)
        {
            if (contactListContextMenuContact == null || contactListContextMenuFriendListItem == null || !contactListContextMenuContact.InFriendList) { return; }

            contactListContextMenuContact.MoveGroup(contactListContextMenuFriendListItem, (sender as ToolStripMenuItem).Tag as FriendListItem, true, true);
        }

        /// <summary>
        /// Empties the submenu on close; contactListContextMenu_Opening fills it again next time.
        /// </summary>
        private void contactListContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            moveToMenuItem.DropDownItems.Clear();
        }

        private void exitToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            ExitProperly();
        }

        /// <summary>
        /// Keeps a single manager window. Its Closed handler clears the field, so the next click
        /// builds a new one for the current client.
        /// </summary>
        private void contactListManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_contactListManager == null)
            {
                _contactListManager = new frmContactListManager(Client);
                _contactListManager.Closed += new EventHandler((ss, ee) =>
                    {
                        _contactListManager = null;
                    });
            }

            _contactListManager.Show();
            _contactListManager.Focus();
        }

        frmContactListManager _contactListManager = null;

        /// <summary>
        /// Erases every remembered value, including the picture shown on the login form. Emptying
        /// txtEmail fires txtEmail_TextChanged, which puts back the default picture and hides this
        /// label.
        /// </summary>
        private void lblForget_Click_1(object sender, EventArgs e)
        {
            txtEmail.Text = null;
            txtPassword.Text = null;
            cbRememberMe.Checked = false;
            Settings.Values.UserImagePath50x50 = null;
            Settings.Values.UserImageEmail = null;
            Settings.Values.UserEmail = null;
            Settings.Values.UserPassword = null;
            Settings.Save();
            _loginButton.Focus();
        }

        /// <summary>
        /// Saves the choice and applies it. The constructor sets Checked from the saved setting,
        /// which runs this handler when the value changes, so TopMost is applied at startup.
        /// </summary>
        private void alwaysOnTopToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            Settings.Values.AlwaysOnTop = alwaysOnTopToolStripMenuItem.Checked;
            TopMost = alwaysOnTopToolStripMenuItem.Checked;
        }

        /// <summary>
        /// The components container owns the tray icon and the three context menus, so disposing it
        /// removes the tray icon as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the standard WinForms controls and menus, and wires the handlers not hooked in
        /// the constructor. The locations and the large client size set here are replaced: the
        /// constructor sets size and position, and _updateControlPositions places each control. The
        /// search box is fixed at 15 pixels high by its minimum and maximum size.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmContactList));
            btnCancel = new System.Windows.Forms.Button();
            trayMenu = new System.Windows.Forms.NotifyIcon(components);
            cmenuTrayMenu = new System.Windows.Forms.ContextMenuStrip(components);
            goIntoAlertModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            dockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            alertModeSeperator = new System.Windows.Forms.ToolStripSeparator();
            settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            eventLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            contactListManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            skinSeperatorItem = new System.Windows.Forms.ToolStripSeparator();
            skinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            logOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            openFacebookDiscoveryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            signOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            contactListContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            openMessageWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            moveToSep = new System.Windows.Forms.ToolStripSeparator();
            moveToMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            contactItemSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            smallProfilePictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            mediumProfilePictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            largeProfilePictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            statusIconOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            contactListSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            refreshContactsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            notificationsMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            clearNotificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewNotificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            cbTellAboutInstall = new System.Windows.Forms.CheckBox();
            txtEmail = new FacebookDiscovery.Forms.DiscoveryTextBox();
            lblForget = new System.Windows.Forms.Label();
            cbRememberMe = new System.Windows.Forms.CheckBox();
            txtPassword = new FacebookDiscovery.Forms.DiscoveryTextBox();
            searchBox = new FacebookDiscovery.Forms.SearchBox();
            alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            cmenuTrayMenu.SuspendLayout();
            contactListContextMenu.SuspendLayout();
            notificationsMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(159, 133);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(95, 32);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // trayMenu
            // 
            trayMenu.ContextMenuStrip = cmenuTrayMenu;
            trayMenu.Text = "FacebookDiscovery";
            trayMenu.Visible = true;
            trayMenu.MouseClick += new System.Windows.Forms.MouseEventHandler(trayMenu_MouseClick);
            trayMenu.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(trayMenu_MouseDoubleClick);
            // 
            // cmenuTrayMenu
            // 
            cmenuTrayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            goIntoAlertModeToolStripMenuItem,
            dockToolStripMenuItem,
            alertModeSeperator,
            settingsToolStripMenuItem1,
            eventLogToolStripMenuItem,
            contactListManagerToolStripMenuItem,
            skinSeperatorItem,
            skinToolStripMenuItem,
            alwaysOnTopToolStripMenuItem,
            toolStripSeparator5,
            logOutToolStripMenuItem,
            exitToolStripMenuItem1});
            cmenuTrayMenu.Name = "cmenuTrayMenu";
            cmenuTrayMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            cmenuTrayMenu.ShowItemToolTips = false;
            cmenuTrayMenu.Size = new System.Drawing.Size(158, 242);
            cmenuTrayMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(cmenuTrayMenu_Closed);
            cmenuTrayMenu.Opening += new System.ComponentModel.CancelEventHandler(cmenuTrayMenu_Opening);
            cmenuTrayMenu.Opened += new System.EventHandler(cmenuTrayMenu_Opened);
            // 
            // goIntoAlertModeToolStripMenuItem
            // 
            goIntoAlertModeToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("goIntoAlertModeToolStripMenuItem.Image")));
            goIntoAlertModeToolStripMenuItem.Name = "goIntoAlertModeToolStripMenuItem";
            goIntoAlertModeToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            goIntoAlertModeToolStripMenuItem.Text = "Browser Mode";
            goIntoAlertModeToolStripMenuItem.Click += new System.EventHandler(goIntoAlertModeToolStripMenuItem_Click);
            // 
            // dockToolStripMenuItem
            // 
            dockToolStripMenuItem.Name = "dockToolStripMenuItem";
            dockToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            dockToolStripMenuItem.Text = "Dock";
            // 
            // alertModeSeperator
            // 
            alertModeSeperator.Name = "alertModeSeperator";
            alertModeSeperator.Size = new System.Drawing.Size(154, 6);
            // 
            // settingsToolStripMenuItem1
            // 
            settingsToolStripMenuItem1.Image = global::FacebookDiscovery.Properties.Resources.traySettingsIcon;
            settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            settingsToolStripMenuItem1.Size = new System.Drawing.Size(157, 22);
            settingsToolStripMenuItem1.Text = "Settings...";
            settingsToolStripMenuItem1.Click += new System.EventHandler(settingsToolStripMenuItem1_Click);
            // 
            // eventLogToolStripMenuItem
            // 
            eventLogToolStripMenuItem.Image = global::FacebookDiscovery.Properties.Resources.application_view_columns;
            eventLogToolStripMenuItem.Name = "eventLogToolStripMenuItem";
            eventLogToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            eventLogToolStripMenuItem.Text = "Event log...";
            eventLogToolStripMenuItem.Click += new System.EventHandler(eventLogToolStripMenuItem_Click);
            // 
            // contactListManagerToolStripMenuItem
            // 
            contactListManagerToolStripMenuItem.Image = global::FacebookDiscovery.Properties.Resources._1304394518_Facebook;
            contactListManagerToolStripMenuItem.Name = "contactListManagerToolStripMenuItem";
            contactListManagerToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            contactListManagerToolStripMenuItem.Text = "Friend manager";
            contactListManagerToolStripMenuItem.Click += new System.EventHandler(contactListManagerToolStripMenuItem_Click);
            // 
            // skinSeperatorItem
            // 
            skinSeperatorItem.Name = "skinSeperatorItem";
            skinSeperatorItem.Size = new System.Drawing.Size(154, 6);
            // 
            // skinToolStripMenuItem
            // 
            skinToolStripMenuItem.Image = global::FacebookDiscovery.Properties.Resources.color_swatch;
            skinToolStripMenuItem.Name = "skinToolStripMenuItem";
            skinToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            skinToolStripMenuItem.Text = "Skin";
            skinToolStripMenuItem.Click += new System.EventHandler(skinToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(154, 6);
            // 
            // logOutToolStripMenuItem
            // 
            logOutToolStripMenuItem.Image = global::FacebookDiscovery.Properties.Resources.door_out;
            logOutToolStripMenuItem.Name = "logOutToolStripMenuItem";
            logOutToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            logOutToolStripMenuItem.Text = "Log out";
            logOutToolStripMenuItem.Click += new System.EventHandler(logOutToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem1
            // 
            exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            exitToolStripMenuItem1.Size = new System.Drawing.Size(157, 22);
            exitToolStripMenuItem1.Text = "Exit";
            exitToolStripMenuItem1.Click += new System.EventHandler(exitToolStripMenuItem_Click);
            // 
            // openFacebookDiscoveryToolStripMenuItem
            // 
            openFacebookDiscoveryToolStripMenuItem.Name = "openFacebookDiscoveryToolStripMenuItem";
            openFacebookDiscoveryToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            openFacebookDiscoveryToolStripMenuItem.Text = null;
            // 
            // signOutToolStripMenuItem
            // 
            signOutToolStripMenuItem.Name = "signOutToolStripMenuItem";
            signOutToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            signOutToolStripMenuItem.Text = null;
            // 
            // settingsToolStripMenuItem
            // 
            settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            settingsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            settingsToolStripMenuItem.Text = null;
            settingsToolStripMenuItem.Visible = false;
            settingsToolStripMenuItem.Click += new System.EventHandler(settingsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            aboutToolStripMenuItem.Text = null;
            aboutToolStripMenuItem.Visible = false;
            aboutToolStripMenuItem.Click += new System.EventHandler(aboutToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(187, 6);
            // 
            // contactListContextMenu
            // 
            contactListContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            openMessageWindowToolStripMenuItem,
            viewProfileToolStripMenuItem,
            moveToSep,
            moveToMenuItem,
            toolStripSeparator3,
            contactItemSizeToolStripMenuItem,
            contactListSettingsToolStripMenuItem,
            toolStripSeparator4,
            refreshContactsToolStripMenuItem});
            contactListContextMenu.Name = "contactListContextMenu";
            contactListContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            contactListContextMenu.ShowImageMargin = false;
            contactListContextMenu.Size = new System.Drawing.Size(182, 154);
            contactListContextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(contactListContextMenu_Closing);
            contactListContextMenu.Opening += new System.ComponentModel.CancelEventHandler(contactListContextMenu_Opening);
            // 
            // openMessageWindowToolStripMenuItem
            // 
            openMessageWindowToolStripMenuItem.Name = "openMessageWindowToolStripMenuItem";
            openMessageWindowToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            openMessageWindowToolStripMenuItem.Text = "Open message window...";
            openMessageWindowToolStripMenuItem.Click += new System.EventHandler(openMessageWindowToolStripMenuItem_Click);
            // 
            // viewProfileToolStripMenuItem
            // 
            viewProfileToolStripMenuItem.Name = "viewProfileToolStripMenuItem";
            viewProfileToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            viewProfileToolStripMenuItem.Text = "View profile...";
            viewProfileToolStripMenuItem.Click += new System.EventHandler(viewProfileToolStripMenuItem_Click);
            // 
            // moveToSep
            // 
            moveToSep.Name = "moveToSep";
            moveToSep.Size = new System.Drawing.Size(178, 6);
            // 
            // moveToMenuItem
            // 
            moveToMenuItem.Name = "moveToMenuItem";
            moveToMenuItem.Size = new System.Drawing.Size(181, 22);
            moveToMenuItem.Text = "Move to";
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(178, 6);
            // 
            // contactItemSizeToolStripMenuItem
            // 
            contactItemSizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            smallProfilePictureToolStripMenuItem,
            mediumProfilePictureToolStripMenuItem,
            largeProfilePictureToolStripMenuItem,
            toolStripSeparator2,
            statusIconOnlyToolStripMenuItem});
            contactItemSizeToolStripMenuItem.Name = "contactItemSizeToolStripMenuItem";
            contactItemSizeToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            contactItemSizeToolStripMenuItem.Text = "Picture size";
            // 
            // smallProfilePictureToolStripMenuItem
            // 
            smallProfilePictureToolStripMenuItem.Name = "smallProfilePictureToolStripMenuItem";
            smallProfilePictureToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            smallProfilePictureToolStripMenuItem.Text = "Small";
            smallProfilePictureToolStripMenuItem.Click += new System.EventHandler(smallProfilePictureToolStripMenuItem_Click);
            // 
            // mediumProfilePictureToolStripMenuItem
            // 
            mediumProfilePictureToolStripMenuItem.Name = "mediumProfilePictureToolStripMenuItem";
            mediumProfilePictureToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            mediumProfilePictureToolStripMenuItem.Text = "Medium";
            mediumProfilePictureToolStripMenuItem.Click += new System.EventHandler(mediumProfilePictureToolStripMenuItem_Click);
            // 
            // largeProfilePictureToolStripMenuItem
            // 
            largeProfilePictureToolStripMenuItem.Name = "largeProfilePictureToolStripMenuItem";
            largeProfilePictureToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            largeProfilePictureToolStripMenuItem.Text = "Large";
            largeProfilePictureToolStripMenuItem.Click += new System.EventHandler(largeProfilePictureToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(127, 6);
            // 
            // statusIconOnlyToolStripMenuItem
            // 
            statusIconOnlyToolStripMenuItem.Name = "statusIconOnlyToolStripMenuItem";
            statusIconOnlyToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            statusIconOnlyToolStripMenuItem.Text = "No picture";
            statusIconOnlyToolStripMenuItem.Click += new System.EventHandler(statusIconOnlyToolStripMenuItem_Click);
            // 
            // contactListSettingsToolStripMenuItem
            // 
            contactListSettingsToolStripMenuItem.Name = "contactListSettingsToolStripMenuItem";
            contactListSettingsToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            contactListSettingsToolStripMenuItem.Text = "Contact list settings...";
            contactListSettingsToolStripMenuItem.Click += new System.EventHandler(contactListSettingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(178, 6);
            // 
            // refreshContactsToolStripMenuItem
            // 
            refreshContactsToolStripMenuItem.Name = "refreshContactsToolStripMenuItem";
            refreshContactsToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            refreshContactsToolStripMenuItem.Text = "Refresh online contacts";
            refreshContactsToolStripMenuItem.Click += new System.EventHandler(refreshContactsToolStripMenuItem_Click);
            // 
            // notificationsMenuStrip
            // 
            notificationsMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            clearNotificationsToolStripMenuItem,
            viewNotificationsToolStripMenuItem});
            notificationsMenuStrip.Name = "notificationsMenuStrip";
            notificationsMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            notificationsMenuStrip.ShowImageMargin = false;
            notificationsMenuStrip.Size = new System.Drawing.Size(99, 48);
            // 
            // clearNotificationsToolStripMenuItem
            // 
            clearNotificationsToolStripMenuItem.Name = "clearNotificationsToolStripMenuItem";
            clearNotificationsToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            clearNotificationsToolStripMenuItem.Text = "Clear";
            clearNotificationsToolStripMenuItem.Click += new System.EventHandler(clearNotificationsToolStripMenuItem_Click);
            // 
            // viewNotificationsToolStripMenuItem
            // 
            viewNotificationsToolStripMenuItem.Name = "viewNotificationsToolStripMenuItem";
            viewNotificationsToolStripMenuItem.Size = new System.Drawing.Size(98, 22);
            viewNotificationsToolStripMenuItem.Text = "View all...";
            viewNotificationsToolStripMenuItem.Click += new System.EventHandler(viewNotificationsToolStripMenuItem_Click);
            // 
            // cbTellAboutInstall
            // 
            cbTellAboutInstall.AutoSize = true;
            cbTellAboutInstall.BackColor = System.Drawing.Color.White;
            cbTellAboutInstall.ForeColor = System.Drawing.Color.Black;
            cbTellAboutInstall.Location = new System.Drawing.Point(143, 558);
            cbTellAboutInstall.Name = "cbTellAboutInstall";
            cbTellAboutInstall.Size = new System.Drawing.Size(217, 17);
            cbTellAboutInstall.TabIndex = 11;
            cbTellAboutInstall.Text = "Tell friends about FacebookDiscovery";
            cbTellAboutInstall.UseVisualStyleBackColor = false;
            // 
            // txtEmail
            // 
            txtEmail.CueBannerText = "Email";
            txtEmail.Location = new System.Drawing.Point(143, 459);
            txtEmail.Name = "txtEmail";
            txtEmail.Size = new System.Drawing.Size(225, 22);
            txtEmail.TabIndex = 8;
            // 
            // lblForget
            // 
            lblForget.AutoSize = true;
            lblForget.BackColor = System.Drawing.Color.Transparent;
            lblForget.Cursor = System.Windows.Forms.Cursors.Hand;
            lblForget.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, 0);
            lblForget.ForeColor = System.Drawing.Color.Black;
            lblForget.Location = new System.Drawing.Point(247, 536);
            lblForget.Name = "lblForget";
            lblForget.Size = new System.Drawing.Size(66, 13);
            lblForget.TabIndex = 10;
            lblForget.Text = "(&Forget Me)";
            lblForget.Click += new System.EventHandler(lblForget_Click_1);
            // 
            // cbRememberMe
            // 
            cbRememberMe.AutoSize = true;
            cbRememberMe.BackColor = System.Drawing.Color.White;
            cbRememberMe.ForeColor = System.Drawing.Color.Black;
            cbRememberMe.Location = new System.Drawing.Point(143, 535);
            cbRememberMe.Name = "cbRememberMe";
            cbRememberMe.Size = new System.Drawing.Size(98, 17);
            cbRememberMe.TabIndex = 7;
            cbRememberMe.Text = "Remember &me";
            cbRememberMe.UseVisualStyleBackColor = false;
            // 
            // txtPassword
            // 
            txtPassword.CueBannerText = "Password";
            txtPassword.Location = new System.Drawing.Point(143, 487);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '•';
            txtPassword.Size = new System.Drawing.Size(225, 22);
            txtPassword.TabIndex = 9;
            // 
            // searchBox
            // 
            searchBox.BackColor = System.Drawing.Color.White;
            searchBox.Location = new System.Drawing.Point(521, 364);
            searchBox.MaximumSize = new System.Drawing.Size(0, 15);
            searchBox.MinimumSize = new System.Drawing.Size(0, 15);
            searchBox.Name = "searchBox";
            searchBox.Size = new System.Drawing.Size(0, 15);
            searchBox.TabIndex = 12;
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            alwaysOnTopToolStripMenuItem.CheckOnClick = true;
            alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            alwaysOnTopToolStripMenuItem.Text = "Always on top";
            alwaysOnTopToolStripMenuItem.CheckedChanged += new System.EventHandler(alwaysOnTopToolStripMenuItem_CheckedChanged);
            // 
            // frmContactList
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(48, 68, 116);
            ClientSize = new System.Drawing.Size(1043, 742);
            Controls.Add(searchBox);
            Controls.Add(cbTellAboutInstall);
            Controls.Add(txtEmail);
            Controls.Add(lblForget);
            Controls.Add(cbRememberMe);
            Controls.Add(txtPassword);
            Location = new System.Drawing.Point(0, 0);
            MinimumSize = new System.Drawing.Size(300, 320);
            Name = "frmContactList";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "FacebookDiscovery";
            Activated += new System.EventHandler(frmContactList_Activated);
            Load += new System.EventHandler(frmContactList_Load);
            Click += new System.EventHandler(frmContactList_Click);
            cmenuTrayMenu.ResumeLayout(false);
            contactListContextMenu.ResumeLayout(false);
            notificationsMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// Owner of the tray icon and context menus; released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon trayMenu;
        private System.Windows.Forms.ContextMenuStrip cmenuTrayMenu;
        private System.Windows.Forms.ToolStripMenuItem openFacebookDiscoveryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contactListContextMenu;
        private System.Windows.Forms.ToolStripMenuItem openMessageWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator moveToSep;
        private System.Windows.Forms.ToolStripMenuItem refreshContactsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem contactItemSizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusIconOnlyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem smallProfilePictureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mediumProfilePictureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem largeProfilePictureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem signOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem contactListSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem eventLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem logOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator skinSeperatorItem;
        private System.Windows.Forms.ToolStripMenuItem skinToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip notificationsMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem clearNotificationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewNotificationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewProfileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goIntoAlertModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator alertModeSeperator;
        private System.Windows.Forms.ToolStripMenuItem moveToMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem dockToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem contactListManagerToolStripMenuItem;
        private System.Windows.Forms.CheckBox cbTellAboutInstall;
        private FacebookDiscovery.Forms.DiscoveryTextBox txtEmail;
        private System.Windows.Forms.Label lblForget;
        private System.Windows.Forms.CheckBox cbRememberMe;
        private FacebookDiscovery.Forms.DiscoveryTextBox txtPassword;
        private FacebookDiscovery.Forms.SearchBox searchBox;
        private System.Windows.Forms.ToolStripMenuItem alwaysOnTopToolStripMenuItem;

        /// <summary>
        /// Creates the custom-drawn controls and adds each one to the frame it belongs to. It runs
        /// after InitializeComponent, because the login frame adopts the text boxes and checkboxes
        /// created there.
        /// </summary>
        void _loadControls()
        {
            _loginFrame = new Forms.Frame();
            _loggingInFrame = new Forms.Frame();
            _loggedInFrame = new Forms.Frame();

            _loginFrame.Parent = this;
            _loggingInFrame.Parent = this;
            _loggedInFrame.Parent = this;

            _discoveryButton = new Forms.Button(this, Resources.discoveryButton);
            _discoveryButton.Y = 2;
            _discoveryButton.X = 8;
            _discoveryButton.Click += new DiscoveryControl.ClickHandler(_discoveryButton_Click);

            // A placeholder with an empty path; txtEmail_TextChanged replaces it whenever the
            // email changes.
            _welcomePicture = new ProfilePicture(this, "");
            _welcomePicture.MaxSize = 50;

            _welcomeLabel = new TextBlockPlus(this, new Rectangle(0, 10, _loginFrame.Width, 30), "Welcome!", new Font(Font.FontFamily, 12.5f, FontStyle.Regular), Color.White);
            _welcomeLabel.Alignment = StringAlignment.Center;
            _welcomeLabel.Glow(4, Color.Black);

            _loggingInLabel = new TextBlockPlus(this, new Rectangle(0, 20, _loggingInFrame.Width, 30), "Logging in...", new Font(Font.FontFamily, 12.5f, FontStyle.Regular), Color.White);
            _loggingInLabel.Alignment = StringAlignment.Center;
            _loggingInLabel.Glow(4, Color.Black);

            _userStatusChooser = new StatusComboBox(this);
            _userStatusChooser.Visible = false;
            _userStatusChooser.Y = 29;
            _userStatusChooser.Height = 22;
            _userStatusChooser.LogOut += new EventHandler(userStatusChooser_LogOut);
            _userStatusChooser.InvisibleWarn += new EventHandler(userStatusChooser_InvisibleWarn);
            _userStatusChooser.IdleWarn += new EventHandler(userStatusChooser_IdleWarn);

            _contactListView = new ContactListView();
            _contactListView.ShowFirstNameOnly = Settings.Values.ContactListFirstNameOnly;
            _contactListView.ShowStatusMessages = Settings.Values.ShowStatusMessages;
            _contactListView.Parent = this;
            _contactListView.ContactListItemClicked += new ContactListView.ContactListItemClickedHandler(ContactListView_ContactListItemClicked);

            _notificationButton = new NotificationsButton(this);
            _notificationButton.SizeChanged += new DiscoveryControl.SizeChangedHandler(notificationButton_SizeChanged);
            _notificationButton.Click += new DiscoveryControl.ClickHandler(notificationButton_Click);

            _loginButton = new FacebookDiscovery.Forms.TextButton();
            _loginButton.Parent = this;
            _loginButton.Y = 220;
            _loginButton.Width = 80;
            _loginButton.Height = 30;
            _loginButton.Text = "Login";
            _loginButton.Click += new DiscoveryControl.ClickHandler(loginButton_Click);

            _cancelLoginButton = new Forms.TextButton();
            _cancelLoginButton.Parent = this;
            _cancelLoginButton.Y = _loginButton.Y;
            _cancelLoginButton.Width = 80;
            _cancelLoginButton.Height = 30;
            _cancelLoginButton.Text = "Cancel";
            _cancelLoginButton.Click += new DiscoveryControl.ClickHandler(cancelLoginButton_Click);

            // Both spinners use the same 18 by 18 animation resource, and their Width is used in
            // the centring arithmetic in the layout and paint code.
            _loginAnimation = new Animation(this,
                Resources.loginAnimation,
                18, 18);

            _loginAnimation.Visible = false;

            _userNewProfilePicAnimation = new Animation(this,
                 Resources.loginAnimation,
                18, 18);

            _userNewProfilePicAnimation.Visible = false;

            _shareBox = new ShareBox(this);
            _shareBox.ShareAvailable += new ShareBox2.ShareAvailableHandler(shareControl_ShareAvailable);

            // txtEmail_TextChanged later removes and re-adds the welcome picture in this frame.
            _loginFrame.AddChildren(
                txtEmail,
                txtPassword,
                cbRememberMe,
                lblForget,
                cbTellAboutInstall,
                _loginButton,
                _welcomeLabel,
                _welcomePicture
                );

            _loggingInFrame.AddChildren(
                _loggingInLabel,
                _cancelLoginButton
                );

            _loggedInFrame.AddChildren(
                _profilePicture,
                searchBox,
                _contactListView
                );

            _contactListView.BackColor = Color.White;
        }

        /// <summary>
        /// Delegate types used to re-queue these handlers on the UI thread with BeginInvoke.
        /// </summary>
        delegate void dfbChat_LoggedOut();
        delegate void fUpdates_UpdateAvailable(string URL, int version);
    }
}
