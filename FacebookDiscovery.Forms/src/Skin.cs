/*
 * Holds, as static fields, the images and the current SkinFile that controls read when they draw,
 * so one assignment here changes what every later paint uses. Most image fields start as the blank
 * resource image, so drawing code that reads them before a skin fills them in gets an image
 * instead of null. Setting SkinFile pushes its background color to DiscoveryFormSkinManager,
 * invalidates all windows and records the skin in AvaiableSkins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FacebookDiscovery.Forms;
using FacebookDiscovery;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    public static class Skin
    {
        public static bool FormShadows = false;

         /// <summary>
         /// These six fields have no initializer and stay null until assigned, so code that draws
         /// them must allow for null.
         /// </summary>
         public static Image Frame50x50;

        public static Image InvisibleMenuItemIcon;
        public static Image IdleMenuItemIcon;
        public static Image OnlineMenuItemIcon;
        public static Image ChangeProfilePictureMenuItem;
        public static Image ViewNotificationsMenuImage;

        /// <summary>
        /// Assigning the current skin again returns at once without redrawing. A null skin leaves
        /// DrawColor as it was but still invalidates every window. Switching to A, then B, then A
        /// again adds each skin to AvaiableSkins only once.
        /// </summary>
        public static SkinFile SkinFile {
            get { return _skinFile; }
            set {
                if (_skinFile == value)
                {
                    return;
                }
                _skinFile = value;

                if (_skinFile != null)
                {
                    DiscoveryFormSkinManager.DrawColor = _skinFile.BackgroundColor;
                }

                DiscoveryFormSkinManager.InvalidateAllWindows();

                if (!AvaiableSkins.Contains(SkinFile))
                {
                    AvaiableSkins.Add(SkinFile);
                }
            }


        }

        public static Image Online8X8 = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image Idle8X8 = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image Offline8X8 = FacebookDiscovery.Forms.Properties.Resources.blank;


        public static Image TopGradient = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image CloseButton = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image SoloCloseButton = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image MinButton = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image MaxButton = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image RestoreButton = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image DefaultProfile = FacebookDiscovery.Forms.Properties.Resources.blank;

        /// <summary>
        /// Unlike the image beside it, the window icon starts out null.
        /// </summary>
        public static Icon DefaultWindowIcon = null;
        public static Image DefaultWindowIconImage = FacebookDiscovery.Forms.Properties.Resources.blank;


        public static Image ComboBoxDown = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ComboBoxOver = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ComboGlyph = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image LogOutIcon = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image TabCloseButton = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image ExpandButton = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ContractButton = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image NotificationsIcon = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image NotificationsImage = FacebookDiscovery.Forms.Properties.Resources.blank;

        /// <summary>
        /// Cap and middle images for tabs; DiscoveryTab stretches the middle image to fill the
        /// width between the caps and takes its height from tab_active_left.
        /// </summary>
        public static Image tab_active_middle = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image tab_active_right = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image tab_inactive_right = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image tab_active_left = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image tab_inactive_left = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image tab_inactive_middle = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image FrameBackground = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image RoundedBorder = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image ButtonDown = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ButtonHover = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ButtonDisabled = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ButtonInactive = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ButtonInactiveFocused = FacebookDiscovery.Forms.Properties.Resources.blank;


        /// <summary>
        /// Declared as Bitmap, so any replacement must be a Bitmap and not just any Image.
        /// </summary>
        public static Bitmap SearchIcon = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image GroupGradient = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image GroupBorder = FacebookDiscovery.Forms.Properties.Resources.blank;

        public static Image ContactHover = FacebookDiscovery.Forms.Properties.Resources.blank;
        public static Image ListToggle = FacebookDiscovery.Forms.Properties.Resources.blank;

        /// <summary>
        /// Only grows: the SkinFile setter adds to it, and nothing in this class removes entries.
        /// </summary>
        public readonly static List<SkinFile> AvaiableSkins = new List<SkinFile>();


        /// <summary>
        /// Public, but writing it directly skips the setter, so DrawColor, window invalidation and
        /// the AvaiableSkins entry are not updated.
        /// </summary>
        public static SkinFile _skinFile = null;
    }


}
