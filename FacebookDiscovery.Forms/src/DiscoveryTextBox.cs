using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// TextBox that shows a grey cue banner while it is empty and has no focus.
    /// </summary>
    public class DiscoveryTextBox : TextBox
    {
        private string _cueBannerText;

        public string CueBannerText
        {
            get { return _cueBannerText; }
            set { _cueBannerText = value; Invalidate(); }
        }

        /// <summary>
        /// Setting the text it already has raises no TextChanged, as on Windows; Mono's TextBox
        /// raises it again (for example for null on an empty box).
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if ((value ?? string.Empty) != base.Text)
                    base.Text = value;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>
        /// The banner is drawn over the box after it has painted itself.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == (int)WinMsgConstants.WM_PAINT && TextLength == 0 && !Focused && !string.IsNullOrEmpty(_cueBannerText))
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, _cueBannerText, Font, ClientRectangle, SystemColors.GrayText, BackColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl);
                }
            }
        }
    }
}
