/*
 * Carries an authentication success flag along with any exception captured with it.
 */
using System;


namespace FacebookDiscovery.Facebook
{
    struct AuthenticateResult
    {
        public bool Succeeded;
        public Exception Exception;
    }

}
