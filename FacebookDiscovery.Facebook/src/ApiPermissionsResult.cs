/*
 * Lists the outcomes that a request for API permissions can end in.
 */
namespace FacebookDiscovery.Facebook
{
    enum ApiPermissionsResult
    {
        PermissionsGranted,
        PermissionsFailed,
        PermissionsDeclined,
        UnverifiedAccount,
        ErrorOccured
    }
}
