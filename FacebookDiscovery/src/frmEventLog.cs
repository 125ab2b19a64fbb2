using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
	/// <summary>
	/// The event log window, one for the whole program: EventLog adds its rows (time, source,
	/// text) to logListView whether or not the window is shown. Closing it only hides it.
	/// </summary>
	public class frmEventLog : Forms.Window
	{
		private static frmEventLog _window;

		private IContainer components;

		internal DiscoveryListView logListView;

		private ColumnHeader timeColumnHeader;

		private ColumnHeader sourceColumnHeader;

		private ColumnHeader textColumnHeader;

		/// <summary>
		/// The one event log window; InitializeWindow must have run first.
		/// </summary>
		public static frmEventLog Window
		{
			get { return _window; }
		}

		/// <summary>
		/// Creates the window, still hidden, unless it exists already.
		/// </summary>
		public static void InitializeWindow()
		{
			if (_window == null || _window.IsDisposed)
			{
				_window = new frmEventLog();
			}
		}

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
			logListView = new FacebookDiscovery.Forms.DiscoveryListView();
			timeColumnHeader = new System.Windows.Forms.ColumnHeader();
			sourceColumnHeader = new System.Windows.Forms.ColumnHeader();
			textColumnHeader = new System.Windows.Forms.ColumnHeader();
			base.SuspendLayout();
			logListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			logListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[3]
			{
				timeColumnHeader,
				sourceColumnHeader,
				textColumnHeader
			});
			logListView.FullRowSelect = true;
			logListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			logListView.Location = new System.Drawing.Point(6, 29);
			logListView.Name = "logListView";
			logListView.Size = new System.Drawing.Size(508, 322);
			logListView.TabIndex = 0;
			logListView.UseCompatibleStateImageBehavior = false;
			logListView.View = System.Windows.Forms.View.Details;
			timeColumnHeader.Text = "Time";
			timeColumnHeader.Width = 70;
			sourceColumnHeader.Text = "Source";
			sourceColumnHeader.Width = 130;
			textColumnHeader.Text = "Event";
			textColumnHeader.Width = 300;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(520, 360);
			base.Controls.Add(logListView);
			base.Location = new System.Drawing.Point(0, 0);
			base.Name = "frmEventLog";
			Text = "Event log";
			base.ResumeLayout(false);
		}

		private frmEventLog()
		{
			InitializeComponent();
			TitleVisible = true;
			base.InnerFrame = false;
			base.Paint += frmEventLog_Paint;
			base.Resize += frmEventLog_Resize;
			base.FormClosing += frmEventLog_FormClosing;
			frmEventLog_Resize(this, new EventArgs());
			PositionRemember.CenterForm(this);
		}

		/// <summary>
		/// A user close hides the window so the log and its rows live on; other close reasons
		/// (Application.Exit, shutdown) let it close.
		/// </summary>
		private void frmEventLog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		/// <summary>
		/// The text column takes the width left after time and source.
		/// </summary>
		private void frmEventLog_Resize(object sender, EventArgs e)
		{
			logListView.Left = 6;
			logListView.Top = 29;
			logListView.Width = base.Width - 12;
			logListView.Height = base.Height - 35;
			logListView.Columns[2].Width = Math.Max(50, logListView.Width - logListView.Columns[0].Width - logListView.Columns[1].Width - 4);
		}

		private void frmEventLog_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.White, 5, 28, base.Width - 11, base.Height - 33);
		}
	}
}
