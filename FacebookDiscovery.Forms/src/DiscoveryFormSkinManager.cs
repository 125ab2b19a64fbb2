/*
 * Keeps one shared skin colour and pushes it onto the background of every registered Window.
 * AddForm records a window, hooks its close event so a closed window leaves the list, and colours
 * it at once unless it opts out through OverrideDrawColor. Setting DrawColor clamps the new value
 * and then repaints every listed window that does not opt out.
 */
using System.Collections.Generic;
using System.Drawing;
namespace FacebookDiscovery.Forms {
	public static class DiscoveryFormSkinManager {
		public static readonly Color DefaultColor = Color.FromArgb(1, 84, 160);
		private static Color _DrawColor = Color.FromArgb(1, 84, 160);

		private static List<Window> Forms = new List<Window>();

		public static void AddForm(Window f) {
			Forms.Add(f);
			f.FormClosed += new System.Windows.Forms.FormClosedEventHandler(f_FormClosed);
			if (!f.OverrideDrawColor)
				f.BackColor = DrawColor;
		}

		public static Color DrawColor {
			get {
				return _DrawColor;
			}
			set {
				// Assigning the current colour again returns early, so no repaint happens.
				if (_DrawColor == value)
					return;

				_DrawColor = value;

				// A grey (R, G and B equal) is held between 65 and 200, e.g. (30,30,30) becomes
				// (65,65,65) and (240,240,240) becomes (200,200,200); other colours pass
				// unchanged.
				if(_DrawColor.R == _DrawColor.G && _DrawColor.G == _DrawColor.B) {
					if(_DrawColor.B < 65) {
						_DrawColor = Color.FromArgb(255, 65, 65, 65);
					}
					if(_DrawColor.B > 200) {
						_DrawColor = Color.FromArgb(255, 200, 200, 200);
					}
				}
				// Any alpha below 255 discards the value in favour of DefaultColor, so the stored
				// colour ends up opaque.
				if(_DrawColor.A < 255) {
					_DrawColor = DefaultColor;
				}

				InvalidateAllWindows();
			}
		}

		public static void InvalidateAllWindows() {
			foreach (System.Windows.Forms.Form f in Forms) {
				if (f is Window) {
					if ((f as Window).OverrideDrawColor)
						continue;
					f.BackColor = _DrawColor;
					f.Invalidate(true);
				} else {
					f.BackColor = _DrawColor;
					f.Invalidate(true);
				}
			}
		}

		private static void f_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			if (sender != null && sender is Window)
				Forms.Remove((Window)sender);
		}
	}
}
