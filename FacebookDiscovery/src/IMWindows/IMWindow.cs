/*
 * Runs one chat conversation with a single contact, showing live messages, server history, typing
 * and presence changes, and sending what the user types. Client events may arrive on worker
 * threads, so each handler re-posts itself to the window's thread with BeginInvoke before touching
 * controls. Incoming, outgoing and history text all pass through AddMessageText, which appends to
 * the read-only rich-text history and then turns emoticon tokens into images and *…* and _…_ spans
 * into bold and underline. Keystrokes in the input box send messages, run slash commands, recall
 * sent text and drive a typing-notification timer. Closing auto-saves the log when enabled, then
 * drops the client, contact and command subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

using FacebookDiscovery.Facebook;
using FacebookDiscovery.Properties;
using FacebookDiscovery.Forms;
using FacebookDiscovery.Facebook.Messages;

namespace FacebookDiscovery.IMWindows
{
	/// <summary>
	/// Custom-drawn form bound to one Contact and one FacebookClient given to the constructor; its
	/// layout is computed in IMWindow_Resize and its decorations in OnPaint and IMWindow_Paint.
	/// </summary>
	internal class IMWindow : Forms.Window
	{
		#region Pinvoke
		/// <summary>
		/// With bInvert true each call toggles the caption and taskbar button between flashed and
		/// normal; tmrFlash_Tick calls it once a second, and IMWindow_Activated calls it with false
		/// to end the flashing.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern bool FlashWindow(IntPtr hwnd,bool bInvert);
		/// <summary>
		/// Pointer overload used by PlayMessageWav for a WAV image held in pinned memory.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern bool PlaySound(IntPtr data,IntPtr hMod,uint dwFlags);
		/// <summary>
		/// File-name overload used by PlayMessageWav for a sound file chosen in the settings.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern int PlaySound(string lpszSoundName, int hModule,int dwFlags);
		#endregion

		#region Instance variables

		/// <summary>
		/// Used only as the owner passed to DiscoveryAlert when a message arrives while the window
		/// is in the background.
		/// </summary>
		private frmContactList contactList;
		// The contact we are conversing with
		private Contact _contact;

		/// <summary>
		/// Assigning moves the PropertyChanged subscription from the old contact to the new one;
		/// FormClosed assigns null so the closed window no longer listens to the contact.
		/// </summary>
		public Contact Contact
		{
			get { return _contact; }
			set
			{
				if (_contact != null)
				{
					_contact.PropertyChanged -= _contact_PropertyChanged;
				}

				_contact = value;

				if (_contact != null)
				{
					_contact.PropertyChanged += _contact_PropertyChanged;
				}
			}
		}

		/// <summary>
		/// Only Name and StatusMessage changes matter here. The check runs on the raising thread;
		/// the label update runs on the window's thread after BeginInvoke re-posts the same call.
		/// </summary>
		void _contact_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Name" && e.PropertyName != "StatusMessage")
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new PropertyChangedEventHandler(_contact_PropertyChanged), new object[] { sender, e });
				return;
			}

			// The labels are made later in the constructor, with the contact's current name and
			// status.
			if (this.statusLabel == null || this.nameLabel == null)
			{
				return;
			}

			// Reads the values again from Contact rather than from the event args, so a re-posted
			// call always shows the latest name and status.
			this.statusLabel.Text = this.Contact.StatusMessage;
			this.nameLabel.Text = this.Contact.Name;
		}

		// The client to allow access to the messages
		private FacebookClient _client;
		// An array of sent messages
		private List<string> SentMessages = new List<string>();
		// A list of sent message IDs
		private Dictionary<long, Facebook.Messages.SendMessage> SentMessageList = new Dictionary<long,SendMessage>();
		// A flag set to indicate that the conversation history has been addes
		private bool AlreadyAddedHistory = false;
		// A count of the messages received - prevents the removal of them all...
		internal int ReceivedMessageCount = 0;
		// Two flags indicating whether the last message was received or sent
		private bool LastWasReceived = false;
		/// <summary>
		/// These two decide whether a live message needs a name header; UpdateMessageTime clears
		/// both after a gap of about two minutes, and a failed message clears both so the next
		/// message gets a fresh header.
		/// </summary>
		private bool LastWasSent = false;
		// The time that the last message was sent
		private DateTime LastMessageTime = DateTime.Now;

		// The time last history message was sent
		private DateTime LastHistoryMessageTime = DateTime.Now;
		// History last message sent or received
		private bool LastHistoryMessageReceived = false;
		/// <summary>
		/// Separate from the live flags so rebuilding the history in
		/// Messages_MessageHistoryReceived does not disturb the grouping of live messages.
		/// </summary>
		private bool LastHistoryMessageSent = false;
		// An emoticon counter
		private int emoticonCount = 0;
		// Our recall index
		private int _recallIndex = 0;
		// User typing stop/start
		private int UserTypingStop = 0;
		// Are we the foreground window?
		private bool IsForeground = false;
		// Is a message waiting to be read?
		private bool WaitingMessages = false;
		// A collection of emoticons for the menu
		private ContextMenu emoticonsMenu = new ContextMenu();
		/// <summary>
		/// Set once in the constructor; FormClosed puts it into the auto-saved file name.
		/// </summary>
		public readonly DateTime ConversationStarted;

		/// <summary>
		/// Per-contact cache entry; MessagesSent and MessagesReceived are incremented once per sent
		/// echo and per received message.
		/// </summary>
		private ContactCacheItem _contactCacheData;

		#endregion

		/// <summary>
		/// Contact and Client are assigned straight after InitializeComponent, so their events are
		/// live before the drawn controls exist; the handlers that run early return on the null
		/// checks for statusLabel, nameLabel or typingAnimation.
		/// </summary>
		public IMWindow(frmContactList contactList, FacebookClient client, Contact Contact)
		{
			InitializeComponent();

			this.contactList = contactList;

			// Set the client 
			this.Contact = Contact;
			this.Client = client;

			// Layout is suspended while PositionRemember applies a remembered size and position,
			// with 460 by 500 passed alongside the minimum size.
			SuspendLayout();

			// Positioning
			PositionRemember.Remember(this, MinimumSize.Width, MinimumSize.Height, 460, 500, false);

			// Resume layout
			ResumeLayout();

			// Some event handlers
			// To draw the grey bar
			Paint += IMWindow_Paint;

			// Focus changes reuse the activation handlers, so IsForeground follows both form
			// activation and keyboard focus.
			GotFocus +=IMWindow_GotFocus;
			LostFocus +=IMWindow_LostFocus ;

			// Get information about the contact
			Contact.UpdateInformationAsync();

			// Record when the conversation started
			ConversationStarted = DateTime.Now;

			// Our cachedata
			_contactCacheData = Cache.Contacts.GetContactCacheItem(Contact.ID);

			// Title
			Text = Contact.Name;
			TitleVisible = true;
			MinButtonLeftCaptionPadding = 46;

			// The contact's picture
			contactPicture = new ProfilePicture(this, Contact.PicSquare);
			// MaxSize 50 is also read by IMWindow_Resize to place the input box to the right of
			// the user's picture.
			contactPicture.MaxSize = 50;
			contactPicture.Frame50x50 = true;
			contactPicture.Y = 5;
			contactPicture.Click += contactPicture_Click;

			// The user's picture
			profilePicture = new ProfilePicture(this, client.User.PicSquare);
			profilePicture.MaxSize = 50;
			profilePicture.Frame50x50 = true;
			profilePicture.Frame = false;
			// This X of 5 is reused by IMWindow_Resize as the bottom margin of the user's picture
			// and as the X of the contact's picture.
			profilePicture.X = 5;
			profilePicture.VerticalAlignment = ProfilePicture.EVerticalAlignment.Bottom;
			profilePicture.Click += profilePicture_Click;

			// Seperators
			sep1 = new Seperator(this,10);
			sep2 = new Seperator(this,10);

			// Contact name
			nameLabel = new TextBlock(this, Rectangle.Empty, Contact.Name, new Font(Font.FontFamily, 10.5f), Color.White);
			// Status
			statusLabel = new TextBlock(this, Rectangle.Empty, Contact.StatusMessage, new Font(Font.FontFamily, 9f), Color.FromArgb(200, 255, 255, 255));
			// A single line with an ellipsis keeps a long status from running into the history
			// area below the header.
			statusLabel.TextFormat = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;

			// Text input
			txtInput.BorderStyle = BorderStyle.None;
			// Top 60 matches the 60-pixel header strip drawn in OnPaint; IMWindow_Resize sets it
			// again and uses 48 when pictures are hidden.
			txtHistory.Top = 60;
			txtHistory.Left = 5;
			// Text history
			txtHistory.BorderStyle = BorderStyle.None;
			// ParseBold, ParseUnderline and ParseEmoticons clear ReadOnly while they edit and set
			// it again in their finally blocks.
			txtHistory.ReadOnly = true;

			// Typing animation
			typingAnimation = new Animation(this, Resources.typing, 6, 2);

			// Clear conversation button
			ClearConversationButton = new ImageButton(Resources.clearConversation, this);
			// The Ctrl+Q shortcut named in the tooltip is handled in txtInput_KeyDown.
			ClearConversationButton.ToolTipText = "Clear conversation (Ctrl+Q)";
			ClearConversationButton.Width = 20;
			ClearConversationButton.Height = 18;
			ClearConversationButton.HideWhenNoMouseOver = true;
			ClearConversationButton.Click += ClearConversationButton_Click;

			// Bold button
			BoldButton = new ImageButton(Resources.bold, this);
			BoldButton.ToolTipText = "Insert bold text (Ctrl+B)";
			BoldButton.Width = 18;
			BoldButton.Height = 18;
			BoldButton.HideWhenNoMouseOver = true;
			BoldButton.Click += BoldButton_Click;

			// Underline button
			UnderlineButton = new ImageButton(Resources.underline, this);
			UnderlineButton.ToolTipText = "Insert underline text (Ctrl+U)";
			UnderlineButton.Width = 18;
			UnderlineButton.Height = 18;
			UnderlineButton.HideWhenNoMouseOver = true;
			UnderlineButton.ImageYOffet = 1;
			UnderlineButton.Click += UnderlineButton_Click;

			// Command button
			CommandButton = new ImageButton(Resources.keyboard, this);
			CommandButton.ToolTipText = "Insert a text command";
			CommandButton.Width = 22;
			CommandButton.Height = 18;
			CommandButton.HideWhenNoMouseOver = true;
			CommandButton.Click += CommandButton_Click;

			// Emoticote button
			EmoticonButton = new ImageButton(Resources.emoticon, this);
			EmoticonButton.ToolTipText = "Insert an emoticon";
			EmoticonButton.Width = 18;
			EmoticonButton.Height = 18;
			EmoticonButton.HideWhenNoMouseOver = true;
			EmoticonButton.Click += EmoticonButton_Click;

			// Save conversation button
			SaveConversationButton = new ImageButton(Resources.bullet_disk, this);
			SaveConversationButton.ToolTipText = "Save conversation (Ctrl+S)";
			SaveConversationButton.Width = 18;
			SaveConversationButton.Height = 18;
			SaveConversationButton.HideWhenNoMouseOver = true;
			SaveConversationButton.Click += saveConversationButton_Click;

			// The leftmost toolbar button; IMWindow_Paint raises the top edge of the input outline
			// from its X to wrap around the toolbar.
			_lastIMToolbarControl = SaveConversationButton;

			// Event label
			eventLabel = new TextBlock(this, new Rectangle(0, 0, 0, 0), null, this.Font, Color.DarkGray);

			// Status label
			invisibleMessageLabel = new TextBlock(this, new Rectangle(0, 0, 0, 0), "You must be online to send messages", this.Font, Color.DarkGray);

			// Going online label
			invisibleClickLabel = new TextBlock(this, new Rectangle(0, 0, 0, 0), "Go online", new Font(this.Font, FontStyle.Underline), Color.FromArgb(255, 146, 198, 106));
			// Setting the status raises User_PropertyChanged, which calls _onUserStatusChange and
			// shows the input box again.
			invisibleClickLabel.Click += invisibleClickLabel_Click;
			invisibleClickLabel.Cursor = Cursors.Hand;

			// Known emoticons
			AddEmoticon(":)", Resources.smile);
			// Each key added here has a matching case in InsertEmoticon, so a picked emoticon is
			// drawn as an image when AllowEmoticons is on; the order fixes the menu layout, four
			// per column.
			AddEmoticon(":D", Resources.grin);
			AddEmoticon(";)", Resources.wink);
			AddEmoticon(":O", Resources.gasp);
			AddEmoticon(":P", Resources.tongue);
			AddEmoticon("^_^", Resources.kiki);
			AddEmoticon(":-*", Resources.kiss);
			AddEmoticon("8-|", Resources.sunglasses);
			AddEmoticon("B)", Resources.glasses);
			AddEmoticon("o.O", Resources.confused);
			AddEmoticon(":3", Resources.curlylips);
			AddEmoticon(":v", Resources.pacman);
			AddEmoticon(">:O", Resources.upset);
			AddEmoticon(">:(", Resources.grumpy);
			AddEmoticon(":/", Resources.unsure);
			AddEmoticon(":(", Resources.frown);
			AddEmoticon(":'(", Resources.cry);
			AddEmoticon("-_-", Resources.squint);
			AddEmoticon("<3", Resources.heart);
			AddEmoticon("O:)", Resources.angel);
			AddEmoticon("3:)", Resources.devil);
			AddEmoticon("(^^^)", Resources.shark);
			AddEmoticon(":|]", Resources.robot);
			AddEmoticon("<(\")", Resources.penguin);

			// Commands is shared by every window, so Commands_CommandRaised checks the sender;
			// FormClosed removes both handlers again.
			Commands.CommandRaised += Commands_CommandRaised;
			Commands.CommandListChanged += Commands_CommandListChanged;
			// Fills the command menu once now; Commands_CommandListChanged refills it whenever the
			// registered commands change.
			_buildCommandMenu();

			InnerFrame = false;
			IconImage = null;
			TitleVisible = false;

			this.Resize += IMWindow_Resize;
			// Called once by hand so the controls are placed for the starting size before the
			// first Resize event.
			IMWindow_Resize(this, new EventArgs());

			// The window's handle, then the history box's, are made now: a history reply (it comes
			// on a worker thread) then reaches this window's thread through InvokeRequired, and Mono
			// keeps the formatting of messages added while the window is still hidden.
			CreateHandle();
			IntPtr historyHandle = txtHistory.Handle;

			// Request the message history
			if (Settings.Values.MessageHistory)
			{
				// The reply arrives through Messages_MessageHistoryReceived, which merges it ahead
				// of any live messages already shown.
				Client.Messages.GetMessageHistoryAsync(Contact);
			}

			// Focus the history to allow the arrow keys to work
			txtHistory.ActivateResizing();

			this.MouseMove += IMWindow_MouseMove;
			this.MouseDown += IMWindow_MouseDown;

			// Applies the user's current status right away, so an Invisible user first sees the
			// go-online prompt in place of the input box.
			_onUserStatusChange();

			// Draw the nice dark background, successfully over ridden by now.
			this.OverrideDrawColor = true;
			// The 25,25,25 background replaces the one set in InitializeComponent, and
			// OverrideDrawColor is set first.
			this.BackColor = Color.FromArgb(25, 25, 25);
		}

		void IMWindow_LostFocus(object sender, EventArgs e)
		{
			IMWindow_Deactivate(sender, e);
		}

		void IMWindow_GotFocus(object sender, EventArgs e)
		{
			IMWindow_Activated(sender, e);
		}

		/// <summary>
		/// A window that opens for an incoming message is shown without taking activation, so
		/// IsForeground stays false and the message starts the flashing and alerts.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The user's picture opens the same context menu as the contact's picture, at the click
		/// point in screen coordinates.
		/// </summary>
		void profilePicture_Click(MouseEventArgs e)
		{
			contextMenuStrip1.Show(PointToScreen(e.Location));
		}

		void Commands_CommandListChanged()
		{
			_buildCommandMenu();
		}

		/// <summary>
		/// Clears the four category submenus and refills them from Commands.RegisteredCommands in
		/// list order; a command whose category is none of the four gets no menu item.
		/// </summary>
		private void _buildCommandMenu()
		{
			statusToolStripMenuItem.DropDownItems.Clear();
			generalToolStripMenuItem.DropDownItems.Clear();
			conversationToolStripMenuItem.DropDownItems.Clear();
			notificationsToolStripMenuItem.DropDownItems.Clear();

			foreach (Command c in Commands.RegisteredCommands)
			{
				switch (c.Category)
				{
					case CommandCategories.General:
						_addCommandMenuItem(generalToolStripMenuItem, c);
						break;
					case CommandCategories.Conversation:
						_addCommandMenuItem(conversationToolStripMenuItem, c);
						break;
					case CommandCategories.Status:
						_addCommandMenuItem(statusToolStripMenuItem, c);
						break;
					case CommandCategories.Notifications:
						_addCommandMenuItem(notificationsToolStripMenuItem, c);
						break;
				}
			}
		}

		/// <summary>
		/// The item shows the command with a leading slash, and its Tag holds the Command so
		/// newItem_Click can recover it without a lookup.
		/// </summary>
		private void _addCommandMenuItem(ToolStripMenuItem mainToolStripMenuItem, Command item)
		{
			ToolStripMenuItem newItem = new ToolStripMenuItem();
			newItem.Click += newItem_Click;
			newItem.Tag = item;
			newItem.ToolTipText = item.Description;
			newItem.Text = "/" + item.CommandText;
			mainToolStripMenuItem.DropDownItems.Add(newItem);
		}

		void newItem_Click(object sender, EventArgs e)
		{
			InsertCommand((Command) ((ToolStripMenuItem) sender).Tag);
		}

		/// <summary>
		/// Every window receives every raised command, so this one acts only when it raised the
		/// command itself, from the Enter handling in txtInput_KeyDown; only close, clear and
		/// profile are handled here.
		/// </summary>
		void Commands_CommandRaised(object sender, Command c, string param)
		{
			if (sender != this)
			{
				return;
			}

			switch (c.CommandText)
			{
				case "close":
					this.Close();
					break;
				case "clear":
					_clearConversation();
					break;
				case "profile":
					// Process.Start with a URL opens the profile page in the default browser.
					Process.Start("http://www.facebook.com/profile.php?id=" + Contact.ID);
					break;
			}
		}

		void CommandButton_Click(MouseEventArgs e)
		{
			// Opens the menu just below the button; commandMenuStrip_Opening and
			// commandMenuStrip_Closed keep the button drawn as pressed while it is open.
			commandMenuStrip.Show(this, new Point(CommandButton.X, CommandButton.Y + CommandButton.Height));
		}

		void ClearConversationButton_Click(MouseEventArgs e)
		{
			_clearConversation();
		}

		/// <summary>
		/// Does nothing after close, when Client and Contact are null, and nothing when the history
		/// is already empty, so no clear request goes to the server for an empty conversation.
		/// </summary>
		private void _clearConversation()
		{
			if (Contact == null || Client == null)
			{
				return;
			}

			if (txtHistory.TextLength == 0)
			{
				return;
			}

			// Erase the history
			txtHistory.Clear();
			// Clear with the server
			Client.Messages.ClearConversationAsync(Contact);
		}

		void invisibleClickLabel_Click(MouseEventArgs e)
		{
			Client.User.Status = UserStatus.Online;
			txtInput.Focus();
		}

		/// <summary>
		/// Hit-tests the contact picture's rectangle on the form so a click there opens the contact
		/// menu at the pointer.
		/// </summary>
		void IMWindow_MouseDown(object sender, MouseEventArgs e)
		{
			if (IsInContactPictureArea(e.Location))
			{
				contextMenuStrip1.Show(PointToScreen(e.Location));
			}
		}

		/// <summary>
		/// Reports the pointer being over the contact picture to DiscoveryControl, and reports null
		/// when it leaves.
		/// </summary>
		void IMWindow_MouseMove(object sender, MouseEventArgs e)
		{
			if (IsInContactPictureArea(e.Location))
			{
				DiscoveryControl.SetGlobalMouseIn(contactPicture);
			}
			else
			{
				DiscoveryControl.SetGlobalMouseIn(null);
			}
		}

		/// <summary>
		/// Half-open rectangle test: with X 5 and Width 50 the columns 5 through 54 count as inside
		/// and 55 does not.
		/// </summary>
		private bool IsInContactPictureArea(Point point)
		{
			return point.X >= contactPicture.X && point.Y >= contactPicture.Y && point.X < contactPicture.X + contactPicture.Width && point.Y < contactPicture.Y + contactPicture.Height;
		}

		void contactPicture_Click(MouseEventArgs e)
		{
			contextMenuStrip1.Show(PointToScreen(e.Location));
		}

		#region Client property
		/// <summary>
		/// Private so that only the constructor and FormClosed change it. The setter returns early
		/// on the same value so no handler is added twice; otherwise it removes all seven handlers
		/// from the old client and adds them to the new one, and setting null detaches the window
		/// completely.
		/// </summary>
		private FacebookClient Client
		{
			get { return _client; }
			set
			{
				if (_client == value)
				{
					return;
				}

				if (_client != null)
				{
					Client.Messages.MessageReceived -= Messages_MessageReceived;
					Client.Messages.MessageFailed -= Messages_MessageFailed;
					Client.Messages.TypingMessage -= Messages_TypingMessage;
					Client.Messages.MessageSent -= Messages_MessageSent;
					Client.Contacts.StatusChange -= Contacts_StatusChange;
					Client.Messages.MessageHistoryReceived -= Messages_MessageHistoryReceived;
					Client.User.PropertyChanged -= User_PropertyChanged;
				}

				_client = value;

				if (_client != null)
				{
					Client.Messages.MessageReceived += Messages_MessageReceived;
					Client.Messages.MessageFailed += Messages_MessageFailed;
					Client.Messages.TypingMessage += Messages_TypingMessage;
					Client.Messages.MessageSent += Messages_MessageSent;
					Client.Contacts.StatusChange += Contacts_StatusChange;
					Client.Messages.MessageHistoryReceived += Messages_MessageHistoryReceived;
					Client.User.PropertyChanged += User_PropertyChanged;
				}
			}
		}

		/// <summary>
		/// Only Status changes matter; the call is re-posted to the window's thread before the
		/// controls are shown or hidden.
		/// </summary>
		void User_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Status")
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new PropertyChangedEventHandler(User_PropertyChanged), new object[] { sender, e });
				return;
			}

			_onUserStatusChange();
		}

		/// <summary>
		/// Invisible hides the input box, the format and emoticon buttons and the event label, and
		/// shows the must-be-online text with its go-online link; any other status reverses this.
		/// Invalidate is needed because IMWindow_Paint draws the input outline only while txtInput
		/// is visible.
		/// </summary>
		private void _onUserStatusChange()
		{
			if (Client == null)
			{
				return;
			}

			switch (Client.User.Status)
			{
				case UserStatus.Invisible:
					this.txtInput.Visible = false;
					this.UnderlineButton.Visible = false;
					this.BoldButton.Visible = false;
					this.EmoticonButton.Visible = false;
					this.eventLabel.Visible = false;
					this.invisibleMessageLabel.Visible = true;
					this.invisibleClickLabel.Visible = true;
					this.Invalidate();
					break;
				default:
					txtInput.Visible = true;
					this.UnderlineButton.Visible = true;
					this.BoldButton.Visible = true;
					this.EmoticonButton.Visible = true;
					this.eventLabel.Visible = true;
					this.invisibleMessageLabel.Visible = false;
					this.invisibleClickLabel.Visible = false;
					this.Invalidate();
					break;
			}
		}

		#region *** Client events
		/// <summary>
		/// The first three checks run on the raising thread. Only the first reply that still has
		/// entries after trimming is merged; after that AlreadyAddedHistory makes every later reply
		/// a no-op.
		/// </summary>
		private void Messages_MessageHistoryReceived(Contact contact, List<HistoryMessage> messages, Facebook.MessageEventArgs e)
		{
			// Firstly, if we've already done this, skip over it
			if (AlreadyAddedHistory)
			{
				return;
			}
			// Determine in this window is meant for this contact
			if (Contact != contact)
			{
				return;
			}
			// Return if messages don't exist
			if (messages.Count == 0)
			{
				return;
			}
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MessageHistoryReceivedHandler(Messages_MessageHistoryReceived), new object[] { contact, messages, e });
				return;
			}

			// Drops one entry from the end of the list for each live message received so far,
			// using up ReceivedMessageCount: 10 entries with 2 live messages leave 8 entries and a
			// count of 0.
			while ((ReceivedMessageCount > 0) && (messages.Count > 0))
			{
				messages.RemoveAt(messages.Count - 1);
				ReceivedMessageCount--;
			}

			// When trimming removes every entry the live text is left as it is and
			// AlreadyAddedHistory stays false, so a later reply can still be merged.
			if (messages.Count == 0)
			{
				return;
			}

			// The live text is saved as RTF and re-appended after the history, so history always
			// precedes the messages received while it was loading. It is re-appended, after a
			// newline separator, only when there was live text.
			txtHistory.SelectAll();
			string existingRTF = txtHistory.SelectedRtf;
			bool reappend = (txtHistory.SelectedText.Length > 0);

			// The box is cleared and rebuilt inside BeginUpdate and EndUpdate, with the history
			// first and the saved live text after it.
			txtHistory.BeginUpdate();
			txtHistory.Clear();
			txtHistory.FirstLine = true;

			foreach (HistoryMessage historyMessage in messages)
			{
				// AddHistoryMessage uses the LastHistory fields, so grouping in the history does
				// not change the live LastWasSent and LastWasReceived flags.
				AddHistoryMessage(historyMessage);
			}

			if (reappend)
			{
				// The newline separates the history from the live text; the caret is then moved to
				// the end so the saved RTF is inserted there and replaces nothing.
				txtHistory.AppendText("\n");
				txtHistory.Select(txtHistory.TextLength, 0);
				txtHistory.SelectedRtf = existingRTF;
				// Mono's RTF ends in a paragraph mark; the live text itself never ends in one.
				if (txtHistory.Text.EndsWith("\n"))
				{
					txtHistory.Select(txtHistory.TextLength - 1, 1);
					txtHistory.SelectedText = string.Empty;
				}
			}

			txtHistory.EndUpdate();

			txtHistory.Invalidate(true);

			// Scroll textarea to bottom
			txtHistory.ScrollToBottom(txtInput);
			// Set only after a merge that added entries.
			AlreadyAddedHistory = true;
		}

		/// <summary>
		/// Only four changes produce text: offline to online or idle is a log-in, online or idle to
		/// offline is a log-out, online to idle and idle to online are reported as such. Any other
		/// change leaves the label text unchanged but still repaints.
		/// </summary>
		private void Contacts_StatusChange(Contact contact)
		{
			if (Contact != contact)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new ContactHandler.StatusChangeEventHandler(Contacts_StatusChange), new object[] { contact });
				return;
			}

			// The label text changes only between Freeze and UnFreeze.
			eventLabel.Freeze();

			if (((contact.Status == ContactStatus.Online) || (contact.Status == ContactStatus.Idle)) && (contact.PreviousStatus == ContactStatus.Offline))
			{
				eventLabel.Text = String.Format("{0} has logged in ({1})", contact.Name, DateTime.Now.ToShortTimeString());
			}

			if ((contact.Status == ContactStatus.Offline) && ((contact.PreviousStatus == ContactStatus.Online) || (contact.PreviousStatus == ContactStatus.Idle)))
			{
				eventLabel.Text = String.Format("{0} has logged out ({1})", contact.Name, DateTime.Now.ToShortTimeString());
			}

			if ((contact.Status == ContactStatus.Idle) && (contact.PreviousStatus == ContactStatus.Online))
			{
				eventLabel.Text = String.Format("{0} is now idle ({1})", contact.Name, DateTime.Now.ToShortTimeString());
			}

			if ((contact.Status == ContactStatus.Online) && (contact.PreviousStatus == ContactStatus.Idle))
			{
				eventLabel.Text = String.Format("{0} is no longer idle ({1})", contact.Name, DateTime.Now.ToShortTimeString());
			}

			eventLabel.UnFreeze();

			this.Invalidate();
		}

		/// <summary>
		/// Handles the client's report of a message sent to this contact. An idle user is set back
		/// to Online. A message whose ID is already in SentMessageList, recorded when the user
		/// pressed Enter here, is not added again, while one with an unknown ID is shown as a sent
		/// message.
		/// </summary>
		private void Messages_MessageSent(FacebookChatMessage message, Facebook.MessageEventArgs e)
		{
			if (message == null)
			{
				return;
			}
			if (message.To != Contact.ID)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Facebook.MessageEventHandler(Messages_MessageSent), new object[] { message, e });
				return;
			}

			if (Client != null)
			{
				if (Client.User.Status == UserStatus.Idle)
				{
					Client.User.Status = UserStatus.Online;
				}
			}

			if (!SentMessageList.ContainsKey(message.ID))
			{
				AddSentMessage(message);
			}

			// Counted for every report to this contact, including messages already shown.
			_contactCacheData.MessagesSent++;
		}

		/// <summary>
		/// Shows or hides the typing animation for this contact; IMWindow_Paint moves the event
		/// label right while the animation is visible.
		/// </summary>
		private void Messages_TypingMessage(Contact contact, bool typing)
		{
			if (Contact != contact)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new TypingMessageEventHandler(Messages_TypingMessage), new object[] { contact, typing });
				return;
			}

			typingAnimation.Visible = typing;
		}

		/// <summary>
		/// Writes a red bold notice, naming the contact as offline when that is the reason,
		/// followed by the failed text in black. Both live flags are cleared so the next message
		/// starts with a header, and a hidden window is shown. Any exception while writing is
		/// swallowed.
		/// </summary>
		private void Messages_MessageFailed(FacebookChatMessage message, Facebook.MessageEventArgs e)
		{
			if (message == null)
			{
				throw new NullReferenceException();
			}
			if (message.To != Contact.ID)
			{
				return;
			}
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Facebook.MessageEventHandler(Messages_MessageFailed), new object[] { message, e });
				return;
			}

			try
			{
				// Add the message
				Color col = Color.FromArgb(255, 255, 0, 0);
				string text = "The following message failed to send:";

				switch (e.FailedReason)
				{
					case EMessageFailedReason.ContactOffline:
						text = "The following message failed to send (contact offline):";
						break;
				}

				txtHistory.AppendLine(text, col, new Font(Font.Name, 10f, FontStyle.Bold), 0);
				AddMessageText(message.Text, Color.Black);

				LastWasReceived = false;
				LastWasSent = false;

				if (!Visible)
				{
					Visible = true;
				}
			}
			catch { }			

		}

		#endregion

		/// <summary>
		/// Internal so the window can also be fed a message directly. The checks run on the raising
		/// thread and the rest on the window's thread after re-posting.
		/// </summary>
		internal void Messages_MessageReceived(FacebookChatMessage message, Facebook.MessageEventArgs e)
		{
			if (message == null || typingAnimation == null)
			{
				return;
			}
			if (!(message.From == Contact.ID))
			{
				return;
			}
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Facebook.MessageEventHandler(Messages_MessageReceived), new object[] { message, e });
				return;
			}

			// Counted before the history reply arrives; Messages_MessageHistoryReceived trims one
			// history entry for each of these.
			ReceivedMessageCount++;

			AddReceivedMessage(message);

			if (typingAnimation.Visible)
			{
				typingAnimation.Visible = false;
			}

			this.eventLabel.Text = String.Format("Last message received at {0} on {1}", DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString());

			// In the foreground the message is acknowledged right away. In the background
			// WaitingMessages defers that to IMWindow_Activated, and the sound, alert and flashing
			// run as the settings allow.
			if (IsForeground)
			{
				if (Client != null)
				{
					Client.Messages.AcknowledgeAsync(Contact);
				}
			}
			else
			{
				WaitingMessages = true;

				if (Settings.Values.MessageSound)
				{
					PlayMessageWav();
				}
				if (Settings.Values.MessageAlert)
				{
					DiscoveryAlert.Show(contactList, Contact, "Said \"" + message.Text + "\"", false);
				}

				tmrFlash.Start();
				// The tick is called once by hand so the first flash shows at once, not a second
				// later.
				tmrFlash_Tick(null, null);
			}

			_contactCacheData.MessagesReceived++;

		}

		private void settingsButton_Click(MouseEventArgs e)
		{
			WindowManager.ShowSettings();
		}

		/// <summary>
		/// The saved format follows the chosen name: a name ending in rtf is written as rich text
		/// and any other as Unicode plain text, whichever filter was picked.
		/// </summary>
		private void saveConversationButton_Click(MouseEventArgs e)
		{
			Stream myStream;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			saveFileDialog1.Filter = "Rich text file (*.rtf)|*.rtf|Plain text file (*.txt)|*.txt";

			if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				if ((myStream = saveFileDialog1.OpenFile()) != null)
				{
					txtHistory.SaveFile(myStream, saveFileDialog1.FileName.EndsWith("rtf") ? RichTextBoxStreamType.RichText : RichTextBoxStreamType.UnicodePlainText);
					myStream.Close();
				}
			}
		}

		/// <summary>
		/// Wraps the selection or caret in underscores, which ParseUnderline turns into underlining
		/// when the message is displayed.
		/// </summary>
		private void UnderlineButton_Click(MouseEventArgs e)
		{
			InsertKey("_");
		}

		/// <summary>
		/// Wraps the selection or caret in asterisks, which ParseBold turns into bold when the
		/// message is displayed.
		/// </summary>
		private void BoldButton_Click(MouseEventArgs e)
		{
			InsertKey("*");
		}

		private void EmoticonButton_Click(MouseEventArgs e)
		{
			// The button is forced to look pressed while the emoticon menu is shown and released
			// once Show returns.
			EmoticonButton.ForceConstantButtonState(Forms.Button.State.Pressed);
			emoticonsMenu.Show(this, new Point(EmoticonButton.X, EmoticonButton.Y + EmoticonButton.Height));
			EmoticonButton.StopForceConstantButtonState();
		}

		/// <summary>
		/// The auto-save path is &lt;log dir&gt;\&lt;email&gt;\&lt;Month yyyy&gt;\&lt;name&gt; d Month
		/// h.mm tt.rtf, e.g. "Jane Doe 14 March 3.05 PM.rtf". Any failure is swallowed so closing the
		/// window is never blocked.
		/// </summary>
		private void IMWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (Settings.Values.AutomaticMessageSave)
			{
				try
				{
					string path = Settings.Values.MessageLogDirectory;

					// Logs are grouped per account email and then per month folder, such as "March
					// 2024", created when missing.
					path += "\\" + Client.User.Email + "\\" + DateTime.Now.ToString("MMMM yyyy");

					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}

					// The contact's name passes through ToFileName so characters that are not
					// allowed in file names cannot break the path.
					path = path + "\\" + ToFileName(Contact.Name) + ConversationStarted.ToString(" d MMMM h.mm tt") + ".rtf";

					txtHistory.SaveFile(path, RichTextBoxStreamType.RichText);
				}
				catch { }
			}

			// CloseWindowAsync still needs Client and Contact, so it runs before both are set to
			// null; nulling them removes the client and contact handlers through their setters.
			tmrFlash.Stop();
			Client.Messages.CloseWindowAsync(Contact);

			Commands.CommandRaised -= Commands_CommandRaised;
			Commands.CommandListChanged -= Commands_CommandListChanged;
			Client = null;
			Contact = null;
		}

		/// <summary>
		/// Replaces each character that Path.GetInvalidFileNameChars lists with an underscore, so
		/// "A/B" becomes "A_B"; a null or empty name is returned unchanged.
		/// </summary>
		private static string ToFileName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}

			char[] invalid = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalid, chars[i]) >= 0)
				{
					chars[i] = '_';
				}
			}
			return new string(chars);
		}
		#endregion

		/// <summary>
		/// Lays out every control from the client size. For a 537 by 418 client area with pictures
		/// shown: input at left 5+50+18=73, top 418-39-12=367 and width 537-73-9=455; history
		/// height 418-60-39-44=275, so its bottom is at 335 and the toolbar row at 342.
		/// </summary>
		public void IMWindow_Resize(object sender, EventArgs e)
		{
			txtInput.Height = 39;

			if (Settings.Values.IMWindowDisplayPics)
			{
				txtHistory.Top = 60;
				// Pictures shown leaves room for the user's 50-pixel picture; hidden, the input
				// starts at 5+18=23.
				txtInput.Left = profilePicture.X + profilePicture.MaxSize + 18;
			}
			else
			{
				txtHistory.Top = 48;
				txtInput.Left = profilePicture.X + 18;
			}

			txtInput.Top = ClientRectangle.Height - txtInput.Height - 12;
			txtInput.Width = ClientRectangle.Width - txtInput.Left - 9;

			txtHistory.Width = ClientRectangle.Width - txtHistory.Left - 2;
			txtHistory.Height = ClientRectangle.Height - txtHistory.Top - txtInput.Height - 44;
			txtHistory.ScrollToBottom(txtInput);

			// The user's picture is bottom-aligned with a margin equal to its X: 418-50-5=363 for
			// the example size.
			profilePicture.Y = ClientRectangle.Height - profilePicture.MaxSize - profilePicture.X;
			contactPicture.X = profilePicture.X;

			EmoticonButton.Y = txtHistory.Bottom + 7;
			// The toolbar is laid out right to left from the emoticon button, each control placed
			// from the X of the one to its right: emoticon at 537-18-12=507, command at
			// 507-22-3=482, then the separator, bold, underline, separator, clear and save.
			EmoticonButton.X = ClientRectangle.Width - EmoticonButton.Width - 12;

			CommandButton.Y = EmoticonButton.Y;
			CommandButton.X = EmoticonButton.X - CommandButton.Width - 3;

			sep1.Y = EmoticonButton.Y + 3;
			sep1.X = CommandButton.X - sep1.Width - 3;

			BoldButton.Y = EmoticonButton.Y;
			BoldButton.X = sep1.X - BoldButton.Width - 1;

			UnderlineButton.Y = EmoticonButton.Y;
			UnderlineButton.X = BoldButton.X - UnderlineButton.Width - 1;

			sep2.Y = sep1.Y;
			sep2.X = UnderlineButton.X - sep2.Width - 3;

			ClearConversationButton.Y = EmoticonButton.Y;
			ClearConversationButton.X = sep2.X - ClearConversationButton.Width - 3;

			SaveConversationButton.Y = EmoticonButton.Y;
			SaveConversationButton.X = ClearConversationButton.X - SaveConversationButton.Width - 1;

			// The event label sits 24 pixels above the input box; IMWindow_Paint sets its X and
			// width, which depend on the typing animation.
			eventLabel.Y = txtInput.Top - 24;
			eventLabel.Height = 20;

			if (Settings.Values.IMWindowDisplayPics)
			{
				nameLabel.X = 72;
			}
			else
			{
				nameLabel.X = 20;
			}

			nameLabel.Y = 4;
			// Measured from the form's Width, not the client width, leaving 100 pixels on the
			// right of the name.
			nameLabel.Width = Width - nameLabel.X - 100;
			nameLabel.Height = 20;

			statusLabel.X = nameLabel.X;
			statusLabel.Y = 26;
			statusLabel.Width = Width - nameLabel.X - 5;
			statusLabel.Height = 20;

			// The go-online prompt takes the input box's place while the user is Invisible, with
			// its link 4 pixels below the message.
			invisibleMessageLabel.X = txtInput.Left - 5;
			invisibleMessageLabel.Width = Width - invisibleMessageLabel.X - 10;
			invisibleMessageLabel.Height = 20;
			invisibleMessageLabel.Y = txtInput.Top;

			invisibleClickLabel.X = invisibleMessageLabel.X;
			invisibleClickLabel.Height = 20;
			invisibleClickLabel.Y = invisibleMessageLabel.Y + invisibleMessageLabel.Height + 4;
		}

		/// <summary>
		/// The header image is drawn across the top 60 pixels before base.OnPaint raises Paint, so
		/// IMWindow_Paint draws over it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawImage(Resources.bgtest, 0, 0, Width, 60);
			base.OnPaint(e);
		}

		/// <summary>
		/// Also does layout each paint: it sizes the go-online link to its measured text plus 20,
		/// applies the show-pictures setting to both pictures, and places the event label to the
		/// right of the typing animation when that is visible.
		/// </summary>
		void IMWindow_Paint(object sender, PaintEventArgs e)
		{
			invisibleClickLabel.Width = invisibleClickLabel.Measure(e.Graphics).Width + 20;
			contactPicture.Visible = Settings.Values.IMWindowDisplayPics;
			profilePicture.Visible = Settings.Values.IMWindowDisplayPics;

			if (typingAnimation == null)
			{
				return;
			}

			if (typingAnimation.Visible)
			{
				typingAnimation.Y = eventLabel.Y;
				typingAnimation.X = txtInput.Left - 4;
				eventLabel.X = txtInput.Left + 14;
				eventLabel.Width = this.ClientRectangle.Width - eventLabel.X - 155;
			}
			else
			{
				eventLabel.X = txtInput.Left - 4;
				eventLabel.Width = this.ClientRectangle.Width - eventLabel.X - 155;
			}

			Graphics g = e.Graphics;

			// White content area below the header, starting at 60 with pictures and 48 without,
			// the same tops IMWindow_Resize gives the history box.
			g.FillRectangle(Brushes.White, new Rectangle(1, Settings.Values.IMWindowDisplayPics ? 60 : 48, ClientRectangle.Width - 3, Height - (Settings.Values.IMWindowDisplayPics ? 61 : 49)));

			// Draw the bar, colourising it for the status appropriately
			Color barCol = Color.LightGray;
			// The status square is green for Online, blue-grey for Idle and light grey for any
			// other status.
			switch (_contact.Status)
			{
				case ContactStatus.Online:
					barCol = Color.FromArgb(255, 132, 202, 90);
					break;
				case ContactStatus.Idle:
					barCol = Color.FromArgb(255, 134, 152, 187);
					break;
			}
			using (SolidBrush barBrush = new SolidBrush(barCol))
			{
				// A 6 by 6 square just left of the name label, which starts at 72 with pictures
				// and 20 without.
				g.FillRectangle(barBrush, Settings.Values.IMWindowDisplayPics ? 62 : 10, 11, 6, 6);
			}

			// Drawing the wonderful rounded corners and text entry box
			if (txtInput.Visible)
			{
				// Draw the bottom left curve
				Rectangle imgRect = new Rectangle(0, 19, 16, 10);
				// The outline around the input box is built from slices of the speechbubble image:
				// each DrawImage copies the source rectangle imgRect into screenRect, stretching
				// it to fit.
				Rectangle screenRect = new Rectangle(txtInput.Left - 14, txtInput.Bottom - 3, 16, 10);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				// Draw the left side outine of the txtInput
				imgRect = new Rectangle(0, 5, 18, 15);
				screenRect = new Rectangle(txtInput.Left - 14, txtInput.Top + 2, 18, txtInput.Height - 5);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				// Draw the top left curve
				imgRect = new Rectangle(0, 0, 20, 6);
				screenRect = new Rectangle(txtInput.Left - 14, txtInput.Top - 4, 20, 6);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				// Draw the top right curve to the emoticon button
				imgRect = new Rectangle(20, 0, 14, 4);
				// The top edge runs from just right of the top-left corner to 18 pixels short of
				// the leftmost toolbar button; the next piece is placed at its right end, 5 pixels
				// higher, so the outline steps up around the toolbar.
				screenRect = new Rectangle(txtInput.Left + 6, txtInput.Top - 4, _lastIMToolbarControl.X - txtInput.Left - 18, 4);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);
				imgRect = new Rectangle(31, 23, 7, 6);
				screenRect = new Rectangle(screenRect.Left + screenRect.Width, screenRect.Top - 5, 7, 6);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				// Curve the corners of the emoticon button
				imgRect = new Rectangle(0, 5, 18, 15);
				// From here each piece is placed from the previous screenRect, so changing one
				// piece's size moves every piece after it.
				screenRect = new Rectangle(screenRect.Left - 7, screenRect.Top - 14, 18, 14);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(0, 0, 20, 6);
				screenRect = new Rectangle(screenRect.Left, screenRect.Top - 6, 20, 6);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(20, 0, 14, 4);
				// The raised top edge runs above the toolbar to the right side of the window,
				// where a corner and a right side stretched down txtInput.Height+24 close the
				// outline.
				screenRect = new Rectangle(screenRect.Left + 20, screenRect.Top, ClientRectangle.Width - _lastIMToolbarControl.X - 14, 4);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(31, 0, 7, 6);
				screenRect = new Rectangle(screenRect.Right, screenRect.Top, 7, 6);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(31, 4, 7, 20);
				screenRect = new Rectangle(screenRect.Right - 7, screenRect.Bottom, 7, txtInput.Height + 24);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(31, 23, 7, 6);
				screenRect = new Rectangle(txtInput.Right - 4, txtInput.Bottom + 1, 7, 6);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);

				imgRect = new Rectangle(14, 22, 20, 7);
				// Bottom edge along the input box, joined to the bottom-left curve drawn first.
				screenRect = new Rectangle(txtInput.Left + 2, txtInput.Bottom, txtInput.Width - 6, 7);
				g.DrawImage(Resources.speechbubble, screenRect, imgRect, GraphicsUnit.Pixel);
			}

		}

		/// <summary>
		/// Designer-built controls. The sizes and positions set here are replaced by
		/// IMWindow_Resize. MaxLength caps a message at 225 characters; both timers tick every
		/// second, tmrUserTyping counting idle seconds for the typing notice and tmrFlash toggling
		/// the flash.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IMWindow));
			this.txtInput = new System.Windows.Forms.TextBox();
			this.tmrUserTyping = new System.Windows.Forms.Timer(this.components);
			this.tmrFlash = new System.Windows.Forms.Timer(this.components);
			this.txtHistory = new FacebookDiscovery.Forms.DiscoveryRichText();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.viewProfileMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.saveConversationMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.showProfilePicturesMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.commandMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.generalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.conversationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notificationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.commandMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtInput
			// 
			this.txtInput.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtInput.Location = new System.Drawing.Point(200, 282);
			this.txtInput.Margin = new System.Windows.Forms.Padding(0);
			this.txtInput.MaxLength = 225;
			this.txtInput.Multiline = true;
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(186, 72);
			this.txtInput.TabIndex = 0;
			this.txtInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtInput_KeyDown);
			this.txtInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInput_KeyPress);
			this.txtInput.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtInput_KeyUp);
			// 
			// tmrUserTyping
			// 
			this.tmrUserTyping.Interval = 1000;
			this.tmrUserTyping.Tick += new System.EventHandler(this.tmrUserTyping_Tick);
			// 
			// tmrFlash
			// 
			this.tmrFlash.Interval = 1000;
			this.tmrFlash.Tick += new System.EventHandler(this.tmrFlash_Tick);
			// 
			// txtHistory
			// 
			this.txtHistory.BackColor = System.Drawing.Color.White;
			this.txtHistory.Location = new System.Drawing.Point(95, 89);
			this.txtHistory.Name = "txtHistory";
			this.txtHistory.Size = new System.Drawing.Size(262, 122);
			this.txtHistory.TabIndex = 1;
			this.txtHistory.Text = "";
			this.txtHistory.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.txtHistory_LinkClicked);
			this.txtHistory.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EscKeyDown);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewProfileMenu,
            this.saveConversationMenu,
            this.toolStripSeparator1,
            this.showProfilePicturesMenu});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.contextMenuStrip1.Size = new System.Drawing.Size(186, 76);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// viewProfileMenu
			// 
			this.viewProfileMenu.Name = "viewProfileMenu";
			this.viewProfileMenu.Size = new System.Drawing.Size(185, 22);
			this.viewProfileMenu.Text = "View ..s profile";
			this.viewProfileMenu.Click += new System.EventHandler(this.viewProfileMenu_Click);
			// 
			// saveConversationMenu
			// 
			this.saveConversationMenu.Name = "saveConversationMenu";
			this.saveConversationMenu.Size = new System.Drawing.Size(185, 22);
			this.saveConversationMenu.Text = "Save conversation...";
			this.saveConversationMenu.Click += new System.EventHandler(this.saveConversationMenu_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(182, 6);
			// 
			// showProfilePicturesMenu
			// 
			this.showProfilePicturesMenu.Name = "showProfilePicturesMenu";
			this.showProfilePicturesMenu.Size = new System.Drawing.Size(185, 22);
			this.showProfilePicturesMenu.Text = "Show profile pictures";
			this.showProfilePicturesMenu.Click += new System.EventHandler(this.showProfilePicturesMenu_Click);
			// 
			// commandMenuStrip
			// 
			this.commandMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generalToolStripMenuItem,
            this.statusToolStripMenuItem,
            this.conversationToolStripMenuItem,
            this.notificationsToolStripMenuItem});
			this.commandMenuStrip.Name = "contextMenuStrip2";
			this.commandMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.commandMenuStrip.ShowImageMargin = false;
			this.commandMenuStrip.Size = new System.Drawing.Size(128, 114);
			this.commandMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.commandMenuStrip_Closed);
			this.commandMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.commandMenuStrip_Opening);
			// 
			// generalToolStripMenuItem
			// 
			this.generalToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.generalToolStripMenuItem.Name = "generalToolStripMenuItem";
			this.generalToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.generalToolStripMenuItem.Text = "General";
			// 
			// statusToolStripMenuItem
			// 
			this.statusToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusToolStripMenuItem.Name = "statusToolStripMenuItem";
			this.statusToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.statusToolStripMenuItem.Text = "Status";
			// 
			// conversationToolStripMenuItem
			// 
			this.conversationToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.conversationToolStripMenuItem.Name = "conversationToolStripMenuItem";
			this.conversationToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.conversationToolStripMenuItem.Text = "Conversation";
			// 
			// notificationsToolStripMenuItem
			// 
			this.notificationsToolStripMenuItem.Name = "notificationsToolStripMenuItem";
			this.notificationsToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.notificationsToolStripMenuItem.Text = "Notifications";
			// 
			// IMWindow
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(68)))), ((int)(((byte)(116)))));
			this.ClientSize = new System.Drawing.Size(537, 418);
			this.Controls.Add(this.txtHistory);
			this.Controls.Add(this.txtInput);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimumSize = new System.Drawing.Size(170, 210);
			this.Name = "IMWindow";
			this.Text = "{0} - Conversation";
			this.Activated += new System.EventHandler(this.IMWindow_Activated);
			this.Deactivate += new System.EventHandler(this.IMWindow_Deactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.IMWindow_FormClosed);
			this.Load += new System.EventHandler(this.IMWindow_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EscKeyDown);
			this.contextMenuStrip1.ResumeLayout(false);
			this.commandMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Disposing the components container also disposes the two timers and the two context
		/// menus created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.Windows.Forms.TextBox txtInput;
		/// <summary>
		/// Read-only history box shared by live, failed and history messages; every write goes
		/// through AppendLine or AddMessageText.
		/// </summary>
		private DiscoveryRichText txtHistory;

		// Typing animation
		private Forms.Animation typingAnimation;

		// Labels
		private Forms.TextBlock eventLabel;
		private Forms.TextBlock nameLabel;
		private Forms.TextBlock statusLabel;
		private Forms.TextBlock invisibleMessageLabel;
		private Forms.TextBlock invisibleClickLabel;

		// Profile pictures
		private Forms.ProfilePicture contactPicture;
		private Forms.ProfilePicture profilePicture;

		// Timers
		private System.Windows.Forms.Timer tmrUserTyping;
		/// <summary>
		/// Vertical separators between toolbar groups, positioned in IMWindow_Resize.
		/// </summary>
		private Forms.Seperator sep1;
		private Forms.Seperator sep2;

		/// <summary>
		/// Readonly fields, so they are assigned once in the constructor and never replaced.
		/// </summary>
		public readonly ImageButton SaveConversationButton;
		public readonly ImageButton ClearConversationButton;

		public readonly ImageButton EmoticonButton;
		public readonly ImageButton BoldButton;
		public readonly ImageButton UnderlineButton;
		public readonly ImageButton CommandButton;

		/// <summary>
		/// Read by IMWindow_Paint to know where the input outline must rise above the toolbar.
		/// </summary>
		private readonly DiscoveryControl _lastIMToolbarControl;

		/// <summary>
		/// Started for a background message and stopped by activation or once the window is
		/// disposed.
		/// </summary>
		private System.Windows.Forms.Timer tmrFlash;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// A message addressed to the user is the contact's and gets the contact's first name; any
		/// other is the user's. A header is written when the side changes or about two minutes
		/// pass, so "me 10:00, me 10:01, contact 10:01" gives headers on the first and third lines
		/// only. Text is gray to set history apart from live messages.
		/// </summary>
		private void AddHistoryMessage(HistoryMessage Message)
		{
			string FromName;

			// Direction is decided by To alone; From is read only when deciding whether the user's
			// own message needs a header.
			if (Message.To == Client.User.ID)
			{
				FromName = Contact.FirstName;
			}
			else
			{
				FromName = Client.User.FirstName;
			}

			string header = String.Format("{0} ({1:t} on {1:d})", FromName, Message.Time);

			// The flags are cleared when the direction changes, so consecutive messages of one side
			// are grouped under one header.
			if ((LastHistoryMessageSent && (Message.To == Client.User.ID)) || (LastHistoryMessageReceived && (Message.To != Client.User.ID)))
			{
				LastHistoryMessageReceived = false;
				LastHistoryMessageSent = false;
			}

			// The first comparison uses only the minute field, so 10:03:10 after 10:01:50 starts a
			// new header although only 80 seconds passed.
			TimeSpan Span = (Message.Time - LastHistoryMessageTime);

			if ((Message.Time.Minute > LastHistoryMessageTime.Minute + 1) || (Span.TotalMinutes >= 2))
			{
				LastHistoryMessageReceived = false;
				LastHistoryMessageSent = false;
				LastHistoryMessageTime = Message.Time;
			}

			if (!LastHistoryMessageReceived)
			{
				if ((!LastHistoryMessageSent) || (Message.From != Client.User.ID))
				{
					txtHistory.AppendLine(header, Color.DarkGray, new Font(Font.Name, 10f, FontStyle.Bold), 0);
				}
			}

			LastHistoryMessageSent = (Message.To != Client.User.ID);
			LastHistoryMessageReceived = (Message.To == Client.User.ID);
			LastHistoryMessageTime = Message.Time;

			AddMessageText(Message.Text, Color.Gray);
		}

		/// <summary>
		/// Must run on the window's thread; a call from another thread throws before the try block.
		/// The user's first name and the current time form the header, left out when the previous
		/// live message was also sent and UpdateMessageTime found no gap.
		/// </summary>
		private void AddSentMessage(FacebookChatMessage Message)
		{
			if (this.InvokeRequired)
			{
				throw new Exception("Add message requires the caller ensure thread safety.");
			}
			try
			{
				// Add the message
				UpdateMessageTime();
				Color col = Color.FromArgb(255, 84, 84, 84);
				string text = String.Format("{0} ({1})", Client.User.FirstName, DateTime.Now.ToShortTimeString());
				if (!LastWasSent)
				{
					txtHistory.AppendLine(text, col, new Font(Font.Name, 10f, FontStyle.Bold), 0);
				}

				AddMessageText(Message.Text);

				LastWasReceived = false;
				LastWasSent = true;
			}
			catch { }
		}

		/// <summary>
		/// Clears both live flags and restarts the clock when the minute field has moved on by more
		/// than one, or when two minutes or more have passed; otherwise LastMessageTime keeps the
		/// time of the first message of the group.
		/// </summary>
		private void UpdateMessageTime()
		{
			TimeSpan Span = (DateTime.Now - LastMessageTime);

			if ((DateTime.Now.Minute > LastMessageTime.Minute + 1) || (Span.TotalMinutes >= 2))
			{
				LastWasReceived = false;
				LastWasSent = false;
				LastMessageTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Same thread check as AddSentMessage, then passes the message on with any exception
		/// swallowed.
		/// </summary>
		private void AddSendMessage(FacebookChatMessage Message)
		{
			if (this.InvokeRequired)
			{
				throw new Exception("Add message requires the caller ensure thread safety.");
			}

			try
			{
				AddSentMessage(Message);
			}
			catch { }
		}

		/// <summary>
		/// Like AddSentMessage, with the contact's first name in a blue header, left out while
		/// received messages keep coming without a gap.
		/// </summary>
		private void AddReceivedMessage(FacebookChatMessage Message)
		{
			if (this.InvokeRequired)
			{
				throw new Exception("Add message requires the caller ensure thread safety.");
			}
			try
			{
				// Add the message
				UpdateMessageTime();
				Color col = Color.FromArgb(255, 82, 110, 166);
				string text = String.Format("{0} ({1})", Contact.FirstName, DateTime.Now.ToShortTimeString());
				if (!LastWasReceived)
				{
					txtHistory.AppendLine(text, col, new Font(Font.Name, 10f, FontStyle.Bold), 0);
				}

				AddMessageText(Message.Text);

				LastWasReceived = true;
				LastWasSent = false;
			}
			catch { }
		}

		/// <summary>
		/// The newline is appended first and start is read after it, so the new text begins on its
		/// own line and the parsers scan only this message, not the whole history. The font and
		/// color are set on the empty selection at the end so the inserted text takes them.
		/// Emoticons are parsed before markup.
		/// </summary>
		private void AddMessageText(string MessageText, Color MessageColor)
		{
			txtHistory.AppendText("\n");
			int start = this.txtHistory.Text.Length;
			txtHistory.Select(start, 0);
			txtHistory.SelectionFont = new Font(Font.Name, 10f, FontStyle.Regular);
			txtHistory.SelectionColor = MessageColor;
			txtHistory.SelectedText = MessageText;
			txtHistory.SelectionIndent = 8;

			if (Settings.Values.AllowEmoticons)
			{
				ParseEmoticons(txtHistory, start);
			}
			ParseBold(txtHistory, start);
			ParseUnderline(txtHistory, start);

			// When the window is minimized, focus moves to the history box before it scrolls and
			// back to the input afterwards.
			if (WindowState == FormWindowState.Minimized)
			{
				txtHistory.Focus();
			}

			// Scroll textarea to bottom
			txtHistory.ScrollToBottom(txtInput);
			if (WindowState == FormWindowState.Minimized)
			{
				txtInput.Focus();
			}

		}

		private void AddMessageText(string MessageText)
		{
			AddMessageText(MessageText, Color.Black);
		}

		/// <summary>
		/// Maps an exact token to its image, with several spellings for most images, and inserts
		/// the image at Position; any other text returns false so ParseEmoticons tries a shorter
		/// length.
		/// </summary>
		private static bool InsertEmoticon(DiscoveryRichText textBox, string text, int Position)
		{
			switch (text)
			{
				case "<(\")":
					textBox.InsertImage(Resources.penguin, Position);
					return true;
				case ":|]":
					textBox.InsertImage(Resources.robot, Position);
					return true;
				case ">:(":
				case ">:-(":
				case ":@":
					textBox.InsertImage(Resources.grumpy, Position);
					return true;
				case "O:)":
				case "O:-)":
					textBox.InsertImage(Resources.angel, Position);
					return true;
				case "(^^^)":
					textBox.InsertImage(Resources.shark, Position);
					return true;
				case ";-)":
				case ";)":
					textBox.InsertImage(Resources.wink, Position);
					return true;
				case ":-D":
				case ":D":
				case "=D":
					textBox.InsertImage(Resources.grin, Position);
					return true;
				case "o.O":
				case "O.o":
					textBox.InsertImage(Resources.confused, Position);
					return true;
				case ":'(":
					textBox.InsertImage(Resources.cry, Position);
					return true;
				case ":3":
					textBox.InsertImage(Resources.curlylips, Position);
					return true;
				case "3:)":
				case "3:-)":
				case "(6)":
					textBox.InsertImage(Resources.devil, Position);
					return true;
				case ":-O":
				case ":O":
				case ":-o":
				case ":o":
					textBox.InsertImage(Resources.gasp, Position);
					return true;
				case "8-)":
				case "8)":
				case "B-)":
				case "B)":
					textBox.InsertImage(Resources.glasses, Position);
					return true;
				case ":>":
					textBox.InsertImage(Resources.grin, Position);
					return true;
				case "<3":
				case "(L)":
				case "(l)":
					textBox.InsertImage(Resources.heart, Position);
					return true;
				case "^_^":
					textBox.InsertImage(Resources.kiki, Position);
					return true;
				case ":-*":
				case ":*":
				case "(K)":
				case "(k)":
					textBox.InsertImage(Resources.kiss, Position);
					return true;
				case ">:O":
				case ">:-O":
				case ">:o":
				case ">:-o":
					textBox.InsertImage(Resources.upset, Position);
					return true;
				case ":)":
				case ":-)":
				case "=)":
				case ":]":
					textBox.InsertImage(Resources.smile, Position);
					return true;
				case "-_-":
					textBox.InsertImage(Resources.squint, Position);
					return true;
				case "8-|":
				case "B-|":
				case "B|":
				case "8|":
				case "(H)":
				case "(h)":
					textBox.InsertImage(Resources.sunglasses, Position);
					return true;
				case ":-P":
				case ":P":
				case ":-p":
				case ":p":
				case "=P":
					textBox.InsertImage(Resources.tongue, Position);
					return true;
				case ":/":
				case ":-/":
				case ":\\":
				case ":-\\":
				case ":s":
				case ":S":
					textBox.InsertImage(Resources.unsure, Position);
					return true;
				case ":(":
				case ":-(":
				case ":[":
				case "=(":
					textBox.InsertImage(Resources.frown, Position);
					return true;
				case ":v":
					textBox.InsertImage(Resources.pacman, Position);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Every fourth item, starting with the first, has Break set and starts a new menu column,
		/// so the 24 emoticons form six columns of four; Tag holds the text inserted when the item
		/// is clicked.
		/// </summary>
		private void AddEmoticon(string key, Image image)
		{
			EmoticonMenuItem menu = new EmoticonMenuItem(image);
			menu.Tag = key;
			menu.Break = ((emoticonCount % 4) == 0);
			menu.Click += emItem_Click;
			emoticonsMenu.MenuItems.Add(menu);
			emoticonCount++;
		}

		/// <summary>
		/// Inserts the emoticon text at the caret, replacing any selection, with a space in front
		/// when the character before the caret is not one, so "hi" with the caret at the end
		/// becomes "hi :)".
		/// </summary>
		public void emItem_Click(Object sender, EventArgs e)
		{
			EmoticonMenuItem mi = (EmoticonMenuItem)sender;
			bool addSpace = false;

			// Insert the key
			if (txtInput.SelectionStart > 0)
			{
				if ((txtInput.TextLength > 0) && (txtInput.TextLength > txtInput.SelectionStart - 1))
				{
					if (txtInput.Text.Substring(txtInput.SelectionStart - 1, 1) != " ")
					{
						addSpace = true;
					}
				}
			}

			if (addSpace)
			{
				txtInput.SelectedText = " " + mi.Tag;
			}
			else
			{
				txtInput.SelectedText = mi.Tag.ToString();
			}

			txtInput.Focus();
		}

		/// <summary>
		/// Finds each pair of asterisks after start, bolds the text between them and deletes both,
		/// the closing one first so the opening index stays valid: "a *b* c" becomes "a b c" with b
		/// bold. Start never moves past a handled pair, since its asterisks are gone. Two adjacent
		/// asterisks move start onto the second one so it can pair with a later asterisk. At most
		/// 1000 pairs are handled and any exception ends parsing.
		/// </summary>
		private static void ParseBold(DiscoveryRichText textBox, int start)
		{
			try
			{
				int pairs = 0;
				textBox.ReadOnly = false;
				while (true)
				{
					if (start > textBox.TextLength)
					{
						break;
					}
					int open = textBox.Text.IndexOf("*", start);
					if (open < 0)
					{
						break;
					}
					int close = textBox.Text.IndexOf("*", open + 1);
					if (close < 0)
					{
						break;
					}
					if ((close - 1) == open)
					{
						start = close;
					}
					else
					{
						textBox.Select(open + 1, close - open);
						textBox.SelectionFont = new Font(textBox.SelectionFont, textBox.SelectionFont.Style | FontStyle.Bold);
						textBox.Select(close, 1);
						textBox.SelectedRtf = "";
						textBox.Select(open, 1);
						textBox.SelectedRtf = "";
						pairs++;
						if (pairs > 1000)
						{
							break;
						}
					}
				}
			}
			catch { }
			finally
			{
				textBox.ReadOnly = true;
			}
		}

		/// <summary>
		/// Same pairing as ParseBold with underscores and underlining. Because ParseEmoticons runs
		/// first, the underscores in ^_^ and -_- have already become images when emoticons are
		/// enabled.
		/// </summary>
		private static void ParseUnderline(DiscoveryRichText textBox, int start)
		{
			try
			{
				int pairs = 0;
				textBox.ReadOnly = false;

				while (true)
				{
					if (start > textBox.TextLength)
					{
						break;
					}

					int open = textBox.Text.IndexOf("_", start);

					if (open < 0)
					{
						break;
					}

					int close = textBox.Text.IndexOf("_", open + 1);
					if (close < 0)
					{
						break;
					}

					if ((close - 1) == open)
					{
						start = close;
					}
					else
					{
						textBox.Select(open + 1, close - open);
						textBox.SelectionFont = new Font(textBox.SelectionFont, textBox.SelectionFont.Style | FontStyle.Underline);
						textBox.Select(close, 1);
						textBox.SelectedRtf = "";
						textBox.Select(open, 1);
						textBox.SelectedRtf = "";
						pairs++;
						if (pairs > 1000)
						{
							break;
						}
					}
				}
			}
			catch { }
			finally
			{
				textBox.ReadOnly = true;
			}
		}

		/// <summary>
		/// At each position from start, tries 5, 4, 3 and then 2 characters, so the longest token
		/// at that position wins. A match inserts the image at i, which pushes the token one place
		/// right, and the token is then deleted, leaving one image character. At most 1000
		/// positions are scanned.
		/// </summary>
		private static void ParseEmoticons(DiscoveryRichText textBox, int start)
		{
			try
			{
				int scanned = 0;
				int i = start;
				textBox.ReadOnly = false;

				while (i < textBox.Text.Length)
				{
					for (int j = 5; j > 1; j--)
					{
						textBox.Select(i - 4, 4);
						if (textBox.SelectedText.StartsWith("http"))
						{
							break;
						}
						textBox.Select(i, j);
						string str = textBox.SelectedText;
						if (InsertEmoticon(textBox, str, i))
						{
							textBox.Select(i + 1, str.Length);
							textBox.SelectedText = string.Empty;
							break;
						}
					}
					i++;
					scanned++;
					if (scanned > 1000)
					{
						break;
					}
				}
			}
			catch { }
			finally
			{
				textBox.ReadOnly = true;
			}
		}

		#region --- Submitting messages/user keyboard and text input

		private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
		{
			// KeyChar 1 is what Ctrl+A produces; it selects all the input and is marked handled so
			// no character is inserted.
			if (e.KeyChar == Convert.ToChar(1))
			{
				((TextBox)sender).SelectAll();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Releasing a key without Control held resets recall, so the next Ctrl+Up starts from the
		/// most recent sent message.
		/// </summary>
		private void txtInput_KeyUp(object sender, KeyEventArgs e)
		{
			if (!e.Control)
			{
				_recallIndex = 0;
			}
		}

		/// <summary>
		/// Any key with Shift held returns at once, so no shortcut, sending or typing notice
		/// applies. Any exception from the steps below is shown in a message box rather than
		/// thrown.
		/// </summary>
		private void txtInput_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Shift)
				{
					return;
				}
				if (e.KeyCode == Keys.Q && e.Control)
				{
					e.Handled = true;
					ClearConversationButton_Click(null);
					return;
				}
				if (e.KeyCode == Keys.S && e.Control)
				{
					e.Handled = true;

					saveConversationButton_Click(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
					return;
				}
				if (e.KeyCode == Keys.Escape)
				{
					Close();
					return;
				}
				if (e.Control)
				{
					if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down))
					{
						if (Settings.Values.MesssageRecall)
						{
							if (SentMessages.Count > 0)
							{
								e.Handled = true;
								if (e.KeyCode == Keys.Up)
								{
									_recallIndex++;
								}
								else
								{
									_recallIndex--;
								}
								// Ctrl+Up raises _recallIndex and Ctrl+Down lowers it, and the
								// index counts back from the newest message. With 3 sent messages,
								// Up gives index 3, 2, then 1 and stays at 1; Down from the newest
								// gives index 4, which is clamped back to 3.
								int index = (SentMessages.Count - (_recallIndex - 1));
								if (index < 2)
								{
									index = 1;
									_recallIndex = SentMessages.Count;
								}
								if (index > SentMessages.Count)
								{
									index = SentMessages.Count;
									_recallIndex = 1;
								}
								txtInput.Text = SentMessages[index - 1];
								txtInput.SelectAll();
								return;
							}
						}
					}
				}
				if (e.Control && e.KeyCode == Keys.B)
				{
					string message = txtInput.Text;
					// The closing marker is inserted first so the selection start is still correct
					// for the opening one: "hi there" with "there" selected becomes "hi *there*"
					// with the caret at 3+5+2=10.
					message = message.Insert(txtInput.SelectionStart + txtInput.SelectionLength, "*");
					message = message.Insert(txtInput.SelectionStart, "*");

					int selectionStart = txtInput.SelectionStart;
					int selectionLength = txtInput.SelectionLength;

					txtInput.Text = message;
					txtInput.Select(selectionStart + selectionLength + 2, 0);
					return;
				}

				if (e.Control && e.KeyCode == Keys.U)
				{
					string message = txtInput.Text;
					message = message.Insert(txtInput.SelectionStart + txtInput.SelectionLength, "_");
					message = message.Insert(txtInput.SelectionStart, "_");

					int selectionStart = txtInput.SelectionStart;
					int selectionLength = txtInput.SelectionLength;

					txtInput.Text = message;
					txtInput.Select(selectionStart + selectionLength + 2, 0);
					return;
				}

				if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Enter))
				{
					if (txtInput.Text.Length > 0)
					{
						// Text starting with a single slash is a command; text starting with "//"
						// is sent as a message with one slash removed, so "//hi" is sent as "/hi".
						if (txtInput.Text.StartsWith("/") && !txtInput.Text.StartsWith("//"))
						{
							if (Commands.IsCommand(txtInput.Text))
							{
								Commands.RaiseCommand(this, txtInput.Text);
								txtInput.Text = string.Empty;
							}
							else
							{
								string commandAttempt = txtInput.Text;
								if (commandAttempt.Contains(" "))
								{
									// The error names the first word without its slash, so "/foo
									// bar" reports "foo".
									commandAttempt = commandAttempt.Substring(0, commandAttempt.IndexOf(" "));
								}

								commandAttempt = commandAttempt.Substring(1);

								MessageBox.Show(this, string.Format("{0} is not a known command.\r\n\r\nTo start a message with a forward slash type '//'.", commandAttempt), "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Error);
								txtInput.Text = txtInput.Text.Substring(0, txtInput.Text.Length - 1);
								txtInput.SelectAll();
							}
						}
						else
						{
							if (txtInput.Text.StartsWith("//"))
							{
								txtInput.Text = txtInput.Text.Substring(1);
							}

							// SentMessageList.Keys is passed in with the IDs already used in this
							// window.
							FacebookDiscovery.Facebook.Messages.SendMessage Message = new SendMessage(Contact.ID, Client.User.ID, txtInput.Text, SentMessageList.Keys);
							Message.Send(Client);
							AddSendMessage(Message);
							// Recording the ID here makes Messages_MessageSent skip this message
							// when the client reports it sent, and the text joins the Ctrl+Up
							// recall list.
							SentMessageList.Add(Message.ID, Message);
							SentMessages.Add(Message.Text);
							txtInput.Text = null;
							tmrUserTyping.Stop();
							// Resets the typing state so the next keystroke sends a fresh typing
							// notice.
							UserTypingStop = 0;
						}
					}
					// Enter is always swallowed, even with empty input, so it is never inserted as
					// a line break in the multiline box.
					e.SuppressKeyPress = true;
					e.Handled = true;
					return;
				}

				// Every other key counts as typing.
				SendUserTyping();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		/// <summary>
		/// Does nothing when the selection already starts or ends with the marker, or, with the
		/// caret neither at 0 nor at the end, when the character before the caret or the last
		/// selected character is the marker. With no selection the caret lands between the two
		/// markers, so "hi |x" becomes "hi *|*x"; with a selection it lands after the closing
		/// marker.
		/// </summary>
		private void InsertKey(string key)
		{
			try
			{
				if (txtInput.SelectedText.StartsWith(key) || txtInput.SelectedText.EndsWith(key))
				{
					return;
				}
				if ((txtInput.TextLength > 0) && (txtInput.TextLength > txtInput.SelectionStart) && (txtInput.SelectionStart > 0))
				{
					if ((txtInput.Text.Substring(txtInput.SelectionStart - 1, 1) == key) || (txtInput.Text.Substring(txtInput.SelectionStart + txtInput.SelectionLength - 1, 1) == key))
					{
						return;
					}
				}
				string str = txtInput.Text;
				str = str.Insert(txtInput.SelectionStart + txtInput.SelectionLength, key);
				str = str.Insert(txtInput.SelectionStart, key);

				int selectionStart = txtInput.SelectionStart;
				int selectionLength = txtInput.SelectionLength;

				txtInput.Text = str;

				if (selectionLength == 0)
				{
					txtInput.Select(selectionStart + 1, 0);
				}
				else
				{
					txtInput.Select(selectionStart + selectionLength + 2, 0);
				}

				txtInput.Focus();
			}
			catch { }
		}

		/// <summary>
		/// The first key after an idle period sends typing true and starts the timer with
		/// UserTypingStop at 1; later keys restart the timer, so ticks come only after a full
		/// second with no key. After nine such ticks, which need not be in a row,
		/// tmrUserTyping_Tick sends typing false.
		/// </summary>
		private void SendUserTyping()
		{
			if (UserTypingStop == 0)
			{
				UserTypingStop = 1;
				tmrUserTyping.Start();

				// Send typing initiation
				Client.Messages.SendTypingAsync(Contact, true);
			}
			else
			{
				tmrUserTyping.Stop();
				tmrUserTyping.Start();
			}
		}

		private void tmrUserTyping_Tick(object sender, EventArgs e)
		{
			if (Client == null)
			{
				tmrUserTyping.Stop();
			}

			// Counts one-second idle ticks since the typing notice was sent; at 10 the count goes
			// back to 0, so the next key sends a new notice.
			UserTypingStop++;

			if (UserTypingStop >= 10)
			{
				UserTypingStop = 0;
				tmrUserTyping.Stop();

				// Send typing seizure
				Client.Messages.SendTypingAsync(Contact, false);
			}
		}

		/// <summary>
		/// When messages are waiting, activation acknowledges them, ends the flashing by calling
		/// FlashWindow with false, and stops the timer.
		/// </summary>
		private void IMWindow_Activated(object sender, EventArgs e)
		{
			IsForeground = true;

			if (WaitingMessages)
			{
				if (Contact != null)
				{
					WaitingMessages = false;
					Client.Messages.AcknowledgeAsync(Contact);
					FlashWindow(Handle, false);
					tmrFlash.Stop();
				}
			}
		}

		private void IMWindow_Deactivate(object sender, EventArgs e)
		{
			IsForeground = false;
		}

		private void tmrFlash_Tick(object sender, EventArgs e)
		{
			// A disposed window stops its own timer instead of using a handle it no longer has.
			if (IsDisposed)
			{
				tmrFlash.Stop();
				return;
			}
			FlashWindow(this.Handle, true);
		}

		// The sound from memory that is playing, or has played last.
		private static GCHandle _playingSound;

		/// <summary>
		/// Setting 0 plays the embedded pop sound and 1 the pling sound; any other value plays the
		/// file at MessageReceivedSoundPath. Flags 7 are SND_ASYNC|SND_NODEFAULT|SND_MEMORY and
		/// flags 3 are SND_ASYNC|SND_NODEFAULT. Errors are ignored so sound never blocks message
		/// display. An asynchronous sound from memory is read while it plays, so its buffer stays
		/// pinned in _playingSound until the next sound from memory has replaced it.
		/// </summary>
		public static void PlayMessageWav()
		{
			try
			{
				if ((Settings.Values.MessageReceivedSound == 0) || (Settings.Values.MessageReceivedSound == 1))
				{
					// The resource name is the assembly name followed by the Resources folder and
					// file; GetManifestResourceStream returns null for a name that does not match,
					// and the exception that follows is swallowed.
					string NameSpace = Assembly.GetExecutingAssembly().GetName().Name;
					byte[] data;
					using (Stream Audio = Assembly.GetExecutingAssembly().GetManifestResourceStream(NameSpace + ((Settings.Values.MessageReceivedSound == 0) ? ".Resources.pop.wav" : ".Resources.pling.wav")))
					{
						data = new byte[Audio.Length];
						// A single Read call fills the buffer with the whole resource, whose
						// length is known up front.
						Audio.Read(data, 0, (int)Audio.Length);
					}
					// The new buffer is pinned and started before the previous handle is freed, so
					// the handle being freed is always the earlier one.
					GCHandle previous = _playingSound;
					_playingSound = GCHandle.Alloc(data, GCHandleType.Pinned);
					IMWindow.PlaySound(_playingSound.AddrOfPinnedObject(), IntPtr.Zero, 7);
					if (previous.IsAllocated)
					{
						previous.Free();
					}
				}
				else
				{
					IMWindow.PlaySound(Settings.Values.MessageReceivedSoundPath, 0, 3);
				}
			}
			catch { }
		}

		private void txtHistory_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			string link = e.LinkText;
			if (link != null && (link.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || link.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || link.StartsWith("www.", StringComparison.OrdinalIgnoreCase)))
			{
				Process.Start(link);
			}
		}

		/// <summary>
		/// Attached to the history box and the form, so Escape closes the window from those as well
		/// as from the input box.
		/// </summary>
		private void EscKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		#region Context menu
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			// Rebuilt on every opening so the menu shows the contact's current name and the
			// current show-pictures setting.
			viewProfileMenu.Text = String.Format("View {0}'s profile", Contact.Name);
			showProfilePicturesMenu.Checked = Settings.Values.IMWindowDisplayPics;
		}

		private void viewProfileMenu_Click(object sender, EventArgs e)
		{
			Process.Start("http://www.facebook.com/profile.php?id=" + Contact.ID.ToString());
		}

		private void saveConversationMenu_Click(object sender, EventArgs e)
		{
			saveConversationButton_Click(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
		}
		#endregion

		private void showProfilePicturesMenu_Click(object sender, EventArgs e)
		{
			// The setting is saved at once and IMWindowManager asks for a new layout, since
			// IMWindow_Resize and IMWindow_Paint read it.
			Settings.Values.IMWindowDisplayPics = !Settings.Values.IMWindowDisplayPics;
			Settings.Save();

			IMWindowManager.RefreshLayout();
		}

		private void IMWindow_Load(object sender, EventArgs e)
		{
			// The input box gets focus when the window loads.
			ActiveControl = txtInput;
		}

		/// <summary>
		/// Writes the command with a leading slash and either selects the part meant for editing,
		/// shifted by one for the slash, or puts the caret at the end; for "status away" with
		/// SelectionStart 7 and length 4, "away" is selected at 8.
		/// </summary>
		private void InsertCommand(Command c)
		{
			this.txtInput.Text = "/" + c.InsertText;

			if (c.SelectingData.IsSelectingCommand)
			{
				this.txtInput.SelectionStart = c.SelectingData.SelectionStart + 1;
				this.txtInput.SelectionLength = c.SelectingData.SelectionLength;
			}
			else
			{
				txtInput.SelectionStart = c.InsertText.Length + 1;
			}
		}

		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem viewProfileMenu;
		private System.Windows.Forms.ToolStripMenuItem saveConversationMenu;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem showProfilePicturesMenu;
		private System.Windows.Forms.ContextMenuStrip commandMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem statusToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem generalToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem conversationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem notificationsToolStripMenuItem;

		private void commandMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// Keeps the command button drawn as pressed while its menu is open;
			// commandMenuStrip_Closed releases it.
			CommandButton.ForceConstantButtonState(Forms.Button.State.Pressed);
		}
		private void commandMenuStrip_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			CommandButton.StopForceConstantButtonState();
		}

		#region Delegates
		private delegate void dfbChat_MessageHistoryReceived(ContactBase contact, List<HistoryMessage> Messages);
		#endregion
	}
}
