using System;
using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Borderless search field with Skin.SearchIcon in front of it. Text and TextChanged are the
    /// field's; Escape clears the field and raises SearchCanceled.
    /// </summary>
    public class SearchBox : UserControl
    {
        private readonly TextBox _textBox = new TextBox();
        private ResizeParent _boxResizeParent;
        private ResizeParent _textResizeParent;

        public event EventHandler SearchCanceled;

        public SearchBox()
        {
            _textBox.BorderStyle = BorderStyle.None;
            _textBox.TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
            _textBox.KeyDown += _textBox_KeyDown;
            Controls.Add(_textBox);
        }

        public override string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        /// <summary>
        /// Lets the window be resized from its edges over the search box too.
        /// </summary>
        public void ActivateResizeParent()
        {
            if (_boxResizeParent != null)
                return;
            _boxResizeParent = new ResizeParent(this);
            _textResizeParent = new ResizeParent(_textBox);
        }

        private void _textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
                return;

            e.Handled = true;
            e.SuppressKeyPress = true;
            _textBox.Text = string.Empty;
            if (SearchCanceled != null)
                SearchCanceled(this, EventArgs.Empty);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            _textBox.BackColor = BackColor;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int left = Skin.SearchIcon.Width + 6;
            _textBox.SetBounds(left, (Height - _textBox.Height) / 2, Math.Max(0, Width - left - 2), _textBox.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawImage(Skin.SearchIcon, 3, (Height - Skin.SearchIcon.Height) / 2, Skin.SearchIcon.Width, Skin.SearchIcon.Height);
        }
    }
}
