/*
 * Keeps the image cache folder under the user's local application data, which the static
 * constructor fixes once, along with a shared ContactCache. EnsurePath creates the folder and
 * passes its path to ProfilePicture. ClearCorruptImageFiles deletes only tiny .jpg files.
 * AutoClear deletes every .jpg after the configured number of days, then records the time and
 * saves settings. Each method swallows I/O errors.
 */
using System;
using FacebookDiscovery.Forms;
using System.IO;

namespace FacebookDiscovery
{
    static class Cache
    {
        internal static string Path;


        #region ctor

        static Cache()
        {
            // Both values are set before any member is used, so Path is never null when read.
            Path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\FacebookDiscovery";
            Contacts = new ContactCache();
        }


        #endregion

        #region methods


        public static ContactCache Contacts { get; private set; }

        public static void EnsurePath()
        {
            try
            {
                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);
            }
            catch { }
            // This runs even when creating the folder failed, so later file work may still find no
            // folder.
            ProfilePicture.CachePath = Path;
        }
        public static void ClearCorruptImageFiles()
        {
            // looking for any CORRUPT (i.e. <10 bytes) images and kill them;
            try
            {
                string[] files = System.IO.Directory.GetFiles(Cache.Path, "*.jpg");
                System.IO.FileInfo fi;

                foreach (string file in files)
                {
                    fi = new FileInfo(file);
                    // Example: a 4-byte file is deleted, while a 10-byte file is kept.
                    if (fi.Length < 10)
                    {
                        try
                        {
                            // Each delete has its own catch, so one locked file doesn't stop the
                            // rest.
                            System.IO.File.Delete(file);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        public static void AutoClear()
        {
            try
            {
                // A zero or negative interval becomes 5 days, and Settings.Save below stores that
                // value too.
                if (Settings.Values.CacheClear <= 0)
                    Settings.Values.CacheClear = 5;
                // Example: last clear 6.2 days ago with interval 5 gives 6.2 >= 5, so every .jpg
                // is deleted.
                if ((DateTime.Now - Settings.Values.LastCacheClear).TotalDays >= Settings.Values.CacheClear)
                {
                    string[] files = System.IO.Directory.GetFiles(Cache.Path, "*.jpg");
                    foreach (string file in files)
                    {
                        try
                        {
                            System.IO.File.Delete(file);
                        }
                        catch { }
                    }
                    // The time is stored even if some deletes failed, so those files wait for the
                    // next interval.
                    Settings.Values.LastCacheClear = DateTime.Now;
                    Settings.Save();
                }
            }
            catch { }
        }

        #endregion
    }
}
