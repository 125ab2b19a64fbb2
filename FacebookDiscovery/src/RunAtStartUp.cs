/*
 * Manages the current user's Run registry value, which starts the program at logon: Set adds or
 * removes it, Get reports it, and Ensure refreshes its path.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace FacebookDiscovery
{
	static class RunAtStartUp
	{
		public static void Ensure()
		{
			RegistryKey Key = null;
			// Any failure, including a missing Run key that leaves Key null, is swallowed.
			try
			{
				Key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
				// Only an existing entry is rewritten, so the path follows a moved executable
				// without re-enabling start-up.
				if (Key.GetValue("FacebookDiscovery") != null)
				{
					Key.SetValue("FacebookDiscovery", "\"" + Application.ExecutablePath + "\"");
				}
			}
			catch { }
			finally
			{
				if (Key != null) Key.Close();
			}
		}

		public static void Set(bool Start)
		{
			RegistryKey Key = null;
			try
			{
				Key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
				if (Start)
				{
					if (Key.GetValue("FacebookDiscovery") == null)
					{
						Key.SetValue("FacebookDiscovery", "\"" + Application.ExecutablePath + "\"");
					}
				}
				else
				{
					if (Key.GetValue("FacebookDiscovery") != null)
					{
						Key.DeleteValue("FacebookDiscovery");
					}
				}
			}
			finally
			{
				if (Key != null) Key.Close();
			}
		}

		public static bool Get()
		{
			bool Start = false;

			RegistryKey Key = null;
			try
			{
				Key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
				// Only a string value counts as enabled.
				if (Key.GetValue("FacebookDiscovery") is string)
				{
					Start = true;
				}
			}
			finally
			{
				if (Key != null) Key.Close();
			}

			return Start;
		}
	}
}
