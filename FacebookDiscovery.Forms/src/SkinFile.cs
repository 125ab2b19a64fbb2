/*
 * Holds a skin's background colour, image and placement style, and paints an image into a
 * rectangle according to a BackgroundStyle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FacebookDiscovery.Forms
{
    public class SkinFile
    {
        /// <summary>
        /// Defaults to black when no skin colour is assigned.
        /// </summary>
        public Color BackgroundColor = System.Drawing.Color.Black;
        public Image Background;
        public BackgroundStyle BackgroundStlye;

        /// <summary>
        /// A null image draws nothing. No style except HorizontalStretch scales the image; the
        /// others keep its own size and only choose the position from rect, so an image larger than
        /// rect extends past its left or top edge for right, centre or bottom placements.
        /// </summary>
        public static void PaintBackgroundImage(Graphics g, System.Drawing.Image image, Rectangle rect, BackgroundStyle style)
        {
            if (image == null)
                return;

            switch (style)
            {
                // The texture brush repeats the image to cover the whole rectangle.
                case BackgroundStyle.Tile:
                    using (var brush = new System.Drawing.TextureBrush(image))
                    {
                        brush.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
                        g.FillRectangle(brush, rect);
                    }
                    break;
                case BackgroundStyle.HorizontalStretch:
                    // Width is stretched to the rectangle, but the image keeps its own height.
                    g.DrawImage(image, rect.X, rect.Y, rect.Width, image.Height);
                    break;
                case BackgroundStyle.TopLeft:
                    g.DrawImage(image, rect.X, rect.Y, image.Width, image.Height);
                    break;
                case BackgroundStyle.TopCenter:
                    // With X 0, Width 300 and a 100 px image, x is 100.
                    g.DrawImage(image, rect.X + rect.Width / 2 - (image.Width / 2), rect.Y, image.Width, image.Height);
                    break;
                case BackgroundStyle.TopRight:
                    g.DrawImage(image, rect.Right - image.Width, rect.Y, image.Width, image.Height);
                    break;
                case BackgroundStyle.BottomLeft:
                    // Bottom positions are rect.Bottom minus the image height.
                    g.DrawImage(image, rect.X, rect.Bottom - image.Height, image.Width, image.Height);
                    break;
                case BackgroundStyle.BottomRight:
                    g.DrawImage(image, rect.Right - image.Width, rect.Bottom - image.Height, image.Width, image.Height);
                    break;
                case BackgroundStyle.BottomCenter:
                    g.DrawImage(image, rect.X + rect.Width / 2 - (image.Width / 2), rect.Bottom - image.Height, image.Width, image.Height);
                    break;
                // Values outside the defined members throw ArgumentOutOfRangeException instead of
                // drawing nothing.
                default:
                    throw new System.ArgumentOutOfRangeException("style");
            }
        }


    }
}
