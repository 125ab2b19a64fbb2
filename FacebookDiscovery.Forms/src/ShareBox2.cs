/*
 * A rounded, clipped text-entry panel that opens over a ShareBox. Clicking it or calling Expand
 * makes it 120 pixels high and shows the text box, the underlined "share" label and the close
 * button; losing focus, the close button or sending sets it back to 25 pixels and hides it.
 * Clicking the label raises ShareAvailable with the trimmed text and then clears it. Every size
 * change passes through OnResize, which forces the height for the current state, lays out the
 * children from the width and reapplies the window region through SetRound.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;
using FacebookDiscovery.Forms.Properties;

namespace FacebookDiscovery.Forms {
	public class ShareBox2 : Panel {
		/// <summary>
		/// CreateRoundRectRgn builds the rounded shape, SetWindowRgn clips the window to it, and
		/// DeleteObject frees a region that was not handed over.
		/// </summary>
		[DllImport("Gdi32.dll")]
		private static extern IntPtr CreateRoundRectRgn(
				 int nLeftRect,
				 int nTopRect,
				 int nRightRect,
				 int nBottomRect,
				 int nWidthEllipse,
				 int nHeightEllipse
				);

		[DllImport("user32.dll")]
		private static extern int SetWindowRgn(
				 IntPtr hWnd,    // handle to window
				 IntPtr hRgn,    // handle to region
				 bool bRedraw    // window redraw flag
				);
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		public delegate void ShareAvailableHandler(string share);
		public event ShareAvailableHandler ShareAvailable;

		private void OnShareAvailable(string share) {
			// The null check is on the event's field itself, so a handler removed on another thread
			// between check and call could still race.
			if (ShareAvailable != null) {
				ShareAvailable(share);
			}
		}

		public bool Expanded {
			get {
				return _expanded;
			}
			set {
				// Child visibility follows the flag, and when collapsed the panel itself is hidden
				// as well, so it draws nothing.
				_expanded = value;
				shareTextBox.Visible = value;
				shareLabel.Visible = value;
				closeButton.Visible = value;

				if (_expanded) {
					Height = 120;
					shareTextBox.Focus();
					Visible = true;
				} else {
					Height = 25;
					Visible = false;
				}

				// Called here as well as from OnResize, because assigning an unchanged Height
				// raises no resize.
				SetRound();

				// The parent is repainted so the area the box covered or uncovered is redrawn.
				if (Parent != null)
					Parent.Refresh();
			}
		}

		/// <summary>
		/// Reads and writes the caption of the clickable label; the typed text stays in
		/// shareTextBox.
		/// </summary>
		public string ShareText {
			get {
				return shareLabel.Text;
			}
			set {
				shareLabel.Text = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Handle of the last region created; once SetWindowRgn accepts it, the system owns it.
		/// </summary>
		IntPtr _region;

		#region Perimeter Brushes
		/// <summary>
		/// Static, so every instance draws with the same pens and brushes.
		/// </summary>
		private static Pen expandedBorder = new Pen(Color.FromArgb(183, 183, 183), 1f);
		private static Pen collapsedBorder = new Pen(Color.FromArgb(65, 65, 65));
		private static Brush collapsedBackground = new SolidBrush(Color.FromArgb(53, 53, 53));
		private static Pen parentColorBorder = new Pen(Color.FromArgb(80, 0, 0, 0));
		#endregion

		private bool _expanded = true;
		TextBox shareTextBox;
		Label shareLabel;
		Button closeButton;

		public ShareBox2() {
			shareTextBox = new TextBox();
			shareTextBox.BorderStyle = BorderStyle.None;
			shareTextBox.BackgroundImage = Resources.blank;
			shareTextBox.Left = 6;
			shareTextBox.Top = 6;
			shareTextBox.Multiline = true;
			shareTextBox.ScrollBars = ScrollBars.None;
			// The text box losing focus collapses the box too, not only the panel losing focus.
			shareTextBox.LostFocus += new EventHandler(ShareBox_LostFocus);
			Controls.Add(shareTextBox);

			shareLabel = new Label();
			shareLabel.Text = "share";
			shareLabel.AutoSize = true;
			shareLabel.Font = new Font(shareLabel.Font, FontStyle.Underline);
			shareLabel.ForeColor = Color.FromArgb(0, 152, 216);
			shareLabel.BackColor = Color.White;
			shareLabel.Height = 20;
			shareLabel.Cursor = Cursors.Hand;
			shareLabel.Click += new EventHandler(shareLabel_Click);
			Controls.Add(shareLabel);

			// closeButton is placed through X and Y rather than Left and Top, and its Click passes
			// mouse arguments.
			closeButton = new Button(this, Skin.TabCloseButton);
			closeButton.Click += new DiscoveryControl.ClickHandler(closeButton_Click);

			// User painting with double buffering and redraw on resize, so OnPaint draws the whole
			// surface without flicker and again after every size change.
			DoubleBuffered = true;
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			closeButton.Y = 7;

			shareLabel.Left = 4;
			shareLabel.Height = 12;

			// Runs only after all three children exist, because the setter touches each of them;
			// the box starts collapsed at 25 pixels and hidden.
			Expanded = false;
			SetRound();
			Click += new EventHandler(ShareBox_Click);
			LostFocus += new EventHandler(ShareBox_LostFocus);
			Visible = false;
		}

		private void shareLabel_Click(object sender, EventArgs e) {
			// The text is trimmed before it is raised, so blank input arrives as an empty string;
			// afterwards the box is cleared and collapsed.
			OnShareAvailable(shareTextBox.Text.Trim());
			ClearText();
		}

		private void closeButton_Click(System.Windows.Forms.MouseEventArgs e) {
			ClearText();
		}

		private void ShareBox_LostFocus(object sender, EventArgs e) {
			Expanded = false;
		}

		private void ShareBox_Click(object sender, EventArgs e) {
			Expanded = true;
			BringToFront();
		}

		protected override void OnResize(EventArgs eventargs) {
			// Height is pinned to 120 when expanded and 25 when collapsed, so an outside resize
			// can change only the width; the assignment re-enters OnResize, which then finds the
			// height correct.
			if (_expanded && Height != 120)
				Height = 120;
			if (!_expanded && Height != 25)
				Height = 25;

			// With Width 300 and expanded, the text box is 275 wide (300 - 6 - 19) and 94 high
			// (120 - 6 - 20), the close button sits at X 286 and the label's top is 102.
			shareTextBox.Width = Width - shareTextBox.Left - 19;
			shareTextBox.Height = Height - shareTextBox.Top - 20;

			closeButton.X = Width - 14;

			shareLabel.Left = Width - shareLabel.Width - 2;
			shareLabel.Top = Height - 18;

			SetRound();

			base.OnResize(eventargs);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			SetRound();
		}

		/// <summary>
		/// After a successful SetWindowRgn call, the system owns the region and frees the one it
		/// replaces, so only a region the call refused is deleted here.
		/// </summary>
		private void SetRound() {
			// Before the handle exists there is no window to clip: OnHandleCreated applies the
			// region. Forcing the handle here, before ShareBox gives the panel its parent, would
			// make a window that Mono never moves into the form.
			if (!IsHandleCreated)
				return;
			// The region covers the client area with 4-pixel rounded corners and is rebuilt on
			// each call to match the current size.
			_region = CreateRoundRectRgn(0, 0, ClientRectangle.Width, ClientRectangle.Height, 4, 4);
			if (SetWindowRgn(Handle, _region, false) == 0) {
				DeleteObject(_region);
				_region = IntPtr.Zero;
			}
		}

		bool _useParentColors;
		public bool UseParentColors {
			get {
				return _useParentColors;
			}
			set {
				// Turning this on walks from Parent up to the outermost control and caches it for
				// OnPaint, so the box must already have a parent.
				_useParentColors = value;

				if (UseParentColors) {
					_topParent = Parent;
					while (_topParent.Parent != null) {
						_topParent = _topParent.Parent;
					}
				}

				Invalidate();
			}
		}


		System.Windows.Forms.Control _topParent;
		protected override void OnPaint(PaintEventArgs e) {
			if (!Visible)
				return;
			// Only the expanded state paints a surface; when collapsed, only the base painting
			// runs.
			if (Expanded) {
				if (UseParentColors) {
					// The top parent's colour is filled first and opaque white over the same
					// rectangle, then three translucent black outlines with corner radii 2, 3 and
					// 4 trace the edge.
					using (SolidBrush back = new SolidBrush(_topParent.BackColor))
						e.Graphics.FillRectangle(back, new Rectangle(0, 0, Width, Height));
					using (SolidBrush white = new SolidBrush(Color.FromArgb(255, 255, 255, 255)))
						e.Graphics.FillRectangle(white, new Rectangle(0, 0, Width, Height));
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 2))
						e.Graphics.DrawPath(parentColorBorder, path);
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 3))
						e.Graphics.DrawPath(parentColorBorder, path);
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 4))
						e.Graphics.DrawPath(parentColorBorder, path);
				} else {
					// White fill with four grey outlines of radius 1 to 4 layered on the edge, the
					// first drawn one pixel larger than the rest.
					e.Graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, Width, Height));
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 1, Height - 1), 1))
						e.Graphics.DrawPath(expandedBorder, path);
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 2))
						e.Graphics.DrawPath(expandedBorder, path);
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 3))
						e.Graphics.DrawPath(expandedBorder, path);
					using (GraphicsPath path = RoundedRectangle.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 2, Height - 2), 4))
						e.Graphics.DrawPath(expandedBorder, path);
				}
			}
			base.OnPaint(e);
		}

		public void ClearText() {
			// Empties the typed text and collapses the box without raising the share event.
			shareTextBox.Text = string.Empty;
			Expanded = false;
		}

		/// <summary>
		/// The box is placed over the given ShareBox, in front of the window's other controls, and
		/// made one pixel wider so it covers that control's edge.
		/// </summary>
		internal void Expand(ShareBox shareBox) {
			Left = shareBox.X;
			Top = shareBox.Y;
			Width = shareBox.Width + 1;
			Expanded = true;
			BringToFront();
			// The Expanded setter already focused the text box before BringToFront; focusing again
			// after it means typing starts in the box.
			shareTextBox.Focus();
		}
	}
}
