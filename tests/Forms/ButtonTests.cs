/*
 * Drives a Button only through MouseParent, which raises the parent's mouse events, and checks the
 * state the button reports and when its Click fires. Each fact starts with a new parent and a
 * button placed at (20, 20). The asserts treat (25, 25) and (22, 28) as inside the button and (60,
 * 60) as outside it.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using Button = FacebookDiscovery.Forms.Button;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// A Button on a parent follows the parent's mouse: its state picks the frame of its strip,
    /// and a click needs both press and release inside it.
    /// </summary>
    [Collection("Forms")]
    public class ButtonTests
    {
        private readonly MouseParent _parent = new MouseParent();
        private readonly Button _button;
        private int _clicks;
        private Point _clickedAt;

        public ButtonTests()
        {
            // A strip of four 10 x 10 frames at (20, 20).
            _button = new Button(_parent, new Bitmap(40, 10));
            _button.X = 20;
            _button.Y = 20;
            // Counts clicks and keeps the location of the last one for the asserts.
            _button.Click += e => { _clicks++; _clickedAt = e.Location; };
        }

        [Fact]
        public void PressLeaveReturnAndReleaseClicks()
        {
            _parent.Move(25, 25);
            Assert.Equal(Button.State.Hover, _button.ButtonState);
            _parent.Down(25, 25);
            Assert.Equal(Button.State.Pressed, _button.ButtonState);

            // Leaving while the button is held reports Hover, not Inactive, and coming back inside
            // restores Pressed without a new press.
            _parent.Move(60, 60);
            Assert.Equal(Button.State.Hover, _button.ButtonState);
            _parent.Move(22, 28);
            Assert.Equal(Button.State.Pressed, _button.ButtonState);

            _parent.Up(22, 28);
            Assert.Equal(1, _clicks);
            Assert.Equal(new Point(22, 28), _clickedAt);
            // After the release the state is Inactive although the pointer is still over the
            // button, with no move in between.
            Assert.Equal(Button.State.Inactive, _button.ButtonState);
        }

        [Fact]
        public void ReleaseOutsideDoesNotClick()
        {
            _parent.Move(25, 25);
            _parent.Down(25, 25);
            _parent.Move(60, 60);
            // The press started inside but the release lands outside, so no click is counted.
            _parent.Up(60, 60);

            Assert.Equal(0, _clicks);
            Assert.Equal(Button.State.Inactive, _button.ButtonState);
        }

        [Fact]
        public void ForcedStateIgnoresTheMouseUntilStopped()
        {
            // While forced, moves inside and outside leave the state at Pressed; stopping the
            // force gives Inactive with the pointer last outside.
            _button.ForceConstantButtonState(Button.State.Pressed);
            _parent.Move(25, 25);
            _parent.Move(60, 60);
            Assert.Equal(Button.State.Pressed, _button.ButtonState);

            _button.StopForceConstantButtonState();
            Assert.Equal(Button.State.Inactive, _button.ButtonState);
        }

        [Fact]
        public void DisabledButtonNeitherHoversNorClicks()
        {
            _button.Enabled = false;
            _parent.Move(25, 25);
            _parent.Down(25, 25);
            _parent.Up(25, 25);

            Assert.Equal(Button.State.Disabled, _button.ButtonState);
            Assert.Equal(0, _clicks);
        }

        [Fact]
        public void DisabledButtonDrawsAFrameOfItsStrip()
        {
            // Frames Inactive, Hover, Pressed and NoFocus in red, green, blue and yellow.
            Color[] frames = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
            Bitmap strip = new Bitmap(40, 10);
            using (Graphics g = Graphics.FromImage(strip))
                for (int i = 0; i < frames.Length; i++)
                    using (Brush brush = new SolidBrush(frames[i]))
                        g.FillRectangle(brush, i * 10, 0, 10, 10);
            Button button = new Button(_parent, strip);
            button.Enabled = false;

            using (Bitmap target = new Bitmap(10, 10))
            {
                using (Graphics g = Graphics.FromImage(target))
                    button.PaintButton(g);
                // A disabled button draws the fourth frame of its strip, the yellow NoFocus one at
                // x 30 to 39, so the middle of the 10 by 10 target comes out yellow.
                Assert.Equal(Color.Yellow.ToArgb(), target.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
