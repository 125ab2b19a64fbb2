using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Windowless control. It has no handle of its own: it draws on its Parent's Graphics at X and Y
    /// (parent client coordinates) and gets its mouse input from the parent's mouse events. The
    /// controls of one parent are painted in the order they were attached, so later ones are on top.
    /// A Window paints them after its own Paint handlers; any other parent paints them from its
    /// Paint event.
    /// </summary>
    public class DiscoveryControl
    {
        public delegate void PaintHandler(Graphics g);
        public delegate void ClickHandler(MouseEventArgs e);
        public delegate void SizeChangedHandler(int oldWidth, int oldHeight);

        public event PaintHandler Paint;
        public event ClickHandler Click;
        public event SizeChangedHandler SizeChanged;

        private Control _parent;
        private int _x, _y, _width, _height;
        private bool _visible = true;
        private string _text;
        private bool _frozen;

        /// <summary>
        /// The control under the pointer, over all parents; set by the parents' mouse moves or by
        /// SetGlobalMouseIn.
        /// </summary>
        private static DiscoveryControl _globalMouseIn;

        public string ToolTipText { get; set; }

        /// <summary>
        /// Shown on the parent while the pointer is over this control; null keeps the parent's.
        /// </summary>
        public Cursor Cursor { get; set; }

        public bool MouseIn { get; private set; }

        /// <summary>
        /// A press began inside and is still held; it stays true when the pointer leaves, so the
        /// release goes to the control that got the press.
        /// </summary>
        public bool MouseDownInControl { get; private set; }

        /// <summary>
        /// True while the pointer is over some DiscoveryControl of any window, so the window under
        /// it does not start a drag.
        /// </summary>
        public static bool GlobalMouseIn
        {
            get { return _globalMouseIn != null; }
        }

        /// <summary>
        /// Lets a window mark an area it tracks itself (for example a picture it draws) as a
        /// control area; null clears it.
        /// </summary>
        public static void SetGlobalMouseIn(DiscoveryControl control)
        {
            _globalMouseIn = control;
        }

        /// <summary>
        /// Setting null detaches the control. Attaching puts it on top of the parent's other
        /// controls.
        /// </summary>
        public Control Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                    return;

                Host host;
                if (_parent != null && Host.Hosts.TryGetValue(_parent, out host))
                {
                    Invalidate();
                    host.Remove(this);
                }

                MouseIn = false;
                MouseDownInControl = false;
                _parent = value;

                if (_parent != null)
                {
                    Host.Of(_parent).Children.Add(this);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Top-level ancestor of Parent; null without a parent.
        /// </summary>
        public Control TopMostParent
        {
            get
            {
                Control c = _parent;
                while (c != null && c.Parent != null)
                    c = c.Parent;
                return c;
            }
        }

        public int X
        {
            get { return _x; }
            set { SetBounds(value, _y, _width, _height); }
        }

        public int Y
        {
            get { return _y; }
            set { SetBounds(_x, value, _width, _height); }
        }

        public int Width
        {
            get { return _width; }
            set { SetBounds(_x, _y, value, _height); }
        }

        public int Height
        {
            get { return _height; }
            set { SetBounds(_x, _y, _width, value); }
        }

        public Rectangle Rectangle
        {
            get { return new Rectangle(_x, _y, _width, _height); }
        }

        /// <summary>
        /// Both the old and the new area are repainted; a change of size raises SizeChanged.
        /// </summary>
        private void SetBounds(int x, int y, int width, int height)
        {
            if (x == _x && y == _y && width == _width && height == _height)
                return;

            int oldWidth = _width, oldHeight = _height;
            Invalidate();
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            Invalidate();

            if (oldWidth != width || oldHeight != height)
                OnSizeChanged(oldWidth, oldHeight);
        }

        /// <summary>
        /// A hidden control is neither painted nor hit by the mouse; hiding it under the pointer
        /// counts as the pointer leaving.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;

                _visible = value;
                if (!value && MouseIn)
                {
                    MouseIn = false;
                    OnMouseLeave(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
                }
                Invalidate();
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;
                _text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Stops Invalidate until UnFreeze, so several properties can be set with one repaint.
        /// </summary>
        public void Freeze()
        {
            _frozen = true;
        }

        /// <summary>
        /// Does not repaint, so it may be called while painting.
        /// </summary>
        public void UnFreeze()
        {
            _frozen = false;
        }

        public void UnFreeze(bool invalidate)
        {
            _frozen = false;
            if (invalidate)
                Invalidate();
        }

        /// <summary>
        /// Repaints the control's area of its parent.
        /// </summary>
        public virtual void Invalidate()
        {
            if (_frozen || _parent == null || _parent.IsDisposed)
                return;
            _parent.Invalidate(new Rectangle(_x - 1, _y - 1, _width + 2, _height + 2));
        }

        public virtual void OnPaint(Graphics g)
        {
            if (Paint != null)
                Paint(g);
        }

        /// <summary>
        /// The mouse methods get the parent's event arguments, so locations are in parent client
        /// coordinates.
        /// </summary>
        public virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Raised when a press and its release both happen inside the control.
        /// </summary>
        public virtual void OnClick(MouseEventArgs e)
        {
            if (Click != null)
                Click(e);
        }

        public virtual void OnSizeChanged(int oldWidth, int oldHeight)
        {
            if (SizeChanged != null)
                SizeChanged(oldWidth, oldHeight);
        }

        /// <summary>
        /// Paints the visible controls of a parent; a Window calls this after its Paint handlers.
        /// </summary>
        internal static void PaintChildren(Control parent, Graphics g)
        {
            Host host;
            if (Host.Hosts.TryGetValue(parent, out host))
                host.PaintAll(g);
        }

        /// <summary>
        /// The topmost visible control of a parent at the point, or null.
        /// </summary>
        internal static DiscoveryControl ChildAt(Control parent, Point point)
        {
            Host host;
            return Host.Hosts.TryGetValue(parent, out host) ? host.At(point) : null;
        }

        /// <summary>
        /// The controls of one parent, and the parent's event handlers that paint them and route
        /// the mouse to them.
        /// </summary>
        private sealed class Host
        {
            internal static readonly Dictionary<Control, Host> Hosts = new Dictionary<Control, Host>();

            internal readonly List<DiscoveryControl> Children = new List<DiscoveryControl>();
            private readonly Control _parent;
            private DiscoveryControl _hovered;
            private Cursor _parentCursor;
            private ToolTip _toolTip;

            internal static Host Of(Control parent)
            {
                Host host;
                if (!Hosts.TryGetValue(parent, out host))
                {
                    host = new Host(parent);
                    Hosts.Add(parent, host);
                }
                return host;
            }

            private Host(Control parent)
            {
                _parent = parent;
                if (!(parent is Window))
                    parent.Paint += (sender, e) => PaintAll(e.Graphics);
                parent.MouseMove += parent_MouseMove;
                parent.MouseDown += parent_MouseDown;
                parent.MouseUp += parent_MouseUp;
                parent.MouseLeave += parent_MouseLeave;
                parent.Disposed += (sender, e) => Hosts.Remove(_parent);
            }

            internal void Remove(DiscoveryControl control)
            {
                Children.Remove(control);
                if (_hovered == control)
                    SetHovered(null);
            }

            internal void PaintAll(Graphics g)
            {
                foreach (DiscoveryControl c in Children.ToArray())
                {
                    if (c._visible)
                        c.OnPaint(g);
                }
            }

            internal DiscoveryControl At(Point point)
            {
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    if (Children[i]._visible && Children[i].Rectangle.Contains(point))
                        return Children[i];
                }
                return null;
            }

            /// <summary>
            /// Overlapping controls each get their enter, leave and move.
            /// </summary>
            private void parent_MouseMove(object sender, MouseEventArgs e)
            {
                foreach (DiscoveryControl c in Children.ToArray())
                {
                    bool inside = c._visible && c.Rectangle.Contains(e.Location);
                    if (inside && !c.MouseIn)
                    {
                        c.MouseIn = true;
                        c.OnMouseEnter(e);
                    }
                    else if (!inside && c.MouseIn)
                    {
                        c.MouseIn = false;
                        c.OnMouseLeave(e);
                    }

                    if (inside || c.MouseDownInControl)
                        c.OnMouseMove(e);
                }
                SetHovered(At(e.Location));
            }

            private void parent_MouseDown(object sender, MouseEventArgs e)
            {
                foreach (DiscoveryControl c in Children.ToArray())
                {
                    if (c.MouseIn && c._visible)
                    {
                        c.MouseDownInControl = true;
                        c.OnMouseDown(e);
                    }
                }
            }

            private void parent_MouseUp(object sender, MouseEventArgs e)
            {
                foreach (DiscoveryControl c in Children.ToArray())
                {
                    if (!c.MouseDownInControl)
                        continue;

                    c.MouseDownInControl = false;
                    c.OnMouseUp(e);
                    if (c.MouseIn && c._visible && c._parent == _parent)
                        c.OnClick(e);
                }
            }

            private void parent_MouseLeave(object sender, EventArgs e)
            {
                MouseEventArgs args = new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0);
                foreach (DiscoveryControl c in Children.ToArray())
                {
                    if (c.MouseIn)
                    {
                        c.MouseIn = false;
                        c.OnMouseLeave(args);
                    }
                }
                SetHovered(null);
            }

            /// <summary>
            /// The topmost control under the pointer sets the global flag, the parent's cursor and
            /// the tooltip.
            /// </summary>
            private void SetHovered(DiscoveryControl c)
            {
                if (c != null)
                    _globalMouseIn = c;
                else if (_globalMouseIn != null && _globalMouseIn._parent == _parent)
                    _globalMouseIn = null;

                if (c == _hovered)
                    return;
                _hovered = c;

                if (c != null && c.Cursor != null)
                {
                    if (_parentCursor == null)
                        _parentCursor = _parent.Cursor;
                    _parent.Cursor = c.Cursor;
                }
                else if (_parentCursor != null)
                {
                    _parent.Cursor = _parentCursor;
                    _parentCursor = null;
                }

                string tip = c != null ? c.ToolTipText : null;
                if (tip != null && _toolTip == null)
                    _toolTip = new ToolTip();
                if (_toolTip != null)
                    _toolTip.SetToolTip(_parent, tip);
            }
        }
    }
}
