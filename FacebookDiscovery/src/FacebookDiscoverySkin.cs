/*
 * Sets up the application-wide look of the forms library by copying embedded image resources and
 * one user setting into static members of FacebookDiscovery.Forms.Skin, and by choosing the text
 * rendering hint. It also supplies the folder where alert skins are kept. Load only writes static
 * state, so anything that reads those Skin members before it runs sees whatever they held earlier.
 * The AlertSkinDirectory getter builds its path once, caches it in a static field, and checks that
 * the folder exists on every read.
 */
using System;
using System.IO;

namespace FacebookDiscovery
{
    static class FacebookDiscoverySkin
    {
        /// <summary>
        /// The default AlertSkin name
        /// </summary>
        public static readonly string DefaultAlertSkinName = "Default";
        /// <summary>
        /// Stays null until AlertSkinDirectory is first read, then holds the built path for the
        /// rest of the process.
        /// </summary>
        private static string _alertSkinDirectory;

        /// <summary>
        /// Load the FacebookDiscovery skin
        /// </summary>
        public static void Load()
        {
            //Use the FacebookDiscovery forms skin file
            FacebookDiscovery.Forms.Skin.DefaultProfile = Properties.Resources.profile;
            // Each line replaces a static Skin member, so calling Load again simply overwrites the
            // members with the same resources.
            FacebookDiscovery.Forms.Skin.CloseButton = Properties.Resources.close_button;
            FacebookDiscovery.Forms.Skin.SoloCloseButton = Properties.Resources.closeButtonSolo;
            FacebookDiscovery.Forms.Skin.RestoreButton = Properties.Resources.restoreButton;
            FacebookDiscovery.Forms.Skin.MaxButton = Properties.Resources.max_button;
            FacebookDiscovery.Forms.Skin.MinButton = Properties.Resources.min_button;
            FacebookDiscovery.Forms.Skin.TopGradient = Properties.Resources.topgradient;
            FacebookDiscovery.Forms.Skin.DefaultWindowIcon = Properties.Resources.facebookdiscoveryicon;
            FacebookDiscovery.Forms.Skin.DefaultWindowIconImage = Properties.Resources.icon16x16;
            FacebookDiscovery.Forms.Skin.TabCloseButton = Properties.Resources.tab_closebutton;
            FacebookDiscovery.Forms.Skin.ExpandButton = Properties.Resources.expandButton;
            FacebookDiscovery.Forms.Skin.ContractButton = Properties.Resources.contractButton;
            FacebookDiscovery.Forms.Skin.ButtonInactive = Properties.Resources.textButton;
            FacebookDiscovery.Forms.Skin.ButtonDisabled = Properties.Resources.textButtonDisabled;
            FacebookDiscovery.Forms.Skin.ButtonDown = Properties.Resources.textButtonDown;
            FacebookDiscovery.Forms.Skin.ButtonHover = Properties.Resources.textButtonOver;
            FacebookDiscovery.Forms.Skin.ButtonInactiveFocused = Properties.Resources.textButtonInactiveFocused;
            FacebookDiscovery.Forms.Skin.NotificationsIcon = Properties.Resources.notificationsbg;
            FacebookDiscovery.Forms.Skin.SearchIcon = Properties.Resources.searchIcon;
            FacebookDiscovery.Forms.Skin.NotificationsImage = Properties.Resources.notificationsicon;
            // Unlike its neighbours, this value comes from Settings.Values rather than the
            // embedded resources, and it is the value read at the moment Load runs.
            FacebookDiscovery.Forms.Skin.FormShadows = Settings.Values.WindowShadows;
            FacebookDiscovery.Forms.Skin.RoundedBorder = Properties.Resources.roundedBorder;
            FacebookDiscovery.Forms.Skin.ComboBoxDown = Properties.Resources.comboBoxDown;
            FacebookDiscovery.Forms.Skin.ComboBoxOver = Properties.Resources.comboBoxOver;
            FacebookDiscovery.Forms.Skin.ComboGlyph = Properties.Resources.ComboGlyph;
            FacebookDiscovery.Forms.Skin.LogOutIcon = Properties.Resources.door_out;
            FacebookDiscovery.Forms.Skin.ListToggle = Properties.Resources.onlineofflinetoggle;
            FacebookDiscovery.Forms.Skin.GroupGradient = Properties.Resources.groupgradient;
            FacebookDiscovery.Forms.Skin.GroupBorder = Properties.Resources.groupborder;
            FacebookDiscovery.Forms.Skin.ContactHover = Properties.Resources.contacthover;
            FacebookDiscovery.Forms.Skin.FrameBackground = Properties.Resources.frameBackground;
            FacebookDiscovery.Forms.Skin.Frame50x50 = Properties.Resources.pictureFrame;
            FacebookDiscovery.Forms.Skin.InvisibleMenuItemIcon = Properties.Resources.InvisibleMenuItemIcon;
            FacebookDiscovery.Forms.Skin.IdleMenuItemIcon = Properties.Resources.IdleMenuItemIcon;
            FacebookDiscovery.Forms.Skin.OnlineMenuItemIcon = Properties.Resources.OnlineMenuItemIcon;
            FacebookDiscovery.Forms.Skin.ChangeProfilePictureMenuItem = Properties.Resources.ChangeProfilePictureMenuItem;

            // ClearTypeGridFit draws ClearType-smoothed glyphs fitted to the pixel grid, set here
            // on TextBlock for all of its uses.
            FacebookDiscovery.Forms.TextBlock.RenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        }

        /// <summary>
        /// Gets the FacebookDiscovery alert skin directory
        /// </summary>
        public static string AlertSkinDirectory
        {
            get
            {
                // The path is built only when the cache is null or empty. For example, if
                // LocalApplicationData is C:\Data, the result is C:\Data\FacebookDiscovery\Alert
                // Skins, joined with a Windows backslash.
                if (string.IsNullOrEmpty(_alertSkinDirectory))
                    _alertSkinDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\FacebookDiscovery\Alert Skins";

                // Existence is checked on every read, so a folder removed while the program runs
                // is created again on the next access.
                if (!Directory.Exists(_alertSkinDirectory))
                {
                    try
                    {
                        // Any exception, such as a lack of permission, is swallowed, so the
                        // returned path may point to a folder that does not exist and callers must
                        // not assume it does.
                        Directory.CreateDirectory(_alertSkinDirectory);
                    }
                    catch { }
                }

                return _alertSkinDirectory;
            }
        }
    }
}
