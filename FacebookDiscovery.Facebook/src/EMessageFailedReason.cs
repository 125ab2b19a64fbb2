/*
 * Gives the reasons a chat message can be reported as failed.
 */
namespace FacebookDiscovery.Facebook
{
    public enum EMessageFailedReason
    {
        Maintenance,
        NotOnline,
        Offensive,
        ContactOffline,
        Unknown
    }
}
