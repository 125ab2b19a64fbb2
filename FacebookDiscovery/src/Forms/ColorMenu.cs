using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms {
  /// <summary>
  /// The window colour chooser: a row of swatches and a last "..." entry that picks a custom colour.
  /// A choice is applied to every window at once and saved.
  /// </summary>
  public class ColorMenu : ContextMenu {
    /// <summary>
    /// The swatches, the first being the default draw colour.
    /// </summary>
    private static readonly Color[] COLORS = {
      DiscoveryFormSkinManager.DefaultColor,
      Color.FromArgb(59, 89, 152),
      Color.FromArgb(0, 128, 128),
      Color.FromArgb(34, 139, 34),
      Color.FromArgb(178, 34, 34),
      Color.FromArgb(255, 140, 0),
      Color.FromArgb(128, 0, 128),
      Color.FromArgb(65, 65, 65)
    };

    private ColorChooserItem _customItem;

    public ColorMenu() {
      foreach (Color color in COLORS) {
        ColorChooserItem item = new ColorChooserItem();
        item.Color = color;
        // Every entry after the first starts a new column, so the swatches form one row.
        item.Break = MenuItems.Count > 0;
        item.Click += new EventHandler(colorItem_Click);
        MenuItems.Add(item);
      }

      _customItem = new ColorChooserItem();
      _customItem.CustomColor = true;
      _customItem.Break = true;
      _customItem.Click += new EventHandler(customItem_Click);
      MenuItems.Add(_customItem);

      Popup += new EventHandler(ColorMenu_Popup);
    }

    /// <summary>
    /// Marks the current colour: the custom entry when ColorIsCustom, otherwise the swatch equal to
    /// the saved draw colour (none when it matches no swatch).
    /// </summary>
    private void ColorMenu_Popup(object sender, EventArgs e) {
      _customItem.Color = Settings.Values.CustomColor;
      _customItem.Checked = Settings.Values.ColorIsCustom;

      foreach (MenuItem menuItem in MenuItems) {
        ColorChooserItem item = menuItem as ColorChooserItem;
        if (item == null || item == _customItem)
          continue;
        // Copied first: Color is a field of a marshal-by-reference object.
        Color color = item.Color;
        item.Checked = !Settings.Values.ColorIsCustom && color.ToArgb() == Settings.Values.DrawColor.ToArgb();
      }
    }

    private void colorItem_Click(object sender, EventArgs e) {
      Settings.Values.ColorIsCustom = false;
      _applyColor(((ColorChooserItem)sender).Color);
    }

    /// <summary>
    /// Opens a colour dialog on the last custom colour; cancelling it changes nothing.
    /// </summary>
    private void customItem_Click(object sender, EventArgs e) {
      ColorDialog dialog = new ColorDialog();
      dialog.Color = Settings.Values.CustomColor;
      if (dialog.ShowDialog() != DialogResult.OK)
        return;

      Settings.Values.CustomColor = dialog.Color;
      Settings.Values.ColorIsCustom = true;
      _applyColor(dialog.Color);
    }

    private void _applyColor(Color color) {
      Settings.Values.DrawColor = color;
      DiscoveryFormSkinManager.DrawColor = color;
      Settings.Save();
    }
  }
}
