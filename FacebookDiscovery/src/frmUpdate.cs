using System;
using System.Diagnostics;
using System.Drawing;

namespace FacebookDiscovery
{
	/// <summary>
	/// Tells that a newer version is available; Download opens its URL (the update page or file
	/// named in the update data) in the browser, Later closes the notice.
	/// </summary>
	public class frmUpdate : frmNotice
	{
		private System.Windows.Forms.Button downloadButton;

		/// <summary>
		/// The address Download opens; WindowManager sets it on every ShowUpdate.
		/// </summary>
		public string URL { get; set; }

		/// <summary>
		/// version is the new version's number, shown beside the one running now.
		/// </summary>
		public frmUpdate(int version)
			: base("FacebookDiscovery update", "A new version is available", string.Format("Version {0} (you have version {1})", version, new UpdateData().Version))
		{
			okButton.Text = "Later";
			downloadButton = new System.Windows.Forms.Button();
			downloadButton.Location = new Point(okButton.Left - 105, okButton.Top);
			downloadButton.Size = okButton.Size;
			downloadButton.Text = "Download";
			downloadButton.UseVisualStyleBackColor = true;
			downloadButton.Click += new EventHandler(downloadButton_Click);
			Controls.Add(downloadButton);
		}

		private void downloadButton_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(URL))
			{
				Process.Start(URL);
			}
			Close();
		}
	}
}
