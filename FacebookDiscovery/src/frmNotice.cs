/*
 * Builds a fixed-size window with two labels on a white face and an Ok button. A subclass passes
 * the title, heading and text to the protected constructor, and may relabel okButton or place its
 * own buttons beside it, as frmUpdate does.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// A notice: a heading, a line of text and an Ok button that closes it. frmTray, frmUpdate,
	/// frmAlertMode and frmAbout are notices.
	/// </summary>
	public class frmNotice : Window
	{
		private IContainer components;

		private Label label1;

		private Label label2;

		protected System.Windows.Forms.Button okButton;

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
			okButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.White;
			label1.Font = new System.Drawing.Font("Segoe UI", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label1.Location = new System.Drawing.Point(12, 40);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(260, 25);
			label1.TabIndex = 0;
			label1.Text = "";
			label2.BackColor = System.Drawing.Color.White;
			label2.Font = new System.Drawing.Font("Segoe UI", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label2.Location = new System.Drawing.Point(14, 70);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(400, 60);
			label2.TabIndex = 1;
			label2.Text = "";
			okButton.Location = new System.Drawing.Point(323, 138);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(99, 32);
			okButton.TabIndex = 2;
			okButton.Text = "Ok";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(okButton_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CanResize = false;
			base.ClientSize = new System.Drawing.Size(432, 180);
			base.Controls.Add(okButton);
			base.Controls.Add(label2);
			base.Controls.Add(label1);
			base.InnerFrame = false;
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmNotice";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// The texts are set after InitializeComponent, which leaves both labels empty.
		/// </summary>
		protected frmNotice(string title, string heading, string text)
		{
			InitializeComponent();
			Text = title;
			label1.Text = heading;
			label2.Text = text;
			TitleVisible = true;
			base.Paint += frmNotice_Paint;
			PositionRemember.CenterForm(this);
		}

		private void frmNotice_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(5, 30, base.Width - 11, base.Height - 35));
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
