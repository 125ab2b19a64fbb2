/*
 * Placement modes for a background image, read by SkinFile.PaintBackgroundImage.
 */
namespace FacebookDiscovery.Forms
{
    public enum BackgroundStyle
    {
        Tile = 0,
        HorizontalStretch = 1,
        TopLeft = 2,
        TopCenter = 3,
        TopRight = 4,
        BottomLeft = 5,
        BottomRight = 6,
        BottomCenter = 7
    }
}
