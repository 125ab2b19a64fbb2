/*
 * Names specific numeric error codes as long-backed values for matching.
 */
namespace FacebookDiscovery.Facebook
{
    enum FacebookErrors : long
    {
         UnexpectedError = 1356004,
         ForcedLogOut = 1357001,
         Maintenance = 1356007
    }
}
