using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// A small pop-up in the bottom-right corner of the screen for a contact's event or message, or
	/// for a notification. It is drawn with the alert skin chosen in the settings, stacks above the
	/// alerts still open, and closes by itself after a few seconds or when clicked; a click first
	/// opens the contact's conversation or the notification.
	/// </summary>
	class DiscoveryAlert : Form
	{
		private const int AlertWidth = 260;
		private const int AlertHeight = 80;
		private const int AlertMargin = 8;
		private const int ShowMilliseconds = 7000;

		private static readonly List<DiscoveryAlert> _openAlerts = new List<DiscoveryAlert>();

		private Contact _contact;
		private NotificationItem _notification;
		private string _title;
		private string _text;
		private Image _background;
		private ProfilePicture _picture;
		private System.Windows.Forms.Timer _closeTimer;

		#region Static API

		/// <summary>
		/// Alerts an event of a contact, e.g. text "Has logged in"; a click opens a conversation
		/// with the contact.
		/// </summary>
		public static void Show(Form owner, Contact contact, string text, bool playSound)
		{
			DiscoveryAlert alert = new DiscoveryAlert();
			alert._contact = contact;
			alert._title = contact.Name;
			alert._text = text;
			alert._picture = new ProfilePicture(alert, contact.PicSquare);
			alert._picture.MaxSize = 50;
			alert._picture.X = 12;
			alert._picture.Y = (AlertHeight - 50) / 2;
			alert._showAlert(owner, playSound);
		}

		/// <summary>
		/// Alerts a new notification; a click opens its link.
		/// </summary>
		public static void Show(Form owner, NotificationItem notification, bool playSound)
		{
			DiscoveryAlert alert = new DiscoveryAlert();
			alert._notification = notification;
			alert._title = notification.title_text;
			alert._text = notification.body_text;
			alert._showAlert(owner, playSound);
		}

		/// <summary>
		/// Closes every alert still open.
		/// </summary>
		public static void CloseAll()
		{
			foreach (DiscoveryAlert alert in _openAlerts.ToArray())
			{
				alert.Close();
			}
		}

		#endregion

		private DiscoveryAlert()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.Manual;
			Size = new Size(AlertWidth, AlertHeight);
			Cursor = Cursors.Hand;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

			_background = _loadSkinBackground();

			_closeTimer = new System.Windows.Forms.Timer();
			_closeTimer.Interval = ShowMilliseconds;
			_closeTimer.Tick += _closeTimer_Tick;

			MouseClick += DiscoveryAlert_MouseClick;
			FormClosed += DiscoveryAlert_FormClosed;
		}

		/// <summary>
		/// An alert does not take the focus from the window the user is typing in.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// Placed on the owner's screen (the contact list's, even while it is hidden), just above
		/// the alerts already open.
		/// </summary>
		private void _showAlert(Form owner, bool playSound)
		{
			Rectangle area = (owner != null ? Screen.FromControl(owner) : Screen.PrimaryScreen).WorkingArea;
			Location = new Point(area.Right - AlertWidth - AlertMargin, area.Bottom - (_openAlerts.Count + 1) * (AlertHeight + AlertMargin));

			_openAlerts.Add(this);
			Show();
			_closeTimer.Start();

			if (playSound)
			{
				_playSound();
			}
		}

		/// <summary>
		/// The chosen skin's background image, read from the file named by its
		/// BackgroundImageUrl (a path or file URL, relative paths from the skin directory); null
		/// for the default skin or when the skin or image cannot be read, which draws the plain
		/// alert.
		/// </summary>
		private static Image _loadSkinBackground()
		{
			if (Settings.Values.AlertSkin == FacebookDiscoverySkin.DefaultAlertSkinName)
			{
				return null;
			}

			AlertSkin skin = AlertSkin.FromFile(FacebookDiscoverySkin.AlertSkinDirectory + "\\" + Settings.Values.AlertSkin + ".fdas");
			if (skin == null || string.IsNullOrEmpty(skin.BackgroundImageUrl))
			{
				return null;
			}

			string imagePath = skin.BackgroundImageUrl;
			Uri uri;
			if (Uri.TryCreate(imagePath, UriKind.Absolute, out uri) && uri.IsFile)
			{
				imagePath = uri.LocalPath;
			}
			else if (!Path.IsPathRooted(imagePath))
			{
				imagePath = FacebookDiscoverySkin.AlertSkinDirectory + "\\" + imagePath;
			}

			try
			{
				// Read through a stream, and copied, so the file is not kept locked while the alert
				// is open.
				using (FileStream stream = File.OpenRead(imagePath))
				using (Image image = Image.FromStream(stream))
				{
					return new Bitmap(image);
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Setting 0 plays the program's default sound (the embedded pling), 1 the file at
		/// AlertSoundPath. It plays on a worker thread, where errors (no sound device, a missing or
		/// bad file) are ignored.
		/// </summary>
		private static void _playSound()
		{
			SoundPlayer player;
			if (Settings.Values.AlertSoundIndex == 1 && !string.IsNullOrEmpty(Settings.Values.AlertSoundPath))
			{
				player = new SoundPlayer(Settings.Values.AlertSoundPath);
			}
			else
			{
				string nameSpace = Assembly.GetExecutingAssembly().GetName().Name;
				Stream audio = Assembly.GetExecutingAssembly().GetManifestResourceStream(nameSpace + ".Resources.pling.wav");
				if (audio == null)
				{
					return;
				}
				player = new SoundPlayer(audio);
			}

			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					player.PlaySync();
				}
				catch { }
			});
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			if (_background != null)
			{
				g.DrawImage(_background, ClientRectangle);
			}
			else
			{
				// The window colour as a frame around a white face, like the other windows.
				g.Clear(DiscoveryFormSkinManager.DrawColor);
				g.FillRectangle(Brushes.White, 3, 3, Width - 6, Height - 6);
			}

			int textLeft = _picture != null ? _picture.X + _picture.MaxSize + 10 : 12;
			Rectangle titleRect = new Rectangle(textLeft, 10, Width - textLeft - 10, 18);
			Rectangle textRect = new Rectangle(textLeft, 30, Width - textLeft - 10, Height - 40);

			using (Font titleFont = new Font("Segoe UI", 9.75f, FontStyle.Bold))
			using (Font textFont = new Font("Segoe UI", 8.25f))
			{
				TextRenderer.DrawText(g, _title, titleFont, titleRect, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
				TextRenderer.DrawText(g, _text, textFont, textRect, Color.DimGray, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}

			base.OnPaint(e);
		}

		private void DiscoveryAlert_MouseClick(object sender, MouseEventArgs e)
		{
			_open();
		}

		/// <summary>
		/// A notification without a link opens the notifications page.
		/// </summary>
		private void _open()
		{
			if (_contact != null)
			{
				IMWindows.IMWindow imWindow = IMWindows.IMWindowManager.CreateIMWindow(_contact);
				IMWindows.IMWindowManager.ShowOpenIMWindow(imWindow);
			}
			else if (_notification != null)
			{
				Process.Start(string.IsNullOrEmpty(_notification.href) ? "http://www.facebook.com/notifications.php" : _notification.href);
			}

			Close();
		}

		private void _closeTimer_Tick(object sender, EventArgs e)
		{
			Close();
		}

		private void DiscoveryAlert_FormClosed(object sender, FormClosedEventArgs e)
		{
			_closeTimer.Stop();
			_closeTimer.Dispose();
			_openAlerts.Remove(this);

			if (_background != null)
			{
				_background.Dispose();
			}
		}
	}
}
