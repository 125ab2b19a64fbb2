/*
 * Names the stages a login can be in, including logged out.
 */
namespace FacebookDiscovery.Facebook
{
    public enum ELogInProgress
    {
        GetAPIPermissions,
        SignInComplete,
        LoginNotBegun,
        LoginBegun,
        LoggedOut

    }
}
