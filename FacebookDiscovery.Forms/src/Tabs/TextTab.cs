/*
 * A tab that draws its caption over the tab skin, centred in a text block with a white glow and
 * inset by left and right padding.
 */
using System.Drawing;

namespace FacebookDiscovery.Forms.Tabs
{
    public class TextTab : Tab
    {
        public int TextLeftPadding { get; set; }
        public int TextRightPadding { get; set; }
        public int TextTopMargin { get; set; }
        public Color TextColor { get; set; }

        protected TextBlockPlus _textBlock;


        public TextTab()
        {
            TextColor = Color.Black;
            TextLeftPadding = 4;
            TextRightPadding = 4;
            TextTopMargin = -20;

            _textBlock = new TextBlockPlus();
            _textBlock.Glow(3, Color.White);
            _textBlock.Foreground = Color.Black;
            _textBlock.Alignment = StringAlignment.Center;
            _textBlock.LineAlignment = StringAlignment.Center;
        }

        public TextTab(string text) : this()
        {
            Text = text;
        }

        /// <summary>
        /// Keeps the text block's text in step with the control's Text.
        /// </summary>
        public new string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                _textBlock.Text = value;
            }
        }
        protected override void OnPaint(Graphics g)
        {
            base.OnPaint(g);
            // The text area is inset by the paddings horizontally and uses the full height minus
            // 2.
            _textBlock.X = X + TextLeftPadding;
            _textBlock.Y = Y;
            _textBlock.Width = Width - TextLeftPadding - TextRightPadding;
            _textBlock.Height = Height - 2;

            // A new 9 pt font in the family of the host's parent is created on every paint and the
            // previous font is disposed, so the caption follows that control's font.
            Font oldFont = _textBlock.Font;
            _textBlock.Font = new Font(Parent.Parent.Font.FontFamily, 9, FontStyle.Regular);
            if (oldFont != null)
                oldFont.Dispose();
            _textBlock.Foreground = TextColor;
            _textBlock.Draw(g);
        }
    }
}
