/*
 * Bundles a short error text, a longer explanation and the related exception.
 */
using System;

namespace FacebookDiscovery.Facebook
{
    public struct ErrorMessages
    {
        public string ErrorMessage;
        public string ErrorMessageExtended;
        public Exception Exception;
    }
}
