/*
 * Base for a tab-strip entry: it draws its skin for its current state, positions a close button on
 * its right edge and selects itself in its host when clicked. The host set through Parent decides
 * selection. The tab and its close button are attached to the host's own parent, so they share the
 * host's coordinates. A pending attention flag overrides the reported state until the tab is
 * selected.
 */
using System.Windows.Forms;
using System.Drawing;

namespace FacebookDiscovery.Forms.Tabs
{
    public abstract class Tab : DiscoveryControl
    {
        /// <summary>
        /// Hides the close button along with the tab, and shows it again only when the tab is both
        /// visible and closeable.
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
                if (Visible && Closeable)
                    CloseButton.Visible = true;
                else
                    CloseButton.Visible = false;
            }
        }

        private bool _needsAttention;
        private bool _closeable;
        public readonly Button CloseButton;
        private TabState _state;
        private TabHost _parent;

        public bool Closeable
        {
            get { return _closeable; }
            set
            {
                _closeable = value;
                CloseButton.Visible = value;
            }
        }

        /// <summary>
        /// Attention takes priority over the stored state; setting Selected clears it, which
        /// TabHost does when it selects the tab.
        /// </summary>
        internal TabState State
        {
            get
            {
                if (_needsAttention)
                    return TabState.Attention;
                else
                    return _state;
            }
            set
            {
                _state = value;
                if (_state == TabState.Selected)
                    _needsAttention = false;
            }
        }

        /// <summary>
        /// Hides the base Parent: the tab and its button are placed in the host's parent, not in
        /// the host itself. Assigning null detaches both.
        /// </summary>
        public TabHost Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                if (_parent != null)
                {
                    base.Parent = _parent.Parent;
                    CloseButton.Parent = _parent.Parent;
                }
                else
                {
                    CloseButton.Parent = null;
                    base.Parent = null;
                }
            }
        }

        public Tab()
        {
            State = TabState.Inactive;
            CloseButton = new Button(Skin.TabCloseButton);
            CloseButton.Visible = false;
        }



        /// <summary>
        /// Does nothing for the tab that is already selected in its host.
        /// </summary>
        public void MarkAsAttention()
        {
            if (_parent != null && _parent.SelectedTab == this)
                return;
            _needsAttention = true;
            if (_parent != null)
                Parent.Invalidate();
        }

        protected override void OnPaint(Graphics g)
        {
            // Mouse enter and leave overwrite State with Hover or Inactive even on the selected
            // tab, so selection is taken from the host here. Parent must be set before painting.
            if (Parent.SelectedTab == this)
                TabSkinDrawer.Draw(g, TabState.Selected, X, Y, Width, Height);
            else
                TabSkinDrawer.Draw(g, State, X, Y, Width, Height);

            // The close button sits 5 px from the right edge, centred vertically.
            CloseButton.X = X + Width - CloseButton.Width - 5;
            CloseButton.Y = Y + Height / 2 - CloseButton.Height / 2;
            base.OnPaint(g);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            State = TabState.Hover;
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            State = TabState.Inactive;
            base.OnMouseLeave(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Clicks that land on the close button do not select the tab.
            if (CloseButton.MouseIn)
                return;
            Parent.SelectedTab = this;
        }

        internal enum TabState
        {
            Inactive = 0,
            Hover = 1,
            Selected = 2,
            Attention = 3
        }
    }
}
