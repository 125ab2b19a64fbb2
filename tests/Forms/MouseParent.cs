using System.Windows.Forms;

namespace FacebookDiscovery.Tests.Forms
{
    /// <summary>
    /// A parent control whose mouse events the tests raise, as the pointer would.
    /// </summary>
    internal class MouseParent : Panel
    {
        public void Move(int x, int y)
        {
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
        }

        public void Down(int x, int y)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public void Up(int x, int y)
        {
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }
    }
}
