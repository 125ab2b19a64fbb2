namespace FacebookDiscovery
{
	/// <summary>
	/// Shown once, the first time the contact list is closed: the program goes on running in the tray.
	/// </summary>
	public class frmTray : frmNotice
	{
		public frmTray()
			: base("FacebookDiscovery", "Still running", "FacebookDiscovery keeps running in the notification area. Click its icon there to show the contact list again, or right-click it and choose Exit to quit.")
		{
		}
	}
}
