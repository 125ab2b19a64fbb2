/*
 * Reports whether a contact reload finished normally or ran into maintenance.
 */
namespace FacebookDiscovery.Facebook
{
    public enum ReloadContactsReturn
    {
        Maintenance,
        Ok
    }
}
