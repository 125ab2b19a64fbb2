/*
 * Serves translated UI text from INI language files through the Win32 profile-string API. Setting
 * Directory and File builds the path of the active language file, and setting File also points the
 * fallback at English.ini in the same directory and raises LanguageChanged. T looks a key up in
 * the active file and, if the result is empty, in English.ini, using the caller's default text
 * there. LoadComboBox fills a ComboBox through T.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using FacebookDiscovery;

namespace FacebookDiscovery.Forms
{
    public static class Language
    {
        private static string _path = string.Empty;
        private static string _directory = string.Empty;
        private static string _file = string.Empty;
        private static string _englishPath;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath); 

        public static event EventHandler LanguageChanged;

        public static string Directory
        {
            get { return _directory; }
            // Only the active path is rebuilt here: the English.ini path and the event depend on
            // File, so Directory must be set before File.
            set { _directory = value; _path = Directory + "\\" + File; }
        }
        
        public static string File
        {
            get { return _file; }
            set
            {
                _file = value;
                _path = Directory + "\\" + File;
                _englishPath = Directory + "\\English.ini";
                // Raised after both paths are updated, so handlers that call T read the new file.
                OnLanguageChanged();
            }
        }

        private static void OnLanguageChanged()
        {
            if (LanguageChanged == null) return;
            LanguageChanged(null, new EventArgs());
        }

        /// <summary>
        /// Load ComboBox from language file
        /// </summary>
        /// <param name="control">ComboBox</param>
        /// <param name="itemCount">Number of items</param>
        public static void LoadComboBox(ComboBox control, int itemCount)
        {
            control.Items.Clear();
            // For example, a control named cboMode with itemCount 3 reads keys cboMode0, cboMode1
            // and cboMode2; a key missing from both files adds an empty item.
            for (int i = 0; i < itemCount; i++)
            {
                // <controlName><index>
                control.Items.Add(T("Lang", control.Name + i, ""));
            }
        }

        /// <summary>
        /// Translate string to language
        /// </summary>
        public static string T(string cat, string name, string defaultText)
        {
            
            StringBuilder temp = new StringBuilder(255);
            // The empty default makes a missing key, or an empty value, show up as an empty
            // result. Values longer than the 255-character buffer come back cut short.
            GetPrivateProfileString(cat, name, "", temp, 255, _path);
            // string not found use default English text in English.ini
            if (temp.Length == 0) GetPrivateProfileString(cat, name, defaultText, temp, 255, _englishPath);
            return temp.ToString();
        }


    }
}
