/*
 * A tab of a DiscoveryTabControl, painted through PaintTab with a Graphics supplied by the caller.
 * It takes the tab control's own Parent as its Parent, so it sits beside that control. It draws
 * skin cap images, an optional icon, a TextBlock label and an optional Button at its right edge.
 * The mouse overrides keep MouseIn and MouseDownIn, which together with the parent's SelectedTab
 * decide between active and inactive images. Clicks on the tab raise Click and clicks on the
 * button raise ButtonClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    public class DiscoveryTab : DiscoveryControl
    {
        public delegate void ClickHandler(DiscoveryTab sender);

        public Object Tag
        {
            get;
            set;
        }

        public Image Icon
        {
            get;
            set;
        }

        private string _ButtonToolTip = null;
        /// <summary>
        /// The tooltip is kept even when there is no button; the Button setter copies it onto each
        /// button it creates.
        /// </summary>
        public string ButtonToolTip
        {
            get
            {
                return _ButtonToolTip;
            }
            set
            {
                _ButtonToolTip = value;
                if (_button != null)
                {
                    _button.ToolTipText = _ButtonToolTip;
                }
            }
        }

        private Button _button = null;

        /// <summary>
        /// Setting this needs TabParent and TabParent.Parent to be set first, otherwise the value
        /// is silently ignored. The old button is detached before a new one is made on that Parent,
        /// so assigning null just removes the button.
        /// </summary>
        public Image Button
        {
            get
            {
                if (_button == null)
                {
                    return null;
                }
                return _button.ButtonImage;
            }
            set
            {
                if (this._TabParent == null)
                {
                    return;
                }
                if (this._TabParent.Parent == null)
                {
                    return;
                }

                if (this._button != null)
                {
                    _button.Parent = null;
                }
                this._button = null;
                if (value == null)
                {
                    return;
                }
                _button = new Button(_TabParent.Parent,value);
                _button.ToolTipText = ButtonToolTip;
                _button.Click += new DiscoveryControl.ClickHandler(_button_Click);
            }
        }
        DiscoveryTabControl _TabParent = null;

        /// <summary>
        /// Setting null keeps the current Parent, and assigning the same tab control again does
        /// nothing.
        /// </summary>
        public DiscoveryTabControl TabParent
        {
            get { return _TabParent; }
            set
            {
                if (this._TabParent != value)
                {
                    this._TabParent = value;
                    if (this._TabParent == null)
                    {
                        return;
                    }

                    this.Parent = this._TabParent.Parent;
                }
            }
        }


        public event ClickHandler Click;

        public event ClickHandler ButtonClick;

        /// <summary>
        /// Set by TabCollection to the tab's position in its list.
        /// </summary>
        internal int TabIndex;

        TextBlock label = null;

        /// <summary>
        /// Height is read from the active left cap when the tab is constructed, so later skin
        /// changes do not resize existing tabs.
        /// </summary>
        public DiscoveryTab()
        {
            label = new TextBlock();
            label.FontSize = 10F;
            this.Height = Skin.tab_active_left.Height;
        }

        /// <summary>
        /// Clears the pressed state first so the tab stops drawing as pressed, then raises Click.
        /// </summary>
        public override void OnClick(MouseEventArgs e)
        {
            MouseDownIn = false;
            if (Click != null)
            {
                Click(this);
            }
        }

        internal bool MouseIn = false;
        internal bool MouseDownIn = false;

        /// <summary>
        /// Over the button area at the right edge the tab is not highlighted and the base handler
        /// is skipped; a null argument skips this test.
        /// </summary>
        public override void OnMouseEnter(MouseEventArgs e)
        {
            if (e != null)
            {
                if (_button != null) //check the button's click
                {
                    if (e.X > this.Width - _button.Width)
                    {
                        //don't do the highlight
                        return;
                    }
                }
            }
            MouseIn = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }
        public override void OnMouseLeave(MouseEventArgs e)
        {
            MouseIn = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }
        public override void OnMouseDown(MouseEventArgs e)
        {
            MouseDownIn = true;
            this.Invalidate();
            base.OnMouseDown(e);
        }
        public override void OnMouseUp(MouseEventArgs e)
        {
            MouseDownIn = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Nothing is drawn without a TabParent, because the selected state is read from it.
        /// </summary>
        public void PaintTab(Graphics g)
        {
            if (this._TabParent == null)
            {
                return;
            }
            base.OnPaint(g);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

            if (this._TabParent.SelectedTab == this || MouseIn || MouseDownIn)
            {
                g.DrawImage(Skin.tab_active_left, this.X, this.Y, Skin.tab_active_left.Width, Skin.tab_active_left.Height);
                // The middle image is stretched between the caps: a 120-pixel tab with 5-pixel
                // caps gets it drawn 110 wide at X + 5.
                g.DrawImage(Skin.tab_active_middle, this.X + Skin.tab_active_left.Width, this.Y, this.Width - Skin.tab_active_left.Width - Skin.tab_active_right.Width, Skin.tab_active_middle.Height);
                g.DrawImage(Skin.tab_active_right, this.X + this.Width - Skin.tab_active_right.Width, this.Y, Skin.tab_active_right.Width, Skin.tab_active_right.Height);

            }
            else
            {
                g.DrawImage(Skin.tab_inactive_left, this.X, this.Y, Skin.tab_inactive_left.Width, Skin.tab_inactive_left.Height);
                g.DrawImage(Skin.tab_inactive_middle, this.X + Skin.tab_inactive_left.Width, this.Y, this.Width - Skin.tab_inactive_left.Width - Skin.tab_inactive_right.Width, Skin.tab_inactive_middle.Height);
                g.DrawImage(Skin.tab_inactive_right, this.X + this.Width - Skin.tab_inactive_right.Width, this.Y, Skin.tab_inactive_right.Width, Skin.tab_inactive_right.Height);
            }

            label.Height = Height;
            label.X = X+Skin.tab_active_left.Width+2;
            label.Y = Y+2;

            // The font style is set again on each paint, bold only for the selected tab.
            if (_TabParent.SelectedTab == this)
            {
                label.FontStyle = FontStyle.Bold;
            }
            else
            {
                label.FontStyle = FontStyle.Regular;
            }

            if (Icon != null)
            {
                // The icon sits 6 pixels in from the left, centred vertically, and pushes the
                // label right by its width plus 5.
                g.DrawImage(Icon, X + 6, Y + Height / 2 - Icon.Height / 2, Icon.Width, Icon.Height);
                label.X += Icon.Width + 5;

            }

            // With X 0, Width 120, 5-pixel caps and a 16-pixel icon, label.X is 28 and its width
            // is 120 - 28 - 5 = 87, or 71 with a 16-pixel button.
            label.Width = X + Width - label.X - Skin.tab_inactive_right.Width;

            if (_button != null)
            {
                // The button is repositioned on every paint, so it follows the tab when the tab
                // moves.
                _button.X = this.X + this.Width - _button.Width;
                _button.Y = Y + Height / 2 - _button.Height / 2;
                label.Width -= _button.Width;
            }
            label.Draw(g);
        }

        void _button_Click(MouseEventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(this);
            }

        }




        string _Text = string.Empty;

        /// <summary>
        /// Forwarded to the label, which PaintTab draws.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                label.Text = _Text;
            }
        }

        int _MinWidth = 80;

        public int MinWidth
        {
            get { return _MinWidth; }
            set { _MinWidth = value; }
        }
        int _MaxWidth = 200;

        public int MaxWidth
        {
            get { return _MaxWidth; }
            set { _MaxWidth = value; }
        }







    }
}
