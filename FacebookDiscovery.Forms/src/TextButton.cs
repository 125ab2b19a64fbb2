using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Push button with centred text on the stretched Skin.Button* images: ButtonInactive,
    /// ButtonHover, ButtonDown and ButtonDisabled, and ButtonInactiveFocused at rest once Focus
    /// has made it the default button.
    /// </summary>
    public class TextButton : Button
    {
        private bool _focused;

        /// <summary>
        /// Marks it as the window's default button.
        /// </summary>
        public void Focus()
        {
            _focused = true;
            Invalidate();
        }

        public override void OnButtonStateChanged(State newState)
        {
            Invalidate();
        }

        private Image StateImage
        {
            get
            {
                switch (ButtonState)
                {
                    case State.Hover:
                        return Skin.ButtonHover;
                    case State.Pressed:
                        return Skin.ButtonDown;
                    case State.Disabled:
                        return Skin.ButtonDisabled;
                    default:
                        return _focused ? Skin.ButtonInactiveFocused : Skin.ButtonInactive;
                }
            }
        }

        /// <summary>
        /// Left edge of the text area; ImageTextButton puts its image before it.
        /// </summary>
        protected virtual int TextLeft
        {
            get { return X; }
        }

        public override void OnPaint(Graphics g)
        {
            new SizableImageSectionDrawer(StateImage).Paint(g, X, Y, Width, Height);

            if (!string.IsNullOrEmpty(Text))
            {
                Font font = Parent != null ? Parent.Font : Control.DefaultFont;
                Color color = ButtonState == State.Disabled ? SystemColors.GrayText : Color.Black;
                TextRenderer.DrawText(g, Text, font, new Rectangle(TextLeft, Y, X + Width - TextLeft, Height), color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }

            base.OnPaint(g);
        }
    }
}
