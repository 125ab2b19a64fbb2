/*
 * Builds a SizableImageSectionDrawer over the Skin.RoundedBorder image as it is when the control
 * is constructed.
 */
using System.Windows.Forms;
using FacebookDiscovery;

namespace FacebookDiscovery.Forms
{
    public class RoundedBorder : DiscoveryControl
    {
        SizableImageSectionDrawer drawer;
        public RoundedBorder()
            : base()
        {
            drawer = new SizableImageSectionDrawer(this,Skin.RoundedBorder);
        }
    }
}
