using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms {
  /// <summary>
  /// An owner-drawn menu entry showing one emoticon image and no text.
  /// </summary>
  public class EmoticonMenuItem : MenuItem {
    private const int ICON_MARGIN = 3;

    private Image _image;

    public EmoticonMenuItem(Image image) {
      // use owner draw to draw the image instead of text
      OwnerDraw = true;
      _image = image;
    }

    protected override void OnMeasureItem(MeasureItemEventArgs _args) {
      _args.ItemWidth = _image.Width + (ICON_MARGIN * 2);
      _args.ItemHeight = _image.Height + (ICON_MARGIN * 2);
    }

    protected override void OnDrawItem(DrawItemEventArgs _args) {
      Graphics G = _args.Graphics;
      Rectangle R = _args.Bounds;

      if ((_args.State & DrawItemState.Selected) != 0) {
        G.FillRectangle(new SolidBrush(System.Drawing.SystemColors.ButtonFace), R);
        G.DrawRectangle(
          new Pen(System.Drawing.SystemColors.Highlight), R.X, R.Y, R.Width - 1, R.Height - 1
        );
      }
      else {
        G.FillRectangle(new SolidBrush(System.Drawing.SystemColors.Menu), R);
      }

      // centre the image within the bounds of the item being drawn
      G.DrawImage(
        _image,
        R.X + ((R.Width - _image.Width) / 2),
        R.Y + ((R.Height - _image.Height) / 2),
        _image.Width,
        _image.Height
      );
    }
  }
}
