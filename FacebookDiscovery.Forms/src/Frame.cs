/*
 * Paints a skinned background rectangle and keeps a set of other controls whose visibility follows
 * its own. Added controls are given the frame's Parent, not the frame itself, so they sit beside
 * it in the same container and the frame only tracks them. Setting Visible through this type walks
 * both lists and copies the new value to every tracked control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace FacebookDiscovery.Forms
{
    public class Frame : DiscoveryControl
    {
        /// <summary>
        /// There are two lists because DiscoveryControl and Control members are set through
        /// different types; each object is tracked at most once.
        /// </summary>
        private List<System.Windows.Forms.Control> _formsChildren = new List<Control>();
        private List<DiscoveryControl> _discoveryFormsChildren = new List<DiscoveryControl>();

        /// <summary>
        /// Accepts either kind and skips duplicates and nulls; any other object throws
        /// InvalidCastException. A new child takes the frame's current visibility and parent, so
        /// children added before the frame has a parent get a null parent.
        /// </summary>
        public void AddChildren(params object[] controls)
        {
            foreach (object control in controls)
            {
                if (control is DiscoveryControl)
                {
                    DiscoveryControl dc = control as DiscoveryControl;
                    if (!_discoveryFormsChildren.Contains(dc))
                    {
                        _discoveryFormsChildren.Add(dc);
                        dc.Visible = Visible;
                        dc.Parent = Parent;
                    }
                }
                else if (control is Control)
                {
                    Control c = control as Control;
                    if (!_formsChildren.Contains(c))
                    {
                        _formsChildren.Add(c);
                        c.Visible = Visible;
                        c.Parent = Parent;
                    }
                }
                else if (control != null)
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// Detaches the control by clearing its parent and stops tracking it; null, or a control
        /// this frame does not track, is left alone.
        /// </summary>
        public void RemoveChild(object control)
        {
            if (control == null)
            {
                return;
            }

            if (control is DiscoveryControl)
            {
                DiscoveryControl dc = control as DiscoveryControl;
                if (_discoveryFormsChildren.Contains(dc))
                {
                    dc.Parent = null;
                    _discoveryFormsChildren.Remove(dc);
                }
            }
            else if (control is Control)
            {
                Control c = control as Control;
                if (_formsChildren.Contains(c))
                {
                    c.Parent = null;
                    _formsChildren.Remove(c);
                }
            }
        }

        /// <summary>
        /// Hides the base property, so only assignments made through a Frame-typed reference update
        /// the children.
        /// </summary>
        public new bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                _updateVisibilityOfAllChildren();
            }
        }

        private void _updateVisibilityOfAllChildren()
        {
            foreach (Control c in _formsChildren)
            {
                c.Visible = Visible;
            }

            foreach (DiscoveryControl c in _discoveryFormsChildren)
            {
                c.Visible = Visible;
            }
        }

        public override void OnPaint(Graphics g)
        {
            // Stretches the frame background skin over the frame's bounds on every paint.
            SizableImageSectionDrawer d = new SizableImageSectionDrawer(Skin.FrameBackground);

            d.Paint(g, X, Y, Width, Height);

            base.OnPaint(g);
        }

        
    }
}
