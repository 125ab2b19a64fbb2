/*
 * Draws a clickable control from one horizontal image strip, picking the frame from the current
 * ButtonState. The mouse overrides move the state between Inactive, Hover and Pressed and repaint
 * after each change, and each handler returns early while Enabled is false. A static flag shared
 * by all buttons marks a press in progress, so other buttons ignore the pointer until that press
 * ends. ForceConstantButtonState freezes the state until StopForceConstantButtonState is called,
 * and PaintButton turns the state into a source rectangle within the strip.
 */
using System;
using System.Drawing;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Image-strip button. The strip holds four equal frames: Inactive, Hover, Pressed and NoFocus.
    /// Each frame is Image.Width / 4 pixels wide. Disabled has no frame of its own and draws NoFocus.
    /// </summary>
    public class Button : DiscoveryControl
    {
        private Image _Image;
        private State _buttonState;
        /// <summary>
        /// While true, the ButtonState setter drops every assignment, so the mouse handlers and
        /// Enabled cannot change the drawn frame.
        /// </summary>
        private bool _ignoreButtonState;

        public bool WindowInactiveFocused = false;

        /// <summary>
        /// Static, so it is shared by all Button instances: it is true from a mouse-down on any
        /// button until that button gets its mouse-up or click.
        /// </summary>
        private static bool IgnoreMouseIn;

        public State ButtonState
        {
            get
            {
                return _buttonState;
            }
            private set
            {
                if (_ignoreButtonState)
                    return;

                _buttonState = value;
                // Raised on each accepted assignment, even when the new value equals the old one.
                OnButtonStateChanged(ButtonState);
            }
        }
        public void ForceConstantButtonState(State state)
        {
            // The state is assigned before the flag is set, because in the other order this
            // assignment would itself be dropped; a second call while already forced changes
            // nothing.
            ButtonState = state;
            _ignoreButtonState = true;
        }

        public void StopForceConstantButtonState()
        {
            // The flag is cleared first so that the reset to Inactive is accepted.
            _ignoreButtonState = false;
            ButtonState = State.Inactive;
        }
        
        public enum State
        {
            Inactive, Hover, Pressed, NoFocus, Disabled
        }

        public virtual void OnButtonStateChanged(State newState)
        {
        }

        private bool _enabled = true;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // While a state is forced, the assignment below is dropped, so the forced frame
                // stays even though Enabled changes.
                _enabled = value;

                if (Enabled)
                    ButtonState = State.Inactive;
                else
                    ButtonState = State.Disabled;
            }
        }
        
        public Button(System.Windows.Forms.Control Parent, Image Image)
        {
            if (Parent == null)
                throw new NullReferenceException();

            if (Image == null)
                throw new NullReferenceException();

            this.Parent = Parent;
            _Image = Image;

            // Integer division: a 102-pixel strip gives 25-pixel frames, and its last 2 columns
            // are never drawn.
            this.Width = Image.Width / 4;
            this.Height = Image.Height;
        }
        public Button(Image Image)
        {
            if (Image == null)
                throw new NullReferenceException();

            _Image = Image;

            this.Width = Image.Width / 4;
            this.Height = Image.Height;
        }

        /// <summary>
        /// Leaves the image null, so PaintButton draws nothing until ButtonImage is set.
        /// </summary>
        public Button()
        {
        }

        public Image ButtonImage
        {
            get
            {
                return _Image;
            }
            set
            {
                // Width and Height are not recomputed here, so frames are cut at the width set
                // when the button was built.
                _Image = value;
            }
        }

        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled) return;

            ButtonState = State.Pressed;

            Invalidate();

            IgnoreMouseIn = true;

            base.OnMouseDown(e);
        }

        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled) return;

            // Released over the button it shows Hover, released elsewhere Inactive.
            if (MouseIn)
                ButtonState = State.Hover;
            else
                ButtonState = State.Inactive;

            Invalidate();

            IgnoreMouseIn = false;

            base.OnMouseUp(e);
        }

        public override void OnClick(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled) return;

            IgnoreMouseIn = false;

            ButtonState = State.Inactive;
            this.Invalidate();

            base.OnClick(e);
        }

        public override void OnMouseLeave(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled) return;

            // Dragging out of a pressed button shows Hover, not Pressed, and re-entering shows
            // Pressed again through OnMouseEnter.
            if (MouseDownInControl)
                ButtonState = State.Hover;
            else
                ButtonState = State.Inactive;

            this.Invalidate();
            
            base.OnMouseLeave(e);
        }

        public override void OnMouseEnter(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled) return;

            // A press began on another button, so this one does not react to the pointer passing
            // over it.
            if (IgnoreMouseIn && !MouseDownInControl)
                return;

            if (MouseDownInControl)
                ButtonState = State.Pressed;
            else
                ButtonState = State.Hover;

            Invalidate();
            
            base.OnMouseEnter(e);
        }

        public override void OnPaint(Graphics g)
        {
            PaintButton(g);

            base.OnPaint(g);
        }

        public void PaintButton(Graphics g)
        {
            if (_Image == null || !this.Visible)
                return;

            // Frames are picked by the enum's numeric value: with Width 25, Pressed (2) starts at
            // x 50, while Disabled (4) would start at 100, past the end of a 100-pixel strip.
            Rectangle rectSrc;
            // In an inactive window an idle button, and a disabled button anywhere, uses the fourth
            // frame (index 3).
            if ((WindowInactiveFocused && ButtonState == State.Inactive) || ButtonState == State.Disabled)
                rectSrc = new Rectangle(Width * 3, 0, Width, Height);
            else
                rectSrc = new Rectangle(Width * (int)ButtonState, 0, Width, Height);

            // Drawn at the control's X and Y rather than at 0,0, so g must use the same
            // coordinates as X and Y.
            Rectangle rectDst = new Rectangle(X, Y, Width, Height);

            g.DrawImage(_Image, rectDst, rectSrc, GraphicsUnit.Pixel);
        }
    }
}
