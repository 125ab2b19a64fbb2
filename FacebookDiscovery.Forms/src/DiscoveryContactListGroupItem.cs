/*
 * Header row for one friend list inside a DiscoveryContactList: a panel holding the list name, an
 * expand/collapse button and an on/off toggle. The FriendListItem's Online flag drives the toggle,
 * whether the button is enabled and whether the group is expanded. User toggles write the flag
 * back and post it to the server, while PropertyChanged from the list pushes changes the other
 * way. Every change to Expanded makes the parent list sort and lay out again, so the constructor
 * must assign Parent first.
 */
using FacebookDiscovery.Facebook;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FacebookDiscovery.Forms
{
    public class DiscoveryContactListGroupItem : Panel
    {
        /// <summary>
        /// Outermost ancestor, found by walking the Parent chain; its BackColor fills the row and
        /// colours the selection border.
        /// </summary>
        private Control _topParent;
        private TextBlock _listNameLabel;
        private DiscoveryContactList _listParent;
        private Button _expandContract;
        private ToggleButton _groupOnlineToggle;
        private FriendListItem _list;
        private bool _mouseIn;

        private bool _expanded;
        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            // Swaps the button image, then has the parent re-sort, re-layout and repaint; it
            // dereferences _expandContract and _listParent, so both must exist before the first
            // assignment.
            private set
            {
                _expanded = value;

                if (Expanded)
                {
                    _expandContract.ButtonImage = Skin.ContractButton;
                }
                else
                {
                    _expandContract.ButtonImage = Skin.ExpandButton;
                }
                _listParent.SortItems();
                _listParent.PerformLayout();
                Invalidate();
            }
        }

        private ResizeParent resizeParent;

        public DiscoveryContactListGroupItem(DiscoveryContactList discoveryContactList, FriendListItem item)
        {
            // Must come first: the label font below reads Parent.Font, and the Expanded setter
            // calls into the parent list.
            Parent = discoveryContactList;
            // Assigning List subscribes to its PropertyChanged.
            List = item;

            Margin = new Padding();
            AutoSize = true;
            Height = 20;
            DoubleBuffered = true;

            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            MouseEnter += DiscoveryContactListGroupItem_MouseEnter;
            MouseLeave += DiscoveryContactListGroupItem_MouseLeave;
            DoubleClick += DiscoveryContactListGroupItem_DoubleClick;

            // Created before Expanded is set at the end, since the setter changes this button's
            // image.
            _expandContract = new Button(this, Skin.ContractButton);
            _expandContract.Click += expandContract_Click;

            // Expanding and collapsing is only possible while the list is online.
            _expandContract.Enabled = List.Online;

            _listNameLabel = new TextBlock(this, new Rectangle(), List.Name, new Font("Segoe UI", Parent.Font.Size, FontStyle.Bold), Color.Black);
            _listNameLabel.TextFormat = TextFormatFlags.VerticalCenter;
            _listNameLabel.X = 15;
            _listNameLabel.Y = 0;

            _groupOnlineToggle = new ToggleButton(Skin.ListToggle, ToggleButton.ImageType.OnOff);
            _groupOnlineToggle.ClickCheckChanged += groupOnlineToggle_ClickCheckChanged;
            _groupOnlineToggle.IsChecked = List.Online;
            _groupOnlineToggle.Parent = this;

            // Online lists start expanded, offline ones collapsed.
            Expanded = List.Online;
        }

        private void DiscoveryContactListGroupItem_DoubleClick(object sender, System.EventArgs e)
        {
            // expandContract_Click ignores its argument, so null is passed.
            expandContract_Click(null);
        }

        /// <summary>
        /// Updates the view first, then the model, and only then sends the new Online value using
        /// the parent's Client.
        /// </summary>
        private void groupOnlineToggle_ClickCheckChanged(DiscoveryControl sender)
        {
            Expanded = _groupOnlineToggle.IsChecked;

            List.Online = _groupOnlineToggle.IsChecked;
            _expandContract.Enabled = List.Online;
            List.PostOnlineToServerAsync(Parent.Client);
        }

        /// <summary>
        /// The event may be raised off the UI thread, so it is re-posted with BeginInvoke and the
        /// controls are touched only on the UI thread. Name and toggle are refreshed for any
        /// property, but expansion only follows an "Online" change, so a rename leaves a manual
        /// expand or collapse alone.
        /// </summary>
        private void List_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(List_PropertyChanged), sender, e);
                return;
            }

            _groupOnlineToggle.IsChecked = List.Online;
            _listNameLabel.Text = List.Name;

            if (e.PropertyName == "Online")
            {
                Expanded = List.Online;
                _expandContract.Enabled = List.Online;
            }

            Invalidate();
        }

        /// <summary>
        /// Marks this row as the parent's selection; OnPaint compares SelectedItem with this to
        /// draw the highlight.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            Parent.SelectedItem = this;
            base.OnClick(e);
        }

        private void expandContract_Click(MouseEventArgs e)
        {
            Expanded = !Expanded;
        }

        private void DiscoveryContactListGroupItem_MouseEnter(object sender, System.EventArgs e)
        {
            _mouseIn = true;
            Invalidate();
        }
        private void DiscoveryContactListGroupItem_MouseLeave(object sender, System.EventArgs e)
        {
            _mouseIn = false;
            Invalidate();
        }

        /// <summary>
        /// Typed replacement for Control.Parent that also sets the base Parent and recomputes
        /// _topParent.
        /// </summary>
        public DiscoveryContactList Parent
        {
            get
            {
                return _listParent;
            }
            set
            {
                _listParent = value;
                base.Parent = _listParent;
                resizeParent = new ResizeParent(this);

                _topParent = Parent;
                // Stops at the first control with no Parent, which becomes _topParent.
                while (true)
                {
                    if (_topParent.Parent == null)
                        break;

                    _topParent = _topParent.Parent;
                }
            }
        }

        public FriendListItem List
        {
            get
            {
                return _list;
            }
            set
            {
                // Reassigning the same list is ignored, so the handler is never attached twice.
                if (_list == value)
                    return;

                // Detach from the old list before replacing it, so it no longer updates this row.
                if (_list != null)
                    List.PropertyChanged -= List_PropertyChanged;

                _list = value;

                if (List != null)
                    List.PropertyChanged += List_PropertyChanged;
            }
        }

        /// <summary>
        /// Width leaves 17 px for a visible vertical scrollbar and 1 px otherwise; height is fixed
        /// at 18. With a parent 250 wide and a scrollbar, the result is 233 × 18.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (Parent.VerticalScroll.Visible)
            {
                return new Size(Parent.Width - 17, 18);
            }
            else
            {
                return new Size(Parent.Width - 1, 18);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            // Layout is recomputed on every paint: the toggle sits 3 px from the right edge,
            // vertically centred. With Width 200 and a 30 px toggle, X is 167 and the label width
            // is 164.
            _groupOnlineToggle.X = Width - _groupOnlineToggle.Width - 3;
            _groupOnlineToggle.Y = Height / 2 - _groupOnlineToggle.Height / 2;

            _listNameLabel.Freeze();
            _listNameLabel.Height = Height - 2;
            _listNameLabel.Text = List.Name;
            _listNameLabel.Width = _groupOnlineToggle.X - 3;
            // Offline lists draw their name at alpha 200 instead of fully opaque.
            _listNameLabel.Foreground = List.Online ? Color.FromArgb(255, 0, 0, 0) : Color.FromArgb(200, 0, 0, 0);
            _listNameLabel.UnFreeze();

            _expandContract.Y = Height / 2 - _expandContract.Height / 2;

            Rectangle rowRectangle = new Rectangle(1, 0, ClientRectangle.Width, ClientRectangle.Height);
            using (SolidBrush back = new SolidBrush(_topParent.BackColor))
            {
                g.FillRectangle(back, rowRectangle);
            }

            // Selected and hovered rows get a white overlay at alpha 120, idle rows a stronger one
            // at 190, so the idle row looks paler. Selection also adds a dashed border in the
            // outer background colour.
            if (Parent.SelectedItem == this)
            {
                using (SolidBrush overlay = new SolidBrush(Color.FromArgb(120, 255, 255, 255)))
                {
                    g.FillRectangle(overlay, rowRectangle);
                }
                using (Pen p = new Pen(Color.FromArgb(200, _topParent.BackColor)))
                {
                    p.DashOffset = 2;
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    g.DrawRectangle(p, 1, 0, rowRectangle.Width - 2, rowRectangle.Height - 1);
                }
            }
            else if (_mouseIn)
            {
                using (SolidBrush overlay = new SolidBrush(Color.FromArgb(120, 255, 255, 255)))
                {
                    g.FillRectangle(overlay, rowRectangle);
                }
            }
            else
            {
                using (SolidBrush overlay = new SolidBrush(Color.FromArgb(190, 255, 255, 255)))
                {
                    g.FillRectangle(overlay, rowRectangle);
                }
            }

            // Called last so Paint handlers draw over the row background.
            base.OnPaint(e);
        }
    }
}
