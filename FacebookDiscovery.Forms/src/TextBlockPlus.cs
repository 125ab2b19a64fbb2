/*
 * A lightweight drawn text element that keeps text, font, colour and alignment and paints them
 * with GDI+ inside its X, Y, Width and Height box. The font can be set whole or piece by piece
 * through FontName, FontSize and FontStyle, and each of those setters builds a new Font from the
 * other two. An optional glow is drawn as faint copies of the text shifted around the box before
 * the foreground text is drawn on top.
 */
using System.Drawing;
using System;

namespace FacebookDiscovery.Forms {
	public class TextBlockPlus : DiscoveryControl {
		Font _Font;
		public Font Font {
			get {
				return _Font;
			}
			set {
				_Font = value;
			}
		}
		public Color Foreground {
			get;
			set;
		}

		int _glowAmount;
		Color _glowColor;
		public void Glow(int amount, Color glowColor) {
			this._glowAmount = amount;
			this._glowColor = glowColor;
		}

		#region Alignment
		public System.Drawing.StringAlignment Alignment = System.Drawing.StringAlignment.Near;
		#endregion

		/// <summary>
		/// Static, so one hint applies to every instance; Draw puts it on the Graphics and restores
		/// the caller's hint afterwards.
		/// </summary>
		public static System.Drawing.Text.TextRenderingHint RenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

		#region Public Simplified Font Stuff

		/// <summary>
		/// With no font yet, the size reads as 10, the style as Regular and the name as a default,
		/// so setting any one of the three on a new block still yields a complete font.
		/// </summary>
		public float FontSize {
			get {
				if (_Font == null)
					return 10f;
				return _Font.Size;
			}
			set {
				_Font = new Font(FontName, value, FontStyle);
			}
		}

		public FontStyle FontStyle {
			get {
				if (_Font == null)
					return System.Drawing.FontStyle.Regular;
				return _Font.Style;
			}
			set {
				_Font = new Font(FontName, FontSize, value);
			}
		}

		public string FontName {
			get {
				if (_Font == null) {
					// Major version 5 selects Verdana, and any other version gets Segoe UI.
					if (Environment.OSVersion.Version.Major == 5)
						return "Verdana";
					else
						return "Segoe UI";
				}
				return _Font.Name;
			}
			set {
				if (value == null)
					return;
				_Font = new Font(value, FontSize, FontStyle);
			}
		}
		#endregion

		#region constructors

		public TextBlockPlus() {

		}

		public TextBlockPlus(System.Windows.Forms.Control Parent, Rectangle Rect, string Text, Font Font, Color foreColor) {
			Freeze();
			this.Parent = Parent;
			this.Text = Text;
			this._Font = Font;
			this.Foreground = foreColor;
			this.X = Rect.X;
			this.Y = Rect.Y;
			this.Width = Rect.Width;
			this.Height = Rect.Height;
			UnFreeze(false);
		}
		#endregion

		public override void OnPaint(Graphics g) {
			Draw(g);
			base.OnPaint(g);
		}

		public void Draw(Graphics g) {
			// Nothing is drawn for empty text, a missing font or zero width.
			if (String.IsNullOrEmpty(Text))
				return;
			if (_Font == null)
				return;
			if (Width == 0)
				return;
			System.Drawing.Text.TextRenderingHint _oldHint = g.TextRenderingHint;
			g.TextRenderingHint = RenderingHint;
			StringFormat sf = new StringFormat();

			sf.Alignment = Alignment;

			Rectangle baseRect = new Rectangle(X, Y, Width, Height);

			// A glow amount n draws (2n+1)² copies at alpha 5, offset from -n to n on both axes;
			// e.g. amount 2 gives 25 copies, and their overlap builds up a soft halo.
			if (_glowAmount > 0) {
				using (SolidBrush glowBrush = new SolidBrush(Color.FromArgb(5, _glowColor.R, _glowColor.G, _glowColor.B)))
					for (int x = -_glowAmount; x <= _glowAmount; x++)
						for (int y = -_glowAmount; y <= _glowAmount; y++)
							g.DrawString(this.Text, this.Font, glowBrush, new Rectangle(baseRect.X + x, baseRect.Y + y, baseRect.Width, baseRect.Height), sf);
			}
			using (SolidBrush foregroundBrush = new SolidBrush(Foreground))
				g.DrawString(this.Text, this.Font, foregroundBrush, baseRect, sf);
			sf.Dispose();
			g.TextRenderingHint = _oldHint;
		}
		public Size Measure(Graphics g) {
			// Measures the text with TextRenderer in the block's own font, with no wrapping width
			// applied.
			return System.Windows.Forms.TextRenderer.MeasureText(this.Text, _Font);
		}
	}
}
