using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Skinned borderless window. It draws its own caption (Skin.TopGradient, icon and title) with
    /// minimise, maximise and close buttons from the Skin images, moves when its caption is
    /// dragged, resizes from its edges and takes its back colour from DiscoveryFormSkinManager. Its
    /// DiscoveryControls are painted after its Paint handlers, so they lie on top of what the
    /// handlers draw.
    /// </summary>
    public class Window : Form
    {
        /// <summary>
        /// Height of the caption strip; subclasses paint their client area from about here.
        /// </summary>
        private const int CaptionHeight = 28;

        private readonly Button _minButton;
        private readonly Button _maxButton;
        private readonly Button _closeButton;
        private readonly ResizeParent _resizeParent = new ResizeParent();
        private Timer _dragTimer;

        private bool _titleVisible;
        private Image _iconImage;
        private int _titleX = -1;
        private bool _innerFrame = true;
        private bool _canResize = true;
        private int _minButtonLeftCaptionPadding;

        public Window()
        {
            FormBorderStyle = FormBorderStyle.None;
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);

            Docking = new WindowDocking(this);
            _iconImage = Skin.DefaultWindowIconImage;
            if (Skin.DefaultWindowIcon != null)
                Icon = Skin.DefaultWindowIcon;

            _resizeParent.Control = this;
            _resizeParent.TopParent = this;

            _minButton = new Button(this, Skin.MinButton);
            _minButton.Click += delegate { WindowState = FormWindowState.Minimized; };
            _maxButton = new Button(this, Skin.MaxButton);
            _maxButton.Click += delegate { ToggleMaximized(); };
            _closeButton = new Button(this, Skin.CloseButton);
            _closeButton.Click += delegate { Close(); };
        }

        /// <summary>
        /// Docks the window to the right edge of its screen and back.
        /// </summary>
        public WindowDocking Docking { get; private set; }

        /// <summary>
        /// True keeps the window's own BackColor when the skin colour changes.
        /// </summary>
        public bool OverrideDrawColor { get; set; }

        /// <summary>
        /// Pixels at the left end of the top edge that don't resize, so controls there stay
        /// clickable.
        /// </summary>
        public int TopResizeMargin { get; set; }

        /// <summary>
        /// Draws Text in the caption.
        /// </summary>
        public bool TitleVisible
        {
            get { return _titleVisible; }
            set { _titleVisible = value; Invalidate(); }
        }

        /// <summary>
        /// The caption icon, Skin.DefaultWindowIconImage at first; null draws none.
        /// </summary>
        public Image IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; Invalidate(); }
        }

        /// <summary>
        /// Fills the area below the caption white, inside a 5-pixel border of the skin colour.
        /// </summary>
        public bool InnerFrame
        {
            get { return _innerFrame; }
            set { _innerFrame = value; Invalidate(); }
        }

        /// <summary>
        /// False: no edge resizing and no maximise button.
        /// </summary>
        public bool CanResize
        {
            get { return _canResize; }
            set { _canResize = value; Invalidate(); }
        }

        /// <summary>
        /// Space kept free between the end of the title and the caption buttons.
        /// </summary>
        public int MinButtonLeftCaptionPadding
        {
            get { return _minButtonLeftCaptionPadding; }
            set { _minButtonLeftCaptionPadding = value; Invalidate(); }
        }

        /// <summary>
        /// Where the title starts; repaints only when it changes, so it may be called while
        /// painting.
        /// </summary>
        public void SetTitleX(int x)
        {
            if (_titleX == x)
                return;
            _titleX = x;
            Invalidate();
        }

        /// <summary>
        /// Moves the window with the pointer until the left button is released. Does nothing while
        /// the window is resized, maximised or docked.
        /// </summary>
        protected void BeginDrag()
        {
            if (_dragTimer != null || _resizeParent.Resizing || WindowState != FormWindowState.Normal || Docking.IsDocked)
                return;

            Point start = Location;
            _dragTimer = ResizeParent.Track(delegate(Size d) { Location = start + d; }, delegate { _dragTimer = null; });
        }

        private void ToggleMaximized()
        {
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
                return;
            }
            // Without a border a maximised form would cover the task bar.
            MaximizedBounds = Screen.FromControl(this).WorkingArea;
            WindowState = FormWindowState.Maximized;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // CS_DROPSHADOW; read when the handle is made, so a change needs a restart.
                if (Skin.FormShadows)
                    cp.ClassStyle |= 0x00020000;
                return cp;
            }
        }

        /// <summary>
        /// Right to left: close, maximise, minimise. Without the other two, close uses
        /// Skin.SoloCloseButton.
        /// </summary>
        private void LayoutCaption()
        {
            // Resize can come from the Form constructor, before the buttons exist.
            if (_closeButton == null)
                return;

            _minButton.Visible = ControlBox && MinimizeBox;
            _maxButton.Visible = ControlBox && MaximizeBox && _canResize;
            _closeButton.Visible = ControlBox;
            _closeButton.ButtonImage = _minButton.Visible || _maxButton.Visible ? Skin.CloseButton : Skin.SoloCloseButton;
            _maxButton.ButtonImage = WindowState == FormWindowState.Maximized ? Skin.RestoreButton : Skin.MaxButton;

            int x = ClientSize.Width - 6;
            foreach (Button b in new Button[] { _closeButton, _maxButton, _minButton })
            {
                b.Width = b.ButtonImage.Width / 4;
                b.Height = b.ButtonImage.Height;
                if (!b.Visible)
                    continue;
                x -= b.Width;
                b.X = x;
                b.Y = 0;
            }
        }

        /// <summary>
        /// Registers the window with DiscoveryFormSkinManager only now, so the skin colour outlasts
        /// the back colour a subclass's designer code sets.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            DiscoveryFormSkinManager.AddForm(this);
            base.OnLoad(e);
        }

        protected override void OnResize(System.EventArgs e)
        {
            LayoutCaption();
            base.OnResize(e);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnActivated(System.EventArgs e)
        {
            SetCaptionButtonsInactive(false);
            base.OnActivated(e);
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            SetCaptionButtonsInactive(true);
            base.OnDeactivate(e);
        }

        private void SetCaptionButtonsInactive(bool inactive)
        {
            _minButton.WindowInactiveFocused = inactive;
            _maxButton.WindowInactiveFocused = inactive;
            _closeButton.WindowInactiveFocused = inactive;
            Invalidate(new Rectangle(0, 0, ClientSize.Width, CaptionHeight));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            LayoutCaption();
            Graphics g = e.Graphics;

            g.DrawImage(Skin.TopGradient, 0, 0, ClientSize.Width, Skin.TopGradient.Height);
            if (_innerFrame)
                g.FillRectangle(Brushes.White, 5, CaptionHeight, ClientSize.Width - 11, ClientSize.Height - CaptionHeight - 5);
            if (_iconImage != null)
                g.DrawImage(_iconImage, 8, (CaptionHeight - 16) / 2, 16, 16);

            if (_titleVisible && !string.IsNullOrEmpty(Text))
            {
                int left = _titleX >= 0 ? _titleX : (_iconImage != null ? 30 : 8);
                int right = ClientSize.Width - 6;
                foreach (Button b in new Button[] { _closeButton, _maxButton, _minButton })
                {
                    if (b.Visible)
                        right = b.X;
                }
                right -= _minButtonLeftCaptionPadding;

                using (Font font = new Font(Font.FontFamily, 10f))
                {
                    TextRenderer.DrawText(g, Text, font, new Rectangle(left, 0, right - left, CaptionHeight), Color.White,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                }
            }

            base.OnPaint(e);
            DiscoveryControl.PaintChildren(this, g);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (DiscoveryControl.ChildAt(this, e.Location) == null)
                _resizeParent.control_MouseMove(this, e);
        }

        /// <summary>
        /// Near an edge a left press resizes; on the bare caption it drags, unless the pointer is
        /// over a control (GlobalMouseIn also covers areas the subclass tracks itself). Resizing
        /// starts before the MouseDown handlers run, so a handler calling BeginDrag there does
        /// nothing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool free = e.Button == MouseButtons.Left && DiscoveryControl.ChildAt(this, e.Location) == null;
            if (free)
                _resizeParent.control_MouseDown(this, e);

            base.OnMouseDown(e);

            if (free && e.Y < CaptionHeight && !DiscoveryControl.GlobalMouseIn)
                BeginDrag();
        }
    }
}
