/*
 * Resolves the folder for cached files. A caller-set custom path wins; otherwise a
 * FacebookDiscovery folder under local application data is built once and created if possible.
 * GetPath appends a file name to whichever folder applies.
 */
using System;
using System.IO;

namespace FacebookDiscovery.Facebook
{
    public static class FacebookDiscoveryCache
    {
        private static string _path = null;

        /// <summary>
        /// When non-empty, replaces the default folder, and that folder is never created here.
        /// </summary>
        public static string CustomCookiePath = string.Empty;

        public static string Path
        {
            get
            {
                if (!string.IsNullOrEmpty(FacebookDiscoveryCache.CustomCookiePath))
                {
                    return FacebookDiscoveryCache.CustomCookiePath;
                }
                else
                {
                    if (_path == null)
                    {
                        // _path must be set before EnsurePath runs, because EnsurePath reads Path;
                        // in the other order the getter would recurse.
                        _path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\FacebookDiscovery";
                        EnsurePath();
                    }
                    return _path;
                }
            }
        }

        private static void EnsurePath()
        {
            try
            {
                if (!Directory.Exists(Path))
                {
                    Directory.CreateDirectory(Path);
                }
            }
            catch
            {

            }

        }

        public static string GetPath(string name)
        {
            return Path + "\\" + name;
        }
    }
}
