using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using FacebookDiscovery.Facebook;
using FacebookDiscovery.Forms;

namespace FacebookDiscovery
{
    static class Program
    {
        /// <summary>
        /// The appSettings key in FacebookDiscovery.exe.config holding the Facebook server address.
        /// </summary>
        private const string ServerAddressSetting = "FacebookServer";

        /// <summary>
        /// Settings must be loaded before anything reads Settings.Values, the language directory
        /// before the language file, and the skin before the first control is made.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Cache.EnsurePath();
            Settings.Load();

            // An update downloaded during the last run starts in place of the program.
            if (Settings.Values.UpdateFileNextRun && File.Exists(Settings.Values.UpdateFilePath))
            {
                Settings.Values.UpdateFileNextRun = false;
                Settings.Save();
                Process.Start(Settings.Values.UpdateFilePath);
                return;
            }

            RunAtStartUp.Ensure();

            Language.Directory = Path.Combine(Application.StartupPath, "Languages");
            Language.File = Settings.Values.Language;

            FacebookDiscoverySkin.Load();

            Cache.ClearCorruptImageFiles();
            Cache.AutoClear();

            // Without the setting the library keeps its own default address.
            string serverAddress = ConfigurationManager.AppSettings[ServerAddressSetting];
            if (!string.IsNullOrEmpty(serverAddress))
            {
                FacebookClient.ServerAddress = serverAddress;
            }

            Application.Run(new frmContactList());
        }
    }
}
