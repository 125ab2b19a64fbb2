/*
 * Paints a compact, clickable one-line strip that stands in for a hidden ShareBox2 editor sharing
 * the same parent window. A click asks that editor to expand from the strip. When the editor
 * raises ShareAvailable, the text goes first to this strip's own subscribers and then becomes the
 * strip's caption. Hiding the strip or changing its width is passed on to the editor.
 */
#region

using System.Drawing;
using System.Drawing.Text;
using System;
using System.Windows.Forms;

#endregion

namespace FacebookDiscovery.Forms
{
    public class ShareBox : DiscoveryControl
    {
        /// <summary>
        /// Created hidden in the constructor; ClearText and ShareText only forward to it.
        /// </summary>
        private ShareBox2 expandedShareBox;

        private SizableImageSectionDrawer Painter;

        /// <summary>
        /// When empty, OnPaint shows the localized prompt instead.
        /// </summary>
        public string WhatsOnMindOverride = String.Empty;

        public event ShareBox2.ShareAvailableHandler ShareAvailable;

        public ShareBox(Window parent)
            : base()
        {
            expandedShareBox = new ShareBox2();
            expandedShareBox.Parent = parent;
            expandedShareBox.Visible = false;
            expandedShareBox.ShareAvailable += expandedShareBox_ShareAvailable;
            Visible = false;
            Parent = parent;
            Painter = new SizableImageSectionDrawer(this, Skin.RoundedBorder, 5);
            ToolTipText = Language.T("Lang", "WhatsOnMind", "What's on your mind?");
            Cursor = Cursors.Hand;
        }

        public override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Invalidate();
        }

        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Invalidate();
        }

        void expandedShareBox_ShareAvailable(string share)
        {
            // The delegate is copied first, so a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            ShareBox2.ShareAvailableHandler handler = ShareAvailable;
            if (handler != null)
            {
                handler(share);
            }
            WhatsOnMindOverride = share;
            Invalidate();
        }

        public override void OnPaint(Graphics g)
        {
            base.OnPaint(g);
            // The rounded border is drawn only while the pointer is over the strip, which is why
            // mouse enter and leave both invalidate.
            if (MouseIn)
            {
                Painter.control_Paint(g);
            }
            // The Graphics is shared with other drawing, so its hint is saved here and restored at
            // the end.
            TextRenderingHint h = g.TextRenderingHint;
            g.TextRenderingHint = TextBlock.RenderingHint;
            using (Font font = new Font(Parent.Font.FontFamily, 9))
            {
                // Text is inset 4 pixels on each side and cut with an ellipsis on one line; for
                // example, a 200-wide strip at X gets a 192-wide box starting at X+4.
                TextRenderer.DrawText(g, string.IsNullOrEmpty(WhatsOnMindOverride) ? Language.T("Lang", "WhatsOnMind", "What's on your mind?") : WhatsOnMindOverride,
                                      font, new Rectangle(X + 4, Y, Width - 8, Height), Color.FromArgb(200, 255, 255, 255),
                                      TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
            g.TextRenderingHint = h;
        }

        public override void OnClick(MouseEventArgs e)
        {
            expandedShareBox.Expand(this);
            base.OnClick(e);
        }

        public void ClearText()
        {
            expandedShareBox.ClearText();
        }

        public string ShareText
        {
            set { expandedShareBox.ShareText = value; }
        }

        public new bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                // Hiding also hides the expanded box, but showing does not show it.
                if (!value)
                {
                    expandedShareBox.Visible = false;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// These members hide rather than override the base ones, so setting Width or Visible
        /// through a DiscoveryControl reference skips the expanded box.
        /// </summary>
        public new int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                // The expanded box is kept one pixel wider; for example, 200 gives 201.
                expandedShareBox.Width = value + 1;
            }
        }
    }
}
