/*
 * Draws one piece of text inside its own rectangle with TextRenderer, trimming it with an ellipsis
 * by default. The font is held as a single Font object. Setting size, style or name builds a new
 * Font from the other two current values. When no font exists yet, the defaults are 10 points,
 * Regular and a face chosen by OS version.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FacebookDiscovery;

namespace FacebookDiscovery.Forms
{
    public class TextBlock : DiscoveryControl
    {
        /// <summary>
        /// Shared by every TextBlock; Draw swaps it into the Graphics only for its own call and
        /// then restores the previous hint.
        /// </summary>
        public static System.Drawing.Text.TextRenderingHint RenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

        private Font _Font;
        private int _glowAmount;
        private Color _glowColor;

        public Font Font
        {
            get { return _Font; }
            set { _Font = value; }
        }

        public Color Foreground
        {
            get;
            set;
        }

        public float FontSize
        {
            get
            {
                if (_Font == null)
                {
                    return 10.0F;
                }
                return _Font.Size;
            }
            // With no font yet, setting 12 gives a font built from FontName, 12 points and
            // Regular; each assignment replaces the whole Font object.
            set { _Font = new Font(FontName, value, FontStyle); }
        }

        public FontStyle FontStyle
        {
            get
            {
                if (_Font == null)
                {
                    return System.Drawing.FontStyle.Regular;
                }
                return _Font.Style;
            }
            set { _Font = new Font(FontName, FontSize, value); }
        }

        public string FontName
        {
            get
            {
                if (_Font == null)
                {
                    if (Environment.OSVersion.Version.Major == 5)
                    {
                        return "Verdana";
                    }
                    return "Segoe UI";
                }
                return _Font.Name;
            }
            set { if (value == null) { return; } _Font = new Font(value, FontSize, FontStyle); }
        }

        public TextFormatFlags TextFormat = TextFormatFlags.EndEllipsis;

        public TextBlock()
        {
        }

        public TextBlock(Control Parent, Rectangle Rect, string Text, Font Font, Color foreColor)
        {
            this.Freeze();
            this.Parent = Parent;
            this.Text = Text;
            this._Font = Font;
            this.Foreground = foreColor;

            this.X = Rect.X;
            this.Y = Rect.Y;
            this.Width = Rect.Width;
            this.Height = Rect.Height;

            this.UnFreeze(false);
        }

        public override void OnPaint(Graphics g)
        {
            Draw(g);
            base.OnPaint(g);
        }

        /// <summary>
        /// Draws nothing for empty text, a missing font or zero width. A font exists only once one
        /// has been assigned or a size, style or name has been set.
        /// </summary>
        public void Draw(Graphics g)
        {
            if (String.IsNullOrEmpty(this.Text))
            {
                return;
            }
            if (this._Font == null)
            {
                return;
            }
            if (this.Width == 0)
            {
                return;
            }

            System.Drawing.Text.TextRenderingHint oldHint = g.TextRenderingHint;
            g.TextRenderingHint = RenderingHint;

            Rectangle Rect = new Rectangle(this.X, this.Y, this.Width, this.Height);

            TextRenderer.DrawText(g, Text, _Font, Rect, this.Foreground, TextFormat);
            g.TextRenderingHint = oldHint;
        }


        /// <summary>
        /// Measures with the font alone, ignoring TextFormat and the current width, so ellipsis
        /// trimming is not reflected in the result.
        /// </summary>
        public Size Measure(Graphics g)
        {
            return TextRenderer.MeasureText(Text, _Font);
        }
    }
}
