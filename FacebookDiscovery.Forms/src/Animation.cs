using System.Drawing;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Plays a strip of equal frames side by side in one image. It starts hidden; showing it
    /// starts the animation from the first frame and hiding it stops it.
    /// </summary>
    public class Animation : DiscoveryControl
    {
        private readonly Image _frames;
        private readonly int _frameCount;
        private readonly Timer _timer = new Timer();
        private int _frame;

        /// <summary>
        /// What happens after the last frame.
        /// </summary>
        public AnimationAction Action = AnimationAction.Repeat;

        /// <summary>
        /// A strip of frameCount frames, each Image.Width / frameCount wide, played at
        /// framesPerSecond.
        /// </summary>
        public Animation(Control parent, Image frames, int frameCount, int framesPerSecond)
        {
            _frames = frames;
            _frameCount = frameCount;
            base.Visible = false;
            Parent = parent;
            Width = frames.Width / frameCount;
            Height = frames.Height;

            _timer.Interval = 1000 / framesPerSecond;
            _timer.Tick += _timer_Tick;
        }

        public new bool Visible
        {
            get { return base.Visible; }
            set
            {
                if (base.Visible == value)
                    return;
                _frame = 0;
                _timer.Enabled = value;
                base.Visible = value;
            }
        }

        /// <summary>
        /// Puts it above the other controls of its parent.
        /// </summary>
        public void BringToFront()
        {
            Control parent = Parent;
            Parent = null;
            Parent = parent;
        }

        private void _timer_Tick(object sender, System.EventArgs e)
        {
            if (_frame < _frameCount - 1)
            {
                _frame++;
            }
            else if (Action == AnimationAction.Repeat)
            {
                _frame = 0;
            }
            else
            {
                // Pause keeps the last frame, Stop goes back to the first.
                if (Action == AnimationAction.Stop)
                    _frame = 0;
                _timer.Stop();
            }
            Invalidate();
        }

        public override void OnPaint(Graphics g)
        {
            g.DrawImage(_frames, new Rectangle(X, Y, Width, Height), new Rectangle(_frame * Width, 0, Width, Height), GraphicsUnit.Pixel);
            base.OnPaint(g);
        }
    }
}
