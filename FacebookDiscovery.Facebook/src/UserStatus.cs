/*
 * Names the states a user session can be in, including forced logout.
 */
namespace FacebookDiscovery.Facebook
{
    public enum UserStatus
    {
        Online,
        Invisible,
        Idle,
        LoggingIn,
        ForcedLogOut,
        LoggedOut,
        Maintainence

    }
}
