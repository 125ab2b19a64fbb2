namespace FacebookDiscovery
{
	/// <summary>
	/// Names the program and the version that Updates compares against.
	/// </summary>
	public class frmAbout : frmNotice
	{
		/// <summary>
		/// The program's own version is the one an UpdateData is created with.
		/// </summary>
		public frmAbout()
			: base("About FacebookDiscovery", "FacebookDiscovery", "Version " + new UpdateData().Version)
		{
		}
	}
}
