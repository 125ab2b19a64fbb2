/*
 * Shows a small notice that one cached contact was removed from or added to the contact list, with
 * the contact's picture, name, and a badge chosen by WindowType. The constructor reads the cache
 * item first. If the name is empty, it calls Close and returns before building controls or
 * subscribing to events. Otherwise it subscribes to logout, paint and closed events, and
 * LoadControls places the labels relative to the picture. "View profile" opens the profile URL for
 * the contact ID, and "Ok" closes the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms;
using FacebookDiscovery.Properties;

namespace FacebookDiscovery
{
	public class frmContactListNotify : Window
	{
		/// <summary>
		/// Selects the wording of label2 and the badge drawn on the picture.
		/// </summary>
		public enum WindowType
		{
			Deleted,
			New
		}

		private IContainer components;

		private Label label1;

		private Label label2;

		private System.Windows.Forms.Button button1;

		private System.Windows.Forms.Button button2;

		private volatile FacebookClient _client;

		private long _contactID;

		private ProfilePicture _contactPP;

		private WindowType _windowType;

		private ContactCacheItem _contactData;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			base.SuspendLayout();
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.White;
			label1.Font = new System.Drawing.Font("Segoe UI", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label1.Location = new System.Drawing.Point(105, 63);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(62, 25);
			label1.TabIndex = 0;
			label1.Text = "Name";
			label2.AutoSize = true;
			label2.BackColor = System.Drawing.Color.White;
			label2.Font = new System.Drawing.Font("Segoe UI", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label2.Location = new System.Drawing.Point(107, 88);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(247, 17);
			label2.TabIndex = 1;
			label2.Text = "Has been removed from your contact list";
			button1.Location = new System.Drawing.Point(9, 108);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(99, 32);
			button1.TabIndex = 2;
			button1.Text = "View profile";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(323, 108);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(99, 32);
			button2.TabIndex = 3;
			button2.Text = "Ok";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CanResize = false;
			base.ClientSize = new System.Drawing.Size(432, 150);
			base.Controls.Add(button2);
			base.Controls.Add(button1);
			base.Controls.Add(label2);
			base.Controls.Add(label1);
			base.InnerFrame = false;
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmContactListNotify";
			Text = "Contact list update";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public frmContactListNotify(FacebookClient Client, long friendID, WindowType windowType)
		{
			_contactData = Cache.Contacts.GetContactCacheItem(friendID);
			// When this return is taken, InitializeComponent never runs and no handlers are
			// attached.
			if (string.IsNullOrEmpty(_contactData.Name))
			{
				Close();
				return;
			}
			InitializeComponent();
			TitleVisible = true;
			_client = Client;
			_windowType = windowType;
			_contactID = friendID;
			_client.LoggedOut += Client_LoggedOut;
			base.FormClosed += frmContactListNotify_FormClosed;
			base.Paint += frmContactListNotify_Paint;
			LoadControls();
			PositionRemember.CenterForm(this);
		}

		private void frmContactListNotify_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(5, 30, base.Width - 11, base.Height - 35));
		}

		private void LoadControls()
		{
			_contactPP = new ProfilePicture(this, _contactData.PicSquare);
			_contactPP.MaxSize = 50;
			_contactPP.X = 10;
			_contactPP.Y = 34;
			_contactPP.Painted += _contactPP_Painted;
			label1.Text = _contactData.Name;
			// With a picture 50 wide at X 10, the name starts at 68, and the status line sits
			// directly below it.
			label1.Left = _contactPP.X + _contactPP.Width + 8;
			label1.Top = _contactPP.Y + 2;
			label2.Left = label1.Left;
			label2.Top = label1.Top + label1.Height;
			switch (_windowType)
			{
			case WindowType.Deleted:
				label2.Text = "Has been removed from your contact list";
				break;
			case WindowType.New:
				label2.Text = "Has been added from your contact list";
				break;
			default:
				label2.Text = "Unknown contact list update";
				break;
			}
		}

		/// <summary>
		/// The 20-pixel badge is offset from the picture's bottom-right corner, so 3 pixels extend
		/// past the right edge and 2 below the bottom.
		/// </summary>
		private void _contactPP_Painted(object sender, PaintEventArgs e)
		{
			switch (_windowType)
			{
			case WindowType.Deleted:
				e.Graphics.DrawImage(Resources.remove, _contactPP.Right - 17, _contactPP.Bottom - 18, 20, 20);
				break;
			case WindowType.New:
				e.Graphics.DrawImage(Resources.add, _contactPP.Right - 17, _contactPP.Bottom - 18, 20, 20);
				break;
			default:
				e.Graphics.DrawImage(Resources.remove, _contactPP.Right - 17, _contactPP.Bottom - 18, 20, 20);
				e.Graphics.DrawImage(Resources.remove, _contactPP.Right, _contactPP.Bottom, 20, 20);
				e.Graphics.DrawImage(Resources.add, _contactPP.Right - 17, _contactPP.Bottom - 18, 20, 20);
				e.Graphics.DrawImage(Resources.add, _contactPP.Right, _contactPP.Bottom, 20, 20);
				break;
			}
		}

		/// <summary>
		/// Marshals to the UI thread with BeginInvoke when needed before closing.
		/// </summary>
		private void Client_LoggedOut()
		{
			if (base.InvokeRequired)
			{
				BeginInvoke(new ParameterlessEventHandler(Client_LoggedOut));
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Detaches from the client so a later logout does not reach this closed form.
		/// </summary>
		private void frmContactListNotify_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_client != null)
			{
				_client.LoggedOut -= Client_LoggedOut;
				_client = null;
			}
		}

		/// <summary>
		/// Uses the ID passed to the constructor, not the one in the cache item.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Process.Start("http://www.facebook.com/profile.php?id=" + _contactID);
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
