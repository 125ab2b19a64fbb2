using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// Tells that a newer version is available; Download opens its URL (the update page or file
	/// named in the update data) in the browser.
	/// </summary>
	public class frmUpdate : Window
	{
		private IContainer components;

		private Label label1;

		private Label versionLabel;

		private System.Windows.Forms.Button downloadButton;

		private System.Windows.Forms.Button laterButton;

		/// <summary>
		/// The address Download opens; WindowManager sets it on every ShowUpdate.
		/// </summary>
		public string URL { get; set; }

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
			versionLabel = new System.Windows.Forms.Label();
			downloadButton = new System.Windows.Forms.Button();
			laterButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.White;
			label1.Font = new System.Drawing.Font("Segoe UI", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label1.Location = new System.Drawing.Point(12, 40);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(260, 25);
			label1.TabIndex = 0;
			label1.Text = "A new version is available";
			versionLabel.AutoSize = true;
			versionLabel.BackColor = System.Drawing.Color.White;
			versionLabel.Font = new System.Drawing.Font("Segoe UI", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			versionLabel.Location = new System.Drawing.Point(14, 68);
			versionLabel.Name = "versionLabel";
			versionLabel.Size = new System.Drawing.Size(200, 17);
			versionLabel.TabIndex = 1;
			versionLabel.Text = "Version";
			downloadButton.Location = new System.Drawing.Point(9, 108);
			downloadButton.Name = "downloadButton";
			downloadButton.Size = new System.Drawing.Size(99, 32);
			downloadButton.TabIndex = 2;
			downloadButton.Text = "Download";
			downloadButton.UseVisualStyleBackColor = true;
			downloadButton.Click += new System.EventHandler(downloadButton_Click);
			laterButton.Location = new System.Drawing.Point(259, 108);
			laterButton.Name = "laterButton";
			laterButton.Size = new System.Drawing.Size(99, 32);
			laterButton.TabIndex = 3;
			laterButton.Text = "Later";
			laterButton.UseVisualStyleBackColor = true;
			laterButton.Click += new System.EventHandler(laterButton_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CanResize = false;
			base.ClientSize = new System.Drawing.Size(368, 150);
			base.Controls.Add(laterButton);
			base.Controls.Add(downloadButton);
			base.Controls.Add(versionLabel);
			base.Controls.Add(label1);
			base.InnerFrame = false;
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmUpdate";
			Text = "FacebookDiscovery update";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// version is the new version's number, shown beside the one running now.
		/// </summary>
		public frmUpdate(int version)
		{
			InitializeComponent();
			TitleVisible = true;
			versionLabel.Text = string.Format("Version {0} (you have version {1})", version, new UpdateData().Version);
			base.Paint += frmUpdate_Paint;
			PositionRemember.CenterForm(this);
		}

		private void frmUpdate_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(5, 30, base.Width - 11, base.Height - 35));
		}

		private void downloadButton_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(URL))
			{
				Process.Start(URL);
			}
			Close();
		}

		private void laterButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
