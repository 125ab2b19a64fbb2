/*
 * Shows the cached contact list in a details list view (name, last-seen text, and whether the
 * contact still has the user) and opens the selected contact's profile page through Process.Start.
 * The constructor subscribes to the client's logout event, creates the profile button, runs
 * InitializeComponent, and then lays out the controls by hand. Resize positions the button and the
 * list relative to the form's size. Load fills the rows from the contact cache, reads live status
 * from the client, and closes the form if no rows result; FormClosed unsubscribes and drops the
 * client.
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
	public class frmContactListManager : Window
	{
		private IContainer components;

		private ListView listView1;

		private ColumnHeader columnHeader1;

		private ColumnHeader columnHeader2;

		private ColumnHeader columnHeader3;

		private FacebookClient _client;

		private ImageTextButton _viewProfileButton;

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
			listView1 = new System.Windows.Forms.ListView();
			columnHeader1 = new System.Windows.Forms.ColumnHeader();
			columnHeader2 = new System.Windows.Forms.ColumnHeader();
			columnHeader3 = new System.Windows.Forms.ColumnHeader();
			base.SuspendLayout();
			listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[3]
			{
				columnHeader1,
				columnHeader2,
				columnHeader3
			});
			listView1.FullRowSelect = true;
			listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			listView1.Location = new System.Drawing.Point(76, 95);
			listView1.MultiSelect = false;
			listView1.Name = "listView1";
			listView1.Size = new System.Drawing.Size(465, 282);
			listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
			listView1.TabIndex = 0;
			listView1.UseCompatibleStateImageBehavior = false;
			listView1.View = System.Windows.Forms.View.Details;
			columnHeader1.Text = "Name";
			columnHeader1.Width = 120;
			columnHeader2.Text = "Last seen";
			columnHeader2.Width = 140;
			columnHeader3.Text = "Has you";
			columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			columnHeader3.Width = 80;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(587, 416);
			base.Controls.Add(listView1);
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmContactListManager";
			Text = "Friend manager";
			base.Load += new System.EventHandler(frmContactListManager_Load);
			base.ResumeLayout(false);
		}

		public frmContactListManager(FacebookClient client)
		{
			if (client == null)
			{
				throw new NullReferenceException("frmContactListManager cannot be passed a null client");
			}
			_client = client;
			_client.LoggedOut += _client_LoggedOut;
			base.Paint += frmContactListManager_Paint;
			base.Resize += frmContactListManager_Resize;
			base.FormClosed += frmContactListManager_FormClosed;
			// The button must exist before InitializeComponent sets ClientSize, because Resize
			// reads _viewProfileButton.
			_loadControls();
			InitializeComponent();
			// Font scaling at the end of InitializeComponent moves the list after Resize laid it out.
			frmContactListManager_Resize(this, EventArgs.Empty);
			TitleVisible = true;
			base.InnerFrame = false;
			PositionRemember.CenterForm(this);
		}

		private void _loadControls()
		{
			_viewProfileButton = new ImageTextButton();
			_viewProfileButton.Text = "View profile";
			_viewProfileButton.Image = Resources.friendManager_Facebook;
			_viewProfileButton.Width = 120;
			_viewProfileButton.Height = 30;
			_viewProfileButton.Parent = this;
			_viewProfileButton.Click += _viewProfileButton_Click;
		}

		/// <summary>
		/// MultiSelect is false, so at most one profile opens. Each Tag is the ContactCacheItem
		/// stored by Load.
		/// </summary>
		private void _viewProfileButton_Click(MouseEventArgs e)
		{
			foreach (ListViewItem selectedItem in listView1.SelectedItems)
			{
				ContactCacheItem contactCacheItem = selectedItem.Tag as ContactCacheItem;
				Process.Start("http://www.facebook.com/profile.php?id=" + contactCacheItem.ID);
			}
		}

		/// <summary>
		/// The event can arrive off the UI thread. BeginInvoke re-enters this handler on the form's
		/// thread before calling Close.
		/// </summary>
		private void _client_LoggedOut()
		{
			if (base.InvokeRequired)
			{
				BeginInvoke(new ParameterlessEventHandler(_client_LoggedOut));
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Unsubscribing stops a later logout from calling Close on an already closed form.
		/// </summary>
		private void frmContactListManager_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_client != null)
			{
				_client.LoggedOut -= _client_LoggedOut;
				_client = null;
			}
		}

		/// <summary>
		/// For a form 600 wide, the list is 588 wide and the columns are 200, 200 and 150. The
		/// button sits 8 pixels above the bottom edge.
		/// </summary>
		private void frmContactListManager_Resize(object sender, EventArgs e)
		{
			_viewProfileButton.X = 8;
			_viewProfileButton.Y = base.Height - _viewProfileButton.Height - 8;
			listView1.Left = 6;
			listView1.Top = 29;
			listView1.Width = base.Width - 12;
			listView1.Height = base.Height - 72;
			listView1.Columns[0].Width = base.Width / 2 - 100;
			listView1.Columns[1].Width = base.Width / 2 - 100;
			listView1.Columns[2].Width = 150;
		}

		/// <summary>
		/// Paints the white client area below the title strip, behind the list, which starts one
		/// pixel further in at (6, 29).
		/// </summary>
		private void frmContactListManager_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, 5, 28, base.Width - 11, base.Height - 33);
		}

		private void frmContactListManager_Load(object sender, EventArgs e)
		{
			foreach (ContactCacheItem cacheItem in Cache.Contacts.ContactList)
			{
				// Cache entries without a name are skipped and get no row.
				if (string.IsNullOrEmpty(cacheItem.Name))
				{
					continue;
				}
				Contact contact = _client.Contacts.Find(cacheItem.ID);
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = cacheItem.Name;
				// The "Never" check comes first, so the live status is consulted only for contacts
				// seen at least once. Offline contacts show month/day/year with a 12-hour time.
				if (cacheItem.LastSeen == ContactCacheItem.NeverSeen)
				{
					listViewItem.SubItems.Add("Never");
				}
				else if (contact.Status != ContactStatus.Offline)
				{
					listViewItem.SubItems.Add("Online now");
				}
				else
				{
					listViewItem.SubItems.Add(cacheItem.LastSeen.ToString("MM/dd/yyyy h:mm tt"));
				}
				// HasDeleted fills the "Has you" column, with "No" for contacts who removed the
				// user.
				if (cacheItem.HasDeleted)
				{
					listViewItem.SubItems.Add("No");
				}
				else
				{
					listViewItem.SubItems.Add("Yes");
				}
				listViewItem.Tag = cacheItem;
				listView1.Items.Add(listViewItem);
			}
			// An empty list shows a message and closes the form; otherwise the first row is
			// preselected so the button has a target.
			if (listView1.Items.Count == 0)
			{
				MessageBox.Show(this, "There are no contacts in your contact list.", "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Close();
			}
			else if (listView1.Items.Count > 0)
			{
				listView1.Items[0].Selected = true;
			}
			_updateButtons();
		}

		/// <summary>
		/// Enables the button only while the list has rows.
		/// </summary>
		private void _updateButtons()
		{
			_viewProfileButton.Enabled = listView1.Items.Count > 0;
		}
	}
}
