/*
 * Delegate signature for handlers receiving a sender and WindowMenuEventArgs.
 */
namespace FacebookDiscovery.Forms
{
    public delegate void WindowMenuEventHandler(object sender, WindowMenuEventArgs ev);
}
