using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// RichTextBox for a conversation: coloured lines, inline pictures and keeping the newest line
    /// in view.
    /// </summary>
    public class DiscoveryRichText : RichTextBox
    {
        private ResizeParent _resizeParent;
        private int _updating;

        /// <summary>
        /// The next AppendLine starts no new line; set after clearing.
        /// </summary>
        public bool FirstLine { get; set; }

        public DiscoveryRichText()
        {
            FirstLine = true;
        }

        /// <summary>
        /// Lets the window be resized from its edges over this box.
        /// </summary>
        public void ActivateResizing()
        {
            if (_resizeParent == null)
                _resizeParent = new ResizeParent(this);
        }

        /// <summary>
        /// Holds layout and repaint until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            if (_updating++ == 0)
                SuspendLayout();
        }

        public void EndUpdate()
        {
            if (_updating == 0 || --_updating > 0)
                return;
            ResumeLayout();
            Invalidate();
        }

        /// <summary>
        /// Adds the text on a new line, in the colour and font, indented by indent pixels.
        /// </summary>
        public void AppendLine(string text, Color color, Font font, int indent)
        {
            if (!FirstLine && TextLength > 0)
                AppendText("\n");
            FirstLine = false;

            Select(TextLength, 0);
            SelectionFont = font;
            SelectionColor = color;
            SelectionIndent = indent;
            SelectedText = text;
        }

        /// <summary>
        /// Shows the end of the text. Scrolling to the caret may take the focus, which then goes to
        /// focusAfter (the input box).
        /// </summary>
        public void ScrollToBottom(Control focusAfter)
        {
            Select(TextLength, 0);
            ScrollToCaret();
            if (focusAfter != null && Focused)
                focusAfter.Focus();
        }

        /// <summary>
        /// Puts the image in as one character at the position, as a PNG picture in RTF, without
        /// the clipboard.
        /// </summary>
        public void InsertImage(Image image, int position)
        {
            byte[] png;
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }

            StringBuilder rtf = new StringBuilder();
            // Sizes: picw/pich in pixels, picwgoal/pichgoal in twips (15 per pixel at 96 dpi).
            rtf.AppendFormat(@"{{\rtf1{{\pict\pngblip\picw{0}\pich{1}\picwgoal{2}\pichgoal{3} ", image.Width, image.Height, image.Width * 15, image.Height * 15);
            foreach (byte b in png)
                rtf.Append(b.ToString("x2"));
            rtf.Append("}}");

            // The picture goes in at the start of a line of its own, which is then joined to the
            // line before: Mono's RichTextBox puts an RTF picture at the start of the line (and on
            // the last line adds a line break after it), the Windows one where it is asked to.
            Select(position, 0);
            SelectedText = "\n";
            int length = TextLength;
            Select(position + 1, 0);
            SelectedRtf = rtf.ToString();
            if (TextLength == length + 2)
            {
                Select(TextLength - 1, 1);
                SelectedText = string.Empty;
            }
            Select(position, 1);
            SelectedText = string.Empty;
        }
    }
}
