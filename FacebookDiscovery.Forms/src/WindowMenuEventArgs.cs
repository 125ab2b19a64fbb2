/*
 * Event data carrying one system command number, set through the constructor and read-only
 * afterwards.
 */
using System;
using System.Windows.Forms;

namespace FacebookDiscovery.Forms
{
    public class WindowMenuEventArgs : EventArgs
    {
        int systemCommand;
        public int SystemCommand
        {
            get { return systemCommand; }
        }

        public WindowMenuEventArgs(int command)
        {
            systemCommand = command;
        }
    }
}
