using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms {
  /// <summary>
  /// An owner-drawn menu entry showing a colour swatch, with "..." marking the custom colour entry.
  /// </summary>
  public class ColorChooserItem : MenuItem {
    private const int ICON_WIDTH = 20;
    private const int ICON_HEIGHT = 20;
    private const int ICON_MARGIN = 3;

    public Color Color;
    public bool CustomColor;

    public ColorChooserItem()  {
      // use owner draw to draw the icon alongside the menu item text
      OwnerDraw = true;
      Color = Color.White;
    }

    protected override void OnMeasureItem(MeasureItemEventArgs _args) {
      // set width and height of parent menu item
      _args.ItemWidth = ICON_WIDTH;
      // Height is 20 + 2*3 + 6 = 32 pixels; width is just the 20-pixel swatch.
      _args.ItemHeight = ICON_HEIGHT + (ICON_MARGIN * 2) + 6;
    }

    protected override void OnDrawItem(DrawItemEventArgs _args) {
      // get graphics object
      Graphics G = _args.Graphics;
      // get bounds of the item being drawn
      Rectangle R = _args.Bounds;
      // selected or not determines background color
    

      // check if selected
      if ((_args.State & DrawItemState.Selected) != 0)  {
        // row background
        using (SolidBrush face = new SolidBrush(System.Drawing.SystemColors.ButtonFace))
          G.FillRectangle(face, R);
        // Width and height minus 1 keep the right and bottom edges of the outline inside the
        // bounds.
        using (Pen highlight = new Pen(System.Drawing.SystemColors.Highlight))
          G.DrawRectangle(
            highlight, R.X, R.Y, R.Width - 1, R.Height - 1
          );
        
      }
      else if (Checked)
      {
          using (Pen shadow = new Pen(System.Drawing.SystemColors.ButtonShadow))
            G.DrawRectangle(
            shadow, R.X, R.Y, R.Width - 1, R.Height - 1
          );
      }
      else
      {
          using (SolidBrush face = new SolidBrush(System.Drawing.SystemColors.ButtonFace))
            G.FillRectangle(face, R);
      }

      // position the icon within the bounds of the item being drawn
      int x = R.X + ((R.Width - ICON_WIDTH) / 2);
      // Centres the swatch; in a 32-pixel-high item it starts 6 pixels down.
      int y = R.Y + ((R.Height - ICON_HEIGHT) / 2);
      // draw the icon
      using (SolidBrush swatch = new SolidBrush(this.Color))
        G.FillRectangle(
          swatch,
          new Rectangle(x, y, ICON_WIDTH, ICON_HEIGHT)
        );
      if (CustomColor)
      {
          // A white copy one pixel up and left sits behind the black text so the dots stay
          // readable on dark swatches.
          using (Font dots = new Font("Verdana", 8f))
          {
            G.DrawString("...", dots, Brushes.White, R.X + 9, R.Y + 11);
            G.DrawString("...", dots, Brushes.Black, R.X + 10, R.Y + 12);
          }
      }
    }
  }
}
