/*
 * Keeps the application's user preferences in one shared SettingsValues instance, which
 * Settings.Load reads from an XML file in the cache folder and Settings.Save writes back with
 * XmlSerializer. Load replaces Values with a new object, so code should read Settings.Values after
 * Load instead of holding an earlier reference. Colors and some paths are exposed through
 * XmlIgnore properties that convert to and from plain serialized fields. Window position entries
 * are stored in Values.WindowPositionData and are created on demand, and creating one saves the
 * whole file at once.
 */
using System;
using System.Drawing;
using System.Web;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace FacebookDiscovery
{
    static class Settings
    {
        /// <summary>
        /// Load replaces this object entirely. If no file loads, the SettingsValues field
        /// initializers below are the defaults.
        /// </summary>
        public static SettingsValues Values = new SettingsValues();
        /// <summary>
        /// Built from Cache.Path when the Settings class is first used.
        /// </summary>
        public static readonly string Path = Cache.Path + @"\Settings.xml";

        public static bool Win7
        {
            get
            {
                // Only version 6.1 exactly returns true. For example, 6.0 and 6.2 both return
                // false.
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                {
                    return true;
                }
                return false;
            }
        }

        public static void Load()
        {
            StreamReader reader = null;
            XmlSerializer serializer = null;
            // A missing or unreadable file is swallowed and Values keeps its field defaults. The
            // reader is closed on failure too.
            try
            {
                using (reader = new StreamReader(Path))
                {
                    serializer = new XmlSerializer(typeof(SettingsValues));
                    // The deserializer builds a fresh SettingsValues, so a field missing from the
                    // file keeps its initializer value (for example MessageAlert stays true)
                    // instead of falling to false.
                    Values = (SettingsValues)serializer.Deserialize(reader);
                }
            }
            catch
            {
            }

        }

        public static void Save()
        {
            StreamWriter writer = null;
            XmlSerializer serializer = null;

            // A failed write is reported, and the writer is closed on failure too. StreamWriter
            // truncates the file on open, so an error mid-serialize can leave a partial file that
            // the next Load rejects.
            try
            {
                using (writer = new StreamWriter(Path))
                {
                    serializer = new XmlSerializer(typeof(SettingsValues));
                    serializer.Serialize(writer, Values);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Your settings could not be saved: " + ex.Message, "FacebookDiscovery", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }

    [Serializable]
    public class SettingsValues
    {
        #region Visual Settings

        /// <summary>
        /// Color itself is not serialized. The value goes through DrawColorString as an "R,G,B"
        /// text.
        /// </summary>
        [XmlIgnore]
        public Color DrawColor { get { return DeserializeColor(DrawColorString); } set { DrawColorString = SerializeColor(value); } }
        [XmlIgnore]
        public Color CustomColor { get { return DeserializeColor(CustomColorString); } set { CustomColorString = SerializeColor(value); } }

        private string SerializeColor(Color c)
        {
            // Only the red, green and blue parts are written. For example, (1,84,160) becomes
            // "1,84,160", and alpha is dropped, so a round trip always gives an opaque color.
            return string.Format("{0},{1},{2}", c.R, c.G, c.B);
        }
        private Color DeserializeColor(string rgb)
        {
            try
            {
                // A null string or fewer than three parts throws, and the catch returns
                // Color.Empty. A part that is not a number parses to 0, so "x,84,160" gives
                // (0,84,160). A number such as 300 makes FromArgb throw, which also gives Empty.
                string[] parts = rgb.Split(new char[] { ',' });

                int r;
                int.TryParse(parts[0], out r);

                int g;
                int.TryParse(parts[1], out g);

                int b;
                int.TryParse(parts[2], out b);

                return Color.FromArgb(r, g, b);
            }
            catch
            {
                return Color.Empty;
            }
        }

        #endregion

        public bool MessageAlert = true;
        public bool MessageSound = true;

        public bool AllowEmoticons = true;

        public bool FirstDock;
        public bool OnlineAlert;
        public bool OfflineAlert;
        public bool IdleAlert;
        public bool IdleComeBackAlert;

        public string UserEmail;
        public string UserPassword;

        public bool ForceFullLogin = true;
        public bool WindowShadows;
        public bool MesssageRecall = true;
        public bool NotificationAlert = true;
        public bool ClearEventLogOut;

        public string UserImageEmail;
        public string UserImagePath50x50;
    

        public int ContactSort;
        public List<WindowPositionDataCache> WindowPositionData = new List<WindowPositionDataCache>();

        public int ContactImageSize;
        public string MessageReceivedSoundPath;
        public int MessageReceivedSound = 1;
        public int CloseContactList;
        public int UpdateMethod;
        public bool FBDiscoveryFan;
        public bool AutomaticMessageSave;
        public bool ContactListFirstNameOnly;
        public bool ShowStatusMessages;
        public bool ColorIsCustom;
        public bool MessageHistory = true;
        public bool ShowTrayInfo = true;

        /// <summary>
        /// This is the serialized backing field. The MessageLogDirectory property may rewrite it
        /// when it is read.
        /// </summary>
        public string MessageLogDirectoryXml;

        [XmlIgnore]
        public string MessageLogDirectory
        {
            // Reading this property can change the stored path and create folders as a side
            // effect.
            get
            {
                EnsureMessageLogDirectory();
                return MessageLogDirectoryXml;
            }
            set
            {
                MessageLogDirectoryXml = value;
                EnsureMessageLogDirectory();
            }
        }
        /// <summary>
        /// An empty path falls back to the Personal folder plus "Facebook Conversations". Folders
        /// are created only when AutomaticMessageSave is on, and creation errors are ignored. If
        /// the configured folder still does not exist, it is replaced with the default for good, so
        /// the path returned may not exist.
        /// </summary>
        private void EnsureMessageLogDirectory()
        {
            if (string.IsNullOrEmpty(MessageLogDirectoryXml))
            {
                MessageLogDirectoryXml = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Facebook Conversations";
            }
			if (!Directory.Exists(MessageLogDirectoryXml) && AutomaticMessageSave)
			{
				try
				{
					Directory.CreateDirectory(MessageLogDirectoryXml);
				}
				catch
				{
				}
			}
			if (!Directory.Exists(MessageLogDirectoryXml))
            {
                MessageLogDirectoryXml = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Facebook Conversations";
                if (!Directory.Exists(MessageLogDirectoryXml) && AutomaticMessageSave)
                {
                    try
                    {
                        Directory.CreateDirectory(MessageLogDirectoryXml);
                    }
                    catch
                    {
                    }
                }
            }
		}

        public string UpdateFilePath;
        public bool UpdateFileNextRun;
        public int CacheClear = 5;
        public DateTime LastCacheClear = DateTime.Now;
        /// <summary>
        /// These defaults use the "R,G,B" form that DeserializeColor parses.
        /// </summary>
        public string DrawColorString = "1,84,160";
        public string CustomColorString = "255,255,255";
        public bool IMWindowDisplayPics = true;
        public bool TellAboutFBD = true;
                       
        public bool AlertSound = true;        
        public string AlertSoundPath;
        public int AlertSoundIndex;
        public bool AlertModeInfo; 

        #region Inivisible Alert

        public bool InivisibleWarn;

        #endregion

        #region Idle Timer

        public bool IdleWarn;

        #endregion

        public bool ContactListSearchBox = true;
        public string Language = "English.ini";
        /// <summary>
        /// This field is public so that XmlSerializer writes it. AlertSkin wraps it.
        /// </summary>
        public string _alertSkin;

        public bool NotifyNew;
        public bool NotifyDeleted = true;

        public bool AlwaysOnTop; 

        [XmlIgnore]
        public string AlertSkin
        {
            get 
            {
                // A null or empty value is replaced with the default skin name and stored, so
                // later reads and saves carry that name.
                if (string.IsNullOrEmpty(_alertSkin))
                {
                    _alertSkin = FacebookDiscoverySkin.DefaultAlertSkinName;
                }
                return _alertSkin; 
            }
            set 
            { 
                _alertSkin = value; 
            }
        }
    }

    [Serializable]
    public class WindowPositionDataCache
    {
        /// <summary>
        /// Searches by exact, case-sensitive name, and the first match wins. On a miss it appends a
        /// blank entry and saves the whole settings file right away, so the caller always gets an
        /// entry that is already in the list.
        /// </summary>
        public static WindowPositionDataCache Find(string name)
        {
            foreach (WindowPositionDataCache window in Settings.Values.WindowPositionData)
            {
                if (window.Name == name)
                {
                    return window;
                }
            }
            WindowPositionDataCache entry = new WindowPositionDataCache();
            entry.Name = name;
            Settings.Values.WindowPositionData.Add(entry);
            Settings.Save();
            return entry;
        }

        public string Name;
        public bool Maximized;
        /// <summary>
        /// These stay null until a position or size is recorded, so a new entry from Find shows
        /// that nothing is stored yet.
        /// </summary>
        public Point? Location = null;
        public int? Width = null;
        public int? Height = null;
        public bool Docked;

    }
}
