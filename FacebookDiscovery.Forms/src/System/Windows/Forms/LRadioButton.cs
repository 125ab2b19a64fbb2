/*
 * Wraps CheckBox, Button, Label and RadioButton so their captions come from Language.T, called
 * with "Lang", the control Name and the last assigned Text as the default. Each class hides Text
 * and Name with new members and refreshes the caption when either is set, when the parent changes
 * and when Language raises LanguageChanged. The check box and button keep their current caption
 * when the lookup returns null or empty, while the label and radio button put the stored default
 * back. Each class subscribes to the static LanguageChanged event in its constructor and
 * unsubscribes in Dispose.
 */
using System;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public class LCheckBox : CheckBox
    {
        string _defaultText;
        /// <summary>
        /// Because Text is hidden with new, a caption set through a CheckBox or Control reference
        /// bypasses this setter, so it is neither stored as the default nor translated.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Stores the fallback before translation so a missing entry does not leave a blank
                // caption, then translates, so a Name set earlier keeps its translation.
                _defaultText = value;
                base.Text = value;
                this._updateText();
            }
        }

        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                // Translation runs when Name or Text is set, so they may be assigned in either
                // order.
                this._updateText();
            }
        }

        /// <summary>
        /// Calls T with the current Name and the stored default; a null or empty result leaves
        /// whatever caption is already showing.
        /// </summary>
        void _updateText()
        {
            string result = FacebookDiscovery.Forms.Language.T("Lang", this.Name, this._defaultText);
            if (!string.IsNullOrEmpty(result))
            {
                base.Text = result;
            }
        }

        public LCheckBox()
        {
            this.ParentChanged += new EventHandler(LCheckBox_ParentChanged);
            // The static event holds this instance until Dispose unsubscribes it.
            FacebookDiscovery.Forms.Language.LanguageChanged += new EventHandler(Language_LanguageChanged);
        }

        /// <summary>
        /// The removal matches the constructor's subscription because delegates built from the same
        /// instance method on the same object compare equal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                FacebookDiscovery.Forms.Language.LanguageChanged -= new EventHandler(Language_LanguageChanged);
            base.Dispose(disposing);
        }

        void Language_LanguageChanged(object sender, EventArgs e)
        {
            this._updateText();
        }

        /// <summary>
        /// ParentChanged triggers a refresh, so the caption is translated again when the control is
        /// added to a container or moved between containers.
        /// </summary>
        void LCheckBox_ParentChanged(object sender, EventArgs e)
        {
            this._updateText();
        }
    }

    /// <summary>
    /// Translated the same way as LCheckBox: a lookup that comes back empty keeps the current
    /// caption.
    /// </summary>
    public class LButton : Button
    {
        string _defaultText;
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                _defaultText = value;
                base.Text = value;
                this._updateText();
            }
        }

        /// <summary>
        /// As with Text, assigning Name through a base-typed reference skips the refresh.
        /// </summary>
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                this._updateText();
            }
        }

        void _updateText()
        {
            string result = FacebookDiscovery.Forms.Language.T("Lang", this.Name, this._defaultText);
            if (!string.IsNullOrEmpty(result))
            {
                base.Text = result;
            }
        }

        public LButton()
        {
            this.ParentChanged += new EventHandler(LButton_ParentChanged);
            FacebookDiscovery.Forms.Language.LanguageChanged += new EventHandler(Language_LanguageChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                FacebookDiscovery.Forms.Language.LanguageChanged -= new EventHandler(Language_LanguageChanged);
            base.Dispose(disposing);
        }

        void Language_LanguageChanged(object sender, EventArgs e)
        {
            this._updateText();
        }

        void LButton_ParentChanged(object sender, EventArgs e)
        {
            this._updateText();
        }
    }

    /// <summary>
    /// Translated like LCheckBox, except that an empty lookup restores the stored default text
    /// instead of keeping the current caption.
    /// </summary>
    public class LLabel : Label
    {
        string _defaultText;
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this._defaultText = value;
                this._updateText();
            }
        }

        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                this._updateText();
            }
        }

        /// <summary>
        /// Example: with Text "Send", a lookup that returns an empty string shows "Send". If T
        /// returns "Senden", that is shown, and a later empty answer after a language change
        /// switches the caption back to "Send".
        /// </summary>
        void _updateText()
        {
            string result = FacebookDiscovery.Forms.Language.T("Lang", this.Name, this._defaultText);
            if (!string.IsNullOrEmpty(result))
            {
                base.Text = result;
            }
            else
            {
                base.Text = _defaultText;
            }
        }

        public LLabel()
        {
            this.ParentChanged += new EventHandler(LLabel_ParentChanged);
            FacebookDiscovery.Forms.Language.LanguageChanged += new EventHandler(Language_LanguageChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                FacebookDiscovery.Forms.Language.LanguageChanged -= new EventHandler(Language_LanguageChanged);
            base.Dispose(disposing);
        }

        void Language_LanguageChanged(object sender, EventArgs e)
        {
            this._updateText();
        }

        void LLabel_ParentChanged(object sender, EventArgs e)
        {
            this._updateText();
        }
    }

    /// <summary>
    /// Behaves like LLabel: it translates by Name and falls back to the stored default when the
    /// lookup is empty.
    /// </summary>
    public class LRadioButton : RadioButton
    {
        string _defaultText;
        /// <summary>
        /// I am now setting the default text
        /// So if the LanguageFile does not containt it,
        /// this textblock will not be wiped clean.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this._defaultText = value;
                this._updateText();
            }
        }

        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                this._updateText();
            }
        }

        void _updateText()
        {
            string result = FacebookDiscovery.Forms.Language.T("Lang", this.Name, this._defaultText);
            if (!string.IsNullOrEmpty(result))
            {
                base.Text = result;
            }
            else
            {
                base.Text = _defaultText;
            }
        }

        public LRadioButton()
        {
            this.ParentChanged += new EventHandler(LRadioButton_ParentChanged);
            FacebookDiscovery.Forms.Language.LanguageChanged += new EventHandler(Language_LanguageChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                FacebookDiscovery.Forms.Language.LanguageChanged -= new EventHandler(Language_LanguageChanged);
            base.Dispose(disposing);
        }

        void Language_LanguageChanged(object sender, EventArgs e)
        {
            this._updateText();
        }

        void LRadioButton_ParentChanged(object sender, EventArgs e)
        {
            this._updateText();
        }
    }
}
