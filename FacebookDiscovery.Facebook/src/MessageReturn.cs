namespace FacebookDiscovery.Facebook
{
    /// <summary>
    /// What a message check decides to do next.
    /// </summary>
    enum MessageReturn
    {
        Maintenance,
        LoggedOut,
        Cancel,
        FindNewChannel,
        KeepChecking
    }
}
