using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Toolbar button showing one icon, centred, on a rounded background that darkens for hover
    /// and press. The size is set by the caller.
    /// </summary>
    public class ImageButton : Button
    {
        private readonly Image _icon;

        /// <summary>
        /// Draws the background only while hovered or pressed.
        /// </summary>
        public bool HideWhenNoMouseOver;

        /// <summary>
        /// Moves the icon down by this many pixels.
        /// </summary>
        public int ImageYOffet;

        public ImageButton(Image image, Control parent)
        {
            _icon = image;
            Parent = parent;
            Width = image.Width;
            Height = image.Height;
        }

        public override void OnButtonStateChanged(State newState)
        {
            Invalidate();
        }

        public override void OnPaint(Graphics g)
        {
            int alpha = 0;
            if (ButtonState == State.Hover)
                alpha = 40;
            else if (ButtonState == State.Pressed)
                alpha = 80;
            else if (!HideWhenNoMouseOver)
                alpha = 15;

            if (alpha > 0)
            {
                SmoothingMode mode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(X, Y, Width - 1, Height - 1), 3))
                using (Brush brush = new SolidBrush(Color.FromArgb(alpha, 0, 0, 0)))
                {
                    g.FillPath(brush, path);
                }
                g.SmoothingMode = mode;
            }

            int x = X + (Width - _icon.Width) / 2;
            int y = Y + (Height - _icon.Height) / 2 + ImageYOffet;
            if (ButtonState == State.Disabled)
                ControlPaint.DrawImageDisabled(g, _icon, x, y, Color.Transparent);
            else
                g.DrawImage(_icon, x, y, _icon.Width, _icon.Height);

            base.OnPaint(g);
        }
    }
}
