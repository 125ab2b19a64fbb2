/*
 * Reads the skin list fresh from disk when the window opens and again after every add, so it shows
 * what the directory holds rather than what was added in this session. Each .fdas file is parsed
 * with AlertSkin.FromFile both to list it and before copying it in, and only files that parse are
 * shown or installed. The window has a fixed size and is centred by PositionRemember.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// Lists the alert skins installed in FacebookDiscoverySkin.AlertSkinDirectory (one .fdas file
	/// each) and installs more by copying chosen skin files there. The settings window lists the
	/// same files by name.
	/// </summary>
	public class frmAlertSkinBrowser : Window
	{
		private IContainer components;

		private ListView skinListView;

		private ColumnHeader skinColumnHeader;

		private ColumnHeader nameColumnHeader;

		private System.Windows.Forms.Button addButton;

		private System.Windows.Forms.Button closeButton;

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
			skinListView = new System.Windows.Forms.ListView();
			skinColumnHeader = new System.Windows.Forms.ColumnHeader();
			nameColumnHeader = new System.Windows.Forms.ColumnHeader();
			addButton = new System.Windows.Forms.Button();
			closeButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			skinListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			skinListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[2]
			{
				skinColumnHeader,
				nameColumnHeader
			});
			skinListView.FullRowSelect = true;
			skinListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			skinListView.Location = new System.Drawing.Point(6, 29);
			skinListView.MultiSelect = false;
			skinListView.Name = "skinListView";
			skinListView.Size = new System.Drawing.Size(420, 220);
			skinListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			skinListView.TabIndex = 0;
			skinListView.UseCompatibleStateImageBehavior = false;
			skinListView.View = System.Windows.Forms.View.Details;
			skinColumnHeader.Text = "Skin";
			skinColumnHeader.Width = 200;
			nameColumnHeader.Text = "Name";
			nameColumnHeader.Width = 200;
			addButton.Location = new System.Drawing.Point(9, 258);
			addButton.Name = "addButton";
			addButton.Size = new System.Drawing.Size(99, 32);
			addButton.TabIndex = 1;
			addButton.Text = "Add skin...";
			addButton.UseVisualStyleBackColor = true;
			addButton.Click += new System.EventHandler(addButton_Click);
			closeButton.Location = new System.Drawing.Point(323, 258);
			closeButton.Name = "closeButton";
			closeButton.Size = new System.Drawing.Size(99, 32);
			closeButton.TabIndex = 2;
			closeButton.Text = "Close";
			closeButton.UseVisualStyleBackColor = true;
			closeButton.Click += new System.EventHandler(closeButton_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CanResize = false;
			base.ClientSize = new System.Drawing.Size(432, 300);
			base.Controls.Add(closeButton);
			base.Controls.Add(addButton);
			base.Controls.Add(skinListView);
			base.InnerFrame = false;
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmAlertSkinBrowser";
			Text = "Alert skins";
			base.ResumeLayout(false);
		}

		public frmAlertSkinBrowser()
		{
			InitializeComponent();
			TitleVisible = true;
			base.Paint += frmAlertSkinBrowser_Paint;
			// Runs after InitializeComponent, which creates skinListView, so the list is filled
			// before the window is first shown.
			_loadSkins();
			PositionRemember.CenterForm(this);
		}

		/// <summary>
		/// One row per skin file that reads as an AlertSkin: the file name without ".fdas" (what
		/// the settings window offers) and the skin's own name. Unreadable files are left out.
		/// </summary>
		private void _loadSkins()
		{
			skinListView.Items.Clear();

			// With no skin directory the list stays empty, and adding a skin then fails in
			// File.Copy and is reported by the catch below.
			if (!Directory.Exists(FacebookDiscoverySkin.AlertSkinDirectory))
			{
				return;
			}

			foreach (string file in Directory.GetFiles(FacebookDiscoverySkin.AlertSkinDirectory, "*.fdas"))
			{
				AlertSkin skin = AlertSkin.FromFile(file);
				if (skin == null)
				{
					continue;
				}
				// The list sorts ascending, so rows appear in file-name order whatever order
				// GetFiles returns the files in.
				ListViewItem item = new ListViewItem(Path.GetFileNameWithoutExtension(file));
				item.SubItems.Add(skin.Name);
				skinListView.Items.Add(item);
			}
		}

		/// <summary>
		/// Copies each chosen file that reads as an AlertSkin into the skin directory, replacing a
		/// skin of the same file name; any other file is reported and skipped.
		/// </summary>
		private void addButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "Alert skins (*.fdas)|*.fdas";
			ofd.Title = "Select alert skin files";
			ofd.Multiselect = true;

			if (ofd.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			foreach (string file in ofd.FileNames)
			{
				if (AlertSkin.FromFile(file) == null)
				{
					MessageBox.Show(this, Path.GetFileName(file) + " is not an alert skin.", "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					continue;
				}
				try
				{
					File.Copy(file, FacebookDiscoverySkin.AlertSkinDirectory + "\\" + Path.GetFileName(file), true);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, Path.GetFileName(file) + " could not be added: " + ex.Message, "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}

			// Reloaded once after the whole batch, so rows for the copied files appear even when
			// other files in the batch were rejected or failed to copy.
			_loadSkins();
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void frmAlertSkinBrowser_Paint(object sender, PaintEventArgs e)
		{
			// Paints the white face inside the window frame; the list sits at 6,29, one pixel
			// inside this face.
			e.Graphics.FillRectangle(Brushes.White, 5, 28, base.Width - 11, base.Height - 33);
		}
	}
}
