using System.Drawing;

namespace FacebookDiscovery.Forms.Tabs
{
    internal static class TabSkinDrawer
    {
        static Rectangle leftSrc = new Rectangle(0, 0, 5, TabRect);
        static Rectangle middleSrc = new Rectangle(TabRect, 0, TabRect, TabRect);
        static Rectangle rightSrc = new Rectangle(3 * TabRect - TabRectTabLeftStuff, 0, TabRectTabLeftStuff, TabRect);

        private const int TabRect = 25;
        private const int TabRectTabLeftStuff = 5;
        public static void Draw(Graphics g, Tab.TabState state, int x, int y, int w, int h)
        {
            Rectangle dstLeft = new Rectangle(x, y, TabRectTabLeftStuff, TabRect);
            Rectangle dstMiddle = new Rectangle(x + TabRectTabLeftStuff, y, w - 2 * TabRectTabLeftStuff, TabRect);
            Rectangle dstRight = new Rectangle(x + w - TabRectTabLeftStuff, y, TabRectTabLeftStuff, TabRect);


            switch (state)
            {
                case Tab.TabState.Inactive:


                    g.DrawImage(Skin.TabInactive, dstLeft, leftSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabInactive, dstMiddle, middleSrc, GraphicsUnit.Pixel);
                    g.DrawImage(Skin.TabInactive, dstRight, rightSrc, GraphicsUnit.Pixel);


                    break;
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
