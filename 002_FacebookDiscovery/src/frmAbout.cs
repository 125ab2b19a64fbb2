using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// Names the program and the version that Updates compares against.
	/// </summary>
	public class frmAbout : Window
	{
		private IContainer components;

		private Label nameLabel;

		private Label versionLabel;

		private System.Windows.Forms.Button okButton;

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
			nameLabel = new System.Windows.Forms.Label();
			versionLabel = new System.Windows.Forms.Label();
			okButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			nameLabel.AutoSize = true;
			nameLabel.BackColor = System.Drawing.Color.White;
			nameLabel.Font = new System.Drawing.Font("Segoe UI", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			nameLabel.Location = new System.Drawing.Point(12, 40);
			nameLabel.Name = "nameLabel";
			nameLabel.Size = new System.Drawing.Size(170, 25);
			nameLabel.TabIndex = 0;
			nameLabel.Text = "FacebookDiscovery";
			versionLabel.AutoSize = true;
			versionLabel.BackColor = System.Drawing.Color.White;
			versionLabel.Font = new System.Drawing.Font("Segoe UI", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			versionLabel.Location = new System.Drawing.Point(14, 68);
			versionLabel.Name = "versionLabel";
			versionLabel.Size = new System.Drawing.Size(100, 17);
			versionLabel.TabIndex = 1;
			versionLabel.Text = "Version";
			okButton.Location = new System.Drawing.Point(219, 100);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(99, 32);
			okButton.TabIndex = 2;
			okButton.Text = "Ok";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(okButton_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CanResize = false;
			base.ClientSize = new System.Drawing.Size(328, 142);
			base.Controls.Add(okButton);
			base.Controls.Add(versionLabel);
			base.Controls.Add(nameLabel);
			base.InnerFrame = false;
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmAbout";
			Text = "About FacebookDiscovery";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public frmAbout()
		{
			InitializeComponent();
			TitleVisible = true;
			// The program's own version is the one an UpdateData is created with.
			versionLabel.Text = "Version " + new UpdateData().Version;
			base.Paint += frmAbout_Paint;
			PositionRemember.CenterForm(this);
		}

		private void frmAbout_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(5, 30, base.Width - 11, base.Height - 35));
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
