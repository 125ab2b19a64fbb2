/*
 * Draws a tab background by three-slice scaling. Fixed 5 px caps come from the left and right of
 * the skin image, and a 25 px middle cell is stretched to fill the rest. The drawn height is
 * always 25 px, whatever h is.
 */
using System.Drawing;

namespace FacebookDiscovery.Forms.Tabs
{
    internal static class TabSkinDrawer
    {
        /// <summary>
        /// Source slices of the 75 px-wide strip implied by the offsets: left cap at 0-5, middle at
        /// 25-50, right cap at 70-75. The constants below are compile-time values, so their
        /// position after these initializers does not matter.
        /// </summary>
        static Rectangle leftSrc = new Rectangle(0, 0, CapWidth, SliceSize);
        static Rectangle middleSrc = new Rectangle(SliceSize, 0, SliceSize, SliceSize);
        static Rectangle rightSrc = new Rectangle(3 * SliceSize - CapWidth, 0, CapWidth, SliceSize);

        private const int SliceSize = 25;
        private const int CapWidth = 5;
        public static void Draw(Graphics g, Tab.TabState state, int x, int y, int w, int h)
        {
            Rectangle dstLeft = new Rectangle(x, y, CapWidth, SliceSize);
            // Example: x 10 and w 100 put the left cap at 10-15, the middle from 15 at 90 px wide,
            // and the right cap at 105-110.
            Rectangle dstMiddle = new Rectangle(x + CapWidth, y, w - 2 * CapWidth, SliceSize);
            Rectangle dstRight = new Rectangle(x + w - CapWidth, y, CapWidth, SliceSize);


            switch (state)
            {
                case Tab.TabState.Inactive:


                    g.DrawImage(Skin.TabInactive, dstLeft, leftSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabInactive, dstMiddle, middleSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabInactive, dstRight, rightSrc, GraphicsUnit.Pixel);


                    break;
                // Hover and Selected share the same skin image.
                case Tab.TabState.Hover:
                case Tab.TabState.Selected:
                    g.DrawImage(Skin.TabSelected, dstLeft, leftSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabSelected, dstMiddle, middleSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabSelected, dstRight, rightSrc, GraphicsUnit.Pixel);


                    break;
                case Tab.TabState.Attention:
                    g.DrawImage(Skin.TabAttention, dstLeft, leftSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabAttention, dstMiddle, middleSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabAttention, dstRight, rightSrc, GraphicsUnit.Pixel);


                    break;
            }
        }
    }
}
