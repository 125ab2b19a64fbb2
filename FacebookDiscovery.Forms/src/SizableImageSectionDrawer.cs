/*
 * Draws an image as a resizable frame by cutting it into a 3×3 grid of source rectangles and
 * painting each piece into the matching part of a target rectangle. Corners keep their source
 * size, edges stretch along one axis and the center stretches both ways. The grid is either equal
 * thirds of the image or square corners of a given size, and whether _cornerSize has a value picks
 * which layout Paint uses. When built with a control, the drawer hooks that control's Paint event
 * and fills the control's bounds; when built from an image alone, it draws only through explicit
 * Paint calls.
 */
#region

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace FacebookDiscovery.Forms
{
    public class SizableImageSectionDrawer
    {
        #region Section Rectangles

        private Rectangle _topLeft;
        private Rectangle _topMiddle;
        private Rectangle _topRight;

        private Rectangle _middleLeft;
        private Rectangle _middleMiddle;
        private Rectangle _middleRight;

        private Rectangle _bottomLeft;
        private Rectangle _bottomMiddle;
        private Rectangle _bottomRight;

        #endregion

        #region Properties

        private DiscoveryControl _control;
        /// <summary>
        /// Section sizes for the equal-thirds layout; they stay zero when a corner size is given.
        /// </summary>
        private int _sectionWidth;
        private int _sectionHeight;
        /// <summary>
        /// Set only by the corner-size constructor, and it selects the corner branch in Paint.
        /// </summary>
        private int? _cornerSize;
        /// <summary>
        /// The nine source rectangles come from the image passed to the constructor, so assigning
        /// an image of another size later keeps the old grid.
        /// </summary>
        public Image Image { get; set; }
        /// <summary>
        /// Suppresses only the event-driven control_Paint; direct Paint calls still draw.
        /// </summary>
        public bool Invisible { get; set; }

        #endregion

        public SizableImageSectionDrawer(DiscoveryControl control, Image image)
        {
            Image = image;

            _control = control;
            // Integer division: a 31×31 image gives 10×10 sections and leaves the last pixel
            // column and row unused.
            _sectionWidth = image.Width/3;
            _sectionHeight = image.Height/3;
            _topLeft = new Rectangle(0, 0, _sectionWidth, _sectionHeight);
            _topMiddle = new Rectangle(_sectionWidth, 0, _sectionWidth, _sectionHeight);
            _topRight = new Rectangle(_sectionWidth*2, 0, _sectionWidth, _sectionHeight);

            _middleLeft = new Rectangle(0, _sectionHeight, _sectionWidth, _sectionHeight);
            _middleMiddle = new Rectangle(_sectionWidth, _sectionHeight, _sectionWidth, _sectionHeight);
            _middleRight = new Rectangle(_sectionWidth*2, _sectionHeight, _sectionWidth, _sectionHeight);

            _bottomLeft = new Rectangle(0, _sectionHeight*2, _sectionWidth, _sectionHeight);
            _bottomMiddle = new Rectangle(_sectionWidth, _sectionHeight*2, _sectionWidth, _sectionHeight);
            _bottomRight = new Rectangle(_sectionWidth*2, _sectionHeight*2, _sectionWidth, _sectionHeight);
            // The control may be null here; then no Paint hook is attached and control_Paint draws
            // nothing.
            if (control != null)
            {
                control.Paint += control_Paint;
            }
        }

        /// <summary>
        /// No control is stored, so drawing happens only through Paint with explicit bounds.
        /// </summary>
        public SizableImageSectionDrawer(Image image)
        {
            Image = image;

            _sectionWidth = image.Width/3;
            _sectionHeight = image.Height/3;
            _topLeft = new Rectangle(0, 0, _sectionWidth, _sectionHeight);
            _topMiddle = new Rectangle(_sectionWidth, 0, _sectionWidth, _sectionHeight);
            _topRight = new Rectangle(_sectionWidth*2, 0, _sectionWidth, _sectionHeight);

            _middleLeft = new Rectangle(0, _sectionHeight, _sectionWidth, _sectionHeight);
            _middleMiddle = new Rectangle(_sectionWidth, _sectionHeight, _sectionWidth, _sectionHeight);
            _middleRight = new Rectangle(_sectionWidth*2, _sectionHeight, _sectionWidth, _sectionHeight);

            _bottomLeft = new Rectangle(0, _sectionHeight*2, _sectionWidth, _sectionHeight);
            _bottomMiddle = new Rectangle(_sectionWidth, _sectionHeight*2, _sectionWidth, _sectionHeight);
            _bottomRight = new Rectangle(_sectionWidth*2, _sectionHeight*2, _sectionWidth, _sectionHeight);
        }

        public SizableImageSectionDrawer(DiscoveryControl control, Image image, int cornerSize)
        {
            Image = image;

            _control = control;
            _cornerSize = cornerSize;
            _topLeft = new Rectangle(0, 0, cornerSize, cornerSize);
            // Edges and center take whatever lies between the corners; for example, a 20×20 image
            // with cornerSize 5 gives a top middle of (5,0,10,5) and a center of (5,5,10,10).
            _topMiddle = new Rectangle(cornerSize, 0, image.Width - (cornerSize*2), cornerSize);
            _topRight = new Rectangle(image.Width - cornerSize, 0, cornerSize, cornerSize);

            _middleLeft = new Rectangle(0, cornerSize, cornerSize, Image.Height - (cornerSize*2));
            _middleMiddle = new Rectangle(cornerSize, cornerSize, Image.Width - (cornerSize*2), image.Height - (cornerSize*2));
            _middleRight = new Rectangle(Image.Width - cornerSize, cornerSize, cornerSize, Image.Height - (cornerSize*2));

            _bottomLeft = new Rectangle(0, Image.Height - cornerSize, cornerSize, cornerSize);
            _bottomMiddle = new Rectangle(cornerSize, Image.Height - cornerSize, image.Width - (cornerSize*2), cornerSize);
            _bottomRight = new Rectangle(Image.Width - cornerSize, Image.Height - cornerSize, cornerSize, cornerSize);
            if (control != null)
            {
                control.Paint += control_Paint;
            }
        }

        /// <summary>
        /// Serves as the control's Paint handler and is also called directly from ShareBox.OnPaint;
        /// the frame fills the control's X, Y, Width and Height.
        /// </summary>
        internal void control_Paint(Graphics g)
        {
            // Returns early, so a drawer with no control or marked Invisible paints nothing.
            if (Invisible || _control == null)
            {
                return;
            }
            Paint(g, _control.X, _control.Y, _control.Width, _control.Height);
        }

        public void Paint(Graphics g, int x, int y, int width, int height)
        {
            // Destinations are placed so the nine pieces tile the target exactly: middle width and
            // height are the target size minus two corners, so a target smaller than two corners
            // gives negative sizes.
            if (_cornerSize.HasValue)
            {
                g.DrawImage(Image, new Rectangle(x, y, _topLeft.Width, _topLeft.Height), _topLeft, GraphicsUnit.Pixel);
                // With cornerSize 5 and a target 100 wide at x, the top edge covers x+5 to x+95
                // (90 wide) and the top-right corner starts at x+95.
                g.DrawImage(Image, new Rectangle(x + _cornerSize.Value, y, width - _cornerSize.Value*2, _cornerSize.Value), _topMiddle,
                            GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + width - _cornerSize.Value, y, _cornerSize.Value, _cornerSize.Value), _topRight,
                            GraphicsUnit.Pixel);

                g.DrawImage(Image, new Rectangle(x, y + _cornerSize.Value, _cornerSize.Value, height - _cornerSize.Value*2), _middleLeft,
                            GraphicsUnit.Pixel);
                g.DrawImage(Image,
                            new Rectangle(x + _cornerSize.Value, y + _cornerSize.Value, width - _cornerSize.Value*2,
                                          height - _cornerSize.Value*2), _middleMiddle, GraphicsUnit.Pixel);
                g.DrawImage(Image,
                            new Rectangle(x + width - _cornerSize.Value, y + _cornerSize.Value, _cornerSize.Value, height - _cornerSize.Value*2),
                            _middleRight, GraphicsUnit.Pixel);

                // Bottom corners reuse the top-left size, which equals cornerSize in both
                // dimensions.
                g.DrawImage(Image, new Rectangle(x, y + height - _cornerSize.Value, _topLeft.Width, _topLeft.Height), _bottomLeft,
                            GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + _cornerSize.Value, y + height - _cornerSize.Value, width - _cornerSize.Value*2, _cornerSize.Value),
                            _bottomMiddle, GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + width - _cornerSize.Value, y + height - _cornerSize.Value, _cornerSize.Value, _cornerSize.Value),
                            _bottomRight, GraphicsUnit.Pixel);
            }
            else
            {
                // In equal-thirds mode, corners are drawn at section size; for example, 10-pixel
                // sections in a 60×40 target leave a 40×20 stretched center at (x+10, y+10).
                g.DrawImage(Image, new Rectangle(x, y, _sectionWidth, _sectionHeight), _topLeft, GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + _sectionWidth, y, width - _sectionWidth*2, _sectionHeight), _topMiddle, GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + width - _sectionWidth, y, _sectionWidth, _sectionHeight), _topRight, GraphicsUnit.Pixel);

                g.DrawImage(Image, new Rectangle(x, y + _sectionHeight, _sectionWidth, height - _sectionHeight*2), _middleLeft,
                            GraphicsUnit.Pixel);
                g.DrawImage(Image,
                            new Rectangle(x + _sectionWidth, y + _sectionHeight, width - _sectionWidth*2, height - _sectionHeight*2), _middleMiddle,
                            GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + width - _sectionWidth, y + _sectionHeight, _sectionWidth, height - _sectionHeight*2),
                            _middleRight, GraphicsUnit.Pixel);

                g.DrawImage(Image, new Rectangle(x, y + height - _sectionHeight, _sectionWidth, _sectionHeight), _bottomLeft, GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + _sectionWidth, y + height - _sectionHeight, width - _sectionWidth*2, _sectionHeight),
                            _bottomMiddle, GraphicsUnit.Pixel);
                g.DrawImage(Image, new Rectangle(x + width - _sectionWidth, y + height - _sectionHeight, _sectionWidth, _sectionHeight),
                            _bottomRight, GraphicsUnit.Pixel);
            }
        }
    }
}
