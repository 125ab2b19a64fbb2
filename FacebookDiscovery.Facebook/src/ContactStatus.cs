/*
 * Names the presence states a contact can show: online, offline or idle.
 */
namespace FacebookDiscovery.Facebook
{
    public enum ContactStatus
    {
        Online,
        Offline,
        Idle
    }
}
