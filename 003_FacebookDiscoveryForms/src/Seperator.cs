using System.Drawing;

namespace FacebookDiscovery.Forms {
	/// <summary>
	/// A two-pixel vertical divider made of two lines, faint and then stronger, tinted from the
	/// top-level window's background colour.
	/// </summary>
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
			if (this.TopMostParent == null)
				return;

			g.DrawLine(new Pen(Color.FromArgb(20, TopMostParent.BackColor)), X, Y, X, Y + Height);
			g.DrawLine(new Pen(Color.FromArgb(100, TopMostParent.BackColor)), X + 1, Y, X + 1, Y + Height);
			base.OnPaint(g);
		}
	}
}
