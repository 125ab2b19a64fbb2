/*
 * Draws an optional image 6 pixels inside the left edge of a TextButton, centred down and greyed
 * while disabled, over what the base class painted, and gives a TextLeft moved past that image.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// TextButton with an image before its text.
    /// </summary>
    public class ImageTextButton : TextButton
    {
        private Image _image;

        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        protected override int TextLeft
        {
            // With an image, for example X = 10 and a 16-pixel-wide image, this is 10 + 6 + 16 =
            // 32; without one it is X.
            get { return _image == null ? X : X + 6 + _image.Width; }
        }

        public override void OnPaint(Graphics g)
        {
            base.OnPaint(g);

            if (_image == null)
                return;
            int y = Y + (Height - _image.Height) / 2;
            if (ButtonState == State.Disabled)
                ControlPaint.DrawImageDisabled(g, _image, X + 6, y, Color.Transparent);
            else
                g.DrawImage(_image, X + 6, y, _image.Width, _image.Height);
        }
    }
}
