/*
 * Draws a two-pixel vertical divider at X, from Y down Height pixels, tinted from the top-level
 * parent's background: a faint line at alpha 20 and, beside it, a stronger one at alpha 100.
 */
using System.Drawing;

namespace FacebookDiscovery.Forms {
	public class Seperator : DiscoveryControl {
		public Seperator(System.Windows.Forms.Control parent) {
			this.Parent = parent;
		}

		public Seperator(System.Windows.Forms.Control parent, int height) {
			this.Parent = parent;
			this.Height = height;
		}

		public int Width {
			get {
				return 2;
			}
		}

		public override void OnPaint(Graphics g) {
			// Without a top-level parent there is no colour to tint from, so nothing is drawn.
			if (this.TopMostParent == null)
				return;

			using (Pen faint = new Pen(Color.FromArgb(20, TopMostParent.BackColor)))
				g.DrawLine(faint, X, Y, X, Y + Height);
			using (Pen strong = new Pen(Color.FromArgb(100, TopMostParent.BackColor)))
				g.DrawLine(strong, X + 1, Y, X + 1, Y + Height);
			base.OnPaint(g);
		}
	}
}
