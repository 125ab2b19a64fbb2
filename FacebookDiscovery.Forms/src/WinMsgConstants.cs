namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// Ids of the window messages that the controls look at in WndProc.
    /// </summary>
    public enum WinMsgConstants
    {
        WM_PAINT = 0x000F,
        WM_SETCURSOR = 0x0020,
        WM_MOUSEMOVE = 0x0200,
        WM_LBUTTONDOWN = 0x0201
    }
}
