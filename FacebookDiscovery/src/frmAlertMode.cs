namespace FacebookDiscovery
{
	/// <summary>
	/// Shown once, the first time browser mode is turned on: what the mode does and how to leave it.
	/// </summary>
	public class frmAlertMode : frmNotice
	{
		public frmAlertMode()
			: base("Browser mode", "Browser mode is on", "The contact list and message windows are hidden; messages and contact events appear as alerts. Click the FacebookDiscovery icon in the notification area to leave browser mode.")
		{
		}
	}
}
