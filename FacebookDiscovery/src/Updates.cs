/*
 * Checks for a newer version by downloading an XML description into the cache folder and comparing
 * it with the version built into this code. Check starts the download, and its completion handler
 * deserializes the file into UpdateData and picks one of three paths: open a forced-update web
 * page, download an .exe update, or raise UpdateAvailable. CheckDone and _downloadingUpdate are
 * static state shared by both handlers, so a check completes at most once per run. The settings
 * record the update file's path and whether it may be run next time.
 */
namespace FacebookDiscovery
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.ComponentModel;
    
    using FacebookDiscovery.Facebook;

    #endregion

    /// <summary>
    /// XmlSerializer fills these public fields from the downloaded XML, so their initial values are
    /// this build's own defaults, and a fresh instance gives the running version.
    /// </summary>
    [Serializable]
    public class UpdateData
    {
        public int Version = 40110;
        public string UpdateURL = "http://updates.example/update/";

        public bool ForcedUpdate = false;
        public string ForcedUpdateUrl = null;
    }

    internal static class Updates
    {
        /// <summary>
        /// Set only after a downloaded file has been parsed, so a failed download or parse leaves
        /// it false and a later Check call can try again.
        /// </summary>
        private static bool CheckDone = false;

        // Event
        public delegate void UpdateAvailableHandler(string URL, int version);
        public static event UpdateAvailableHandler UpdateAvailable;

        public static void Check()
        {
            // When UpdateMethod is 2, no check is made.
            if (Settings.Values.UpdateMethod == 2) return;
            if (CheckDone) return;

            string xmlPath = Cache.Path + "\\Update.xml";
            try
            {
                // Removing the old copy keeps a stale file from being read if the new download
                // fails.
                if (File.Exists(xmlPath))
                    File.Delete(xmlPath);
                webClient = new System.Net.WebClient();
                webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
                webClient.DownloadFileAsync(new Uri("http://updates.example/update.xml"), xmlPath);
            }
            catch { }
        }

        private static System.Net.WebClient webClient;
        private static bool _downloadingUpdate = false;

        /// <summary>
        /// Any exception is swallowed, which leaves CheckDone false.
        /// </summary>
        static void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (CheckDone) return;

            UpdateData data = null;
            StreamReader reader = null;
            XmlSerializer formatter = null;
            string xmlPath = Cache.Path + "\\Update.xml";

            try
            {
                using (reader = new StreamReader(xmlPath))
                {
                    formatter = new XmlSerializer(typeof(UpdateData));
                    data = (UpdateData)formatter.Deserialize(reader);
                }

                if (!_downloadingUpdate && data != null)
                {
                    UpdateData current = new UpdateData();
                    // For example, a downloaded Version of 40111 beats the default 40110 and goes
                    // on, while an equal or lower value does nothing.
                    if (data.Version > current.Version)
                    {
                        if (data.ForcedUpdate && !string.IsNullOrEmpty(data.ForcedUpdateUrl))
                        {
                            // Only a web page is opened, so the downloaded data cannot name a program or command.
                            Uri page;
                            if (Uri.TryCreate(data.ForcedUpdateUrl, UriKind.Absolute, out page) && (page.Scheme == Uri.UriSchemeHttp || page.Scheme == Uri.UriSchemeHttps))
                                Process.Start(page.AbsoluteUri);
                        }
                        else if ((Settings.Values.UpdateMethod == 0) && data.UpdateURL.EndsWith(".exe"))
                        {
                            System.Net.WebClient updateDownloader = new System.Net.WebClient();
                            updateDownloader.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(updateDownloader_DownloadFileCompleted);
                            // The file name is the text after the last slash, so
                            // ".../files/setup.exe" is saved as Cache.Path plus "\setup.exe".
                            Settings.Values.UpdateFilePath = Cache.Path + "\\" + data.UpdateURL.Substring(data.UpdateURL.LastIndexOf("/") + 1);
                            // Saved as false before the download starts, so an interrupted
                            // download is never marked ready.
                            Settings.Values.UpdateFileNextRun = false;
                            Settings.Save();
                            updateDownloader.DownloadFileAsync(new Uri(data.UpdateURL), Settings.Values.UpdateFilePath);
                            // Stops a repeated completion event from starting a second download.
                            _downloadingUpdate = true;
                        }
                        else
                        {
                            if(UpdateAvailable != null)
                                UpdateAvailable(data.UpdateURL, data.Version);
                        }
                    }
                }
                CheckDone = true;
                File.Delete(xmlPath);
            }
            catch { }
        }

        static void updateDownloader_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download leaves UpdateFileNextRun false.
            if (e.Error != null || e.Cancelled) return;
            Settings.Values.UpdateFileNextRun = true;
            Settings.Save();
        }
    }
}
