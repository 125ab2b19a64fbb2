/*
 * Draws a combo-box-like control that shows a skin highlight on hover and on press, and drops a
 * context menu below itself on mouse down. Opening the menu sets a flag, and the menu's Closed
 * event clears it. While the flag is set, mouse enter and leave do not change the highlight.
 * Closing the menu hides the highlight and repaints.
 */
using System.Windows.Forms;
using System.Drawing;

namespace FacebookDiscovery.Forms
{
    public class AutoComboBox : DiscoveryControl
    {
        /// <summary>
        /// Draws the skin highlight sized to the control; it is hidden whenever the mouse is away
        /// and no menu is open.
        /// </summary>
        private SizableImageSectionDrawer Painter;

        private ContextMenuStrip _menu;
        /// <summary>
        /// Moves the Closed subscription from the old menu to the new one, so only the current menu
        /// can clear the open flag and hide the highlight.
        /// </summary>
        public ContextMenuStrip Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                {
                    _menu.Closed -= new ToolStripDropDownClosedEventHandler(_menu_Closed);
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.Closed += new ToolStripDropDownClosedEventHandler(_menu_Closed);
                }
            }
        }

        bool _menuOpen;

        private void _menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            _menuOpen = false;
            Painter.Invisible = true;
            Invalidate();
        }

        public AutoComboBox(Control parent)
        {
            Parent = parent;

            Painter = new SizableImageSectionDrawer(this, Skin.ComboBoxOver, 5);
            Painter.Invisible = true;
        }

        public override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // While the menu is up the pressed highlight stays, so hover changes are ignored until
            // the Closed handler runs.
            if (_menuOpen)
            {
                return;
            }

            Painter.Image = Skin.ComboBoxOver;
            Painter.Invisible = false;
            Invalidate();
        }

        public override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (_menuOpen)
            {
                return;
            }

            Painter.Invisible = true;
            Invalidate();
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            Painter.Image = Skin.ComboBoxDown;
            Painter.Invisible = false;
            Invalidate();

            if (Menu != null)
            {
                _menuOpen = true;

                // The position is the parent's Left/Top plus this control's X/Y, with Height added
                // so the menu opens along the control's bottom edge.
                Menu.Show(new Point(Parent.Left + X, Parent.Top + Y + Height));

                // Sets the same position, with the menu's own size, again through the native
                // window call after Show.
                User32.MoveWindow(Menu.Handle, Parent.Left + X, Parent.Top + Y + Height,
                    Menu.Width, Menu.Height, true);
            }

            base.OnMouseDown(e);
        }
    }
}
