/*
 * A vertical scroll bar that passes its mouse moves and presses to a ResizeParent helper. It also
 * lets that helper consume window messages before the scroll bar sees them.
 */
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    class ResizeVScrollBar : VScrollBar
    {
        ResizeParent _resizeParent = new ResizeParent();

        /// <summary>
        /// Write-only, and it also uses the given control's parent as the helper's top parent, so a
        /// null value throws when Parent is read.
        /// </summary>
        public Control Control
        {
            set
            {
                _resizeParent.Control = value;
                _resizeParent.TopParent = value.Parent;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_resizeParent != null)
            {
                _resizeParent.control_MouseMove(this, e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (_resizeParent != null)
            {
                _resizeParent.control_MouseDown(this, e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // A true result means the helper consumed the message, so the scroll bar's own
            // handling is skipped.
            if (_resizeParent.MouseDownWndProc(ref m))
            {
                return;
            }

            base.WndProc(ref m);
        }
    }
}
