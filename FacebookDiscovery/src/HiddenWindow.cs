using System.Windows.Forms;

namespace FacebookDiscovery
{
    /// <summary>
    /// A window that is never shown, kept by the contact list, which creates it and its native
    /// handle at start.
    /// </summary>
    class HiddenWindow : Control
    {
        private frmContactList _owner;

        public HiddenWindow(frmContactList owner)
        {
            _owner = owner;
        }
    }
}
